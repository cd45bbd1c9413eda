/*
 * Runs the astrology minigame scene and joins the inventory tools to the sphere puzzle. Applying
 * the book tool enables the sphere and swaps the inventory panel for the minigame panel. When the
 * sphere raises onWin, the solved flag is saved in GameState, the rising sequence plays and the
 * crystal-ball zone is revealed. Finding the crystal ball completes the scene. Start wires the
 * sound and page callbacks into the sphere and replays the end state when the solved flag is
 * already set; OnSkip sets that flag and replays it too.
 */
using UnityEngine;

public class minigame_15_astrology : MinigameScene {

	private const string T_BOOK = "15_book_of_constellations";
	private const string T_CRYSTAL_BOLL = "15_crystal_boll";

	private const string TIP_BOOK = "15_mg_sphere";


	[SerializeField] mg15_sphere m_AstroSphere;
	[SerializeField] ActiveZone m_zoneApplyBook;
	[SerializeField] ActiveZone m_zoneTakeSphere;
	[SerializeField] Animation m_bookAnim;
	[SerializeField] SkinnedMeshRenderer m_bookLeter;
	[SerializeField] GameElement m_book;

	[SerializeField] CompositionSequence m_animationUp;
	[SerializeField] CompositionSequence m_animationIdle;

	[SerializeField] Texture2D m_transparent; 


	/// <summary>
	/// Creates a temporary orthographic camera under a parent at z -1000 that sees only the
	/// BookLayer layer. It renders once onto a new transparent 1920x1080 texture, then destroys the
	/// camera objects and returns the texture. An orthographicSize of 540 shows 1080 units of
	/// height, so one unit maps to one texture pixel vertically.
	/// </summary>
	private Texture GetRenderTexture(bool withContent){
		GameObject hidedParent = new GameObject("temp");
		hidedParent.transform.position = new Vector3(0,0,-1000);

		GameObject cameraObject = new GameObject("temp_camera");
		cameraObject.transform.parent = hidedParent.transform;
		cameraObject.transform.localPosition = new Vector3(App.ScreenWidth / 2, App.ScreenHeight / 2, -500);

		Camera pictureCamera = cameraObject.AddComponent<Camera>();
		pictureCamera.orthographic = true;
		pictureCamera.orthographicSize = 540;
		pictureCamera.far = 5000;
		pictureCamera.clearFlags = CameraClearFlags.SolidColor;
		pictureCamera.backgroundColor = new Color(0,0,0,0);
		pictureCamera.cullingMask = 1 << LayerMask.NameToLayer("BookLayer");
		pictureCamera.depth = -10;

		RenderTexture rTex = new RenderTexture( 1920, 1080, 32, RenderTextureFormat.ARGB32);
		pictureCamera.targetTexture = rTex;
		pictureCamera.Render();

		Texture pictureTexture = rTex;

		Destroy(hidedParent);

		return pictureTexture;
	}

