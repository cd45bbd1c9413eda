/// <summary>
/// Lamp with a green and a red sprite: setting isSwichOn to true shows the green sprite and hides
/// the red one, false does the reverse, and then the flag is stored.
/// </summary>
public class num_mg12_lamps : GameElement {
	
	[UnityEngine.SerializeField]
	private Sprite m_greenLight;
	[UnityEngine.SerializeField]
	private Sprite m_redLight;
	
	private bool m_isSwichOn;
	
	public bool isSwichOn {
		get {
			return m_isSwichOn;
		}
		set {
			if(value){
				m_greenLight.Show();
				m_redLight.Hide();
			}else{
				m_greenLight.Hide();
				m_redLight.Show();
			}
			m_isSwichOn = value;
		}
	}

	public override void Awake(){
		base.Awake ();
	}
	public virtual void Start(){
	}
	
}