	/// <summary>
	/// The sphere is parented under the rising sequence so that it moves with that animation.
	/// readyToPlay stays false until the book is applied.
	/// </summary>
	public override void Awake ()
	{
		base.Awake();

		m_returnLocationID = "15_room_prophet";

		m_animationIdle.StopAndHide();
		m_animationUp.Stop();

		m_AstroSphere.transform.parent = m_animationUp.transform;

		readyToPlay = false;
	}
	/// <summary>
	/// Start assigns this to the sphere as LeterPlayAction. It shows the page mesh, rewinds and
	/// replays the book animation, and plays the page sound.
	/// </summary>
	public void LeterPlay(){
		
		Debug.Log("Activated");
		
		m_bookLeter.gameObject.SetActive(true);
		PlaySound("15/15_mg_astrology/leaf_book");

		m_bookAnim.Rewind();

		SetLayer(m_book, "BookLayer");

		m_bookLeter.gameObject.SetActive(false);
		m_bookLeter.gameObject.SetActive(true);
		SetLayer(m_book, "Default");

		m_bookAnim.Play();
		
		Texture2D texture = new Texture2D(m_bookLeter.material.mainTexture.width, m_bookLeter.material.mainTexture.height);
		for (var i=0; i<texture.width; i++) {
			for (var j=0; j<texture.height; j++) {
				texture.SetPixel (i,j,new Color (0,0,0,255));
			}
		}

		// After 0.2 s the page material switches to m_transparent, so the page shows its current
		// texture only briefly.
		AddTimer(0.2f, delegate (Timer timer) { 
			m_bookLeter.material.mainTexture = m_transparent; 
			Debug.Log("sdsd");
		});

	}
	/// <summary>
	/// Sets the layer on the object and on every descendant, inactive ones included because
	/// GetComponentsInChildren is passed true.
	/// </summary>
	private void SetLayer(Component anim, string layerName){
		anim.gameObject.layer = LayerMask.NameToLayer(layerName);
		
		
		foreach(Component child in anim.GetComponentsInChildren<Component>(true)){
			child.gameObject.layer = LayerMask.NameToLayer(layerName);
		}
	}
	public override void Start ()
	{
		base.Start ();

		m_bookLeter.gameObject.SetActive(false);

		GenericPanel<InventoryPanel>.Show();
		GenericPanel<MinigamePanel>.Hide();

		m_bookLeter.gameObject.SetActive(false);
		// The sphere raises this once after its last figure is solved. Showing the take zone here
		// and again in the onFinish handler of m_animationUp has the same effect.
		m_AstroSphere.onWin += () => {
			GameState.Set("15_mg_astrology_solved", true);
			GenericPanel<InventoryPanel>.Show();
			GenericPanel<MinigamePanel>.Hide();
			m_animationUp.Play();

			m_zoneTakeSphere.Show();
			m_AstroSphere.gameObject.SetActive(false);
		};

		// The crystal ball can only be taken from this zone, and the zone stays hidden until the
		// sphere has risen.
		AddFindToolTask(T_CRYSTAL_BOLL, m_zoneTakeSphere);
		m_zoneTakeSphere.Hide();
		// When the rise ends, the idle loop replaces the rising sequence and the take zone is
		// shown.
		m_animationUp.onFinish = delegate (CompositionSequence sequence) {
			m_animationUp.StopAndHide();
			m_animationIdle.ShowAndPlay();
			m_zoneTakeSphere.Show();
		};

		m_AstroSphere.onLeterPlay = delegate() {
			PlaySound("15/15_mg_astrology/leaf_book");
		};
		m_AstroSphere.onNewStars = delegate() {
			PlaySound("15/15_mg_astrology/new_starts");
		};
		m_AstroSphere.onRightPos = delegate() {
			PlaySound("15/15_mg_astrology/right_pos");
		};
		m_AstroSphere.LeterPlayAction = LeterPlay;
		// When the book is applied, the sphere is enabled, the panels swap and the book-inserted
		// flag is saved. The rise sound plays only while the task is not yet complete. Afterwards
		// the apply zone is hidden and the book returns to the Default layer.
		AddApplyToolTask(T_BOOK, m_zoneApplyBook, delegate (Task task) {
			m_AstroSphere.EnableMinigame();
			GenericPanel<InventoryPanel>.Hide();
			GenericPanel<MinigamePanel>.Show();


			GameState.Set("15_mg_book_inserted", true);
			PlaySound("15/15_mg_astrology/apply_book");
			readyToPlay = true;


			if(!task.complete) {
				PlaySound("15/15_mg_astrology/sphere_get_up");
			}else{
				m_AstroSphere.EnableMinigame();
				GenericPanel<InventoryPanel>.Hide();
				GenericPanel<MinigamePanel>.Show();
			}
			m_zoneApplyBook.Hide();
			
			
			
			
			
			m_bookAnim.Stop();
			SetLayer(m_book, "Default");
		}, TIP_BOOK, false);

		// On re-entry after a solve, the scene goes straight to the risen state with the sphere
		// deactivated.
		if(GameState.Has("15_mg_astrology_solved")) {
			GenericPanel<InventoryPanel>.Show();
			GenericPanel<MinigamePanel>.Hide();

			m_animationUp.Play();

			m_zoneTakeSphere.Show();
			m_AstroSphere.gameObject.SetActive(false);
			
			m_zoneTakeSphere.Show();
			
			
		}

		// With Clamp, the book animation plays once and then stops instead of looping.
		m_bookAnim.wrapMode = WrapMode.Clamp;
	}

	/// <summary>
	/// Skipping saves the same flag as a win. The take zone is then shown by the onFinish handler
	/// of m_animationUp when the rise finishes.
	/// </summary>
	public override void OnSkip ()
	{
		GameState.Set("15_mg_astrology_solved", true);

		GenericPanel<MinigamePanel>.Hide();
		GenericPanel<InventoryPanel>.Show();
		m_animationUp.Play();

		m_AstroSphere.gameObject.SetActive(false);

	}

	/// <summary>
	/// Finding the crystal ball, the only find task registered here, finishes the minigame before
	/// the base handling runs.
	/// </summary>
	protected override void OnToolFoundFinish (Tool tool)
	{
		OnComplete();
		base.OnToolFoundFinish (tool);
	}

	
}
