/*
 * Shows a draggable sphere carrying a constellation of star sprites joined by a line renderer.
 * Each path in m_starPoses becomes a figure, and the sphere gets a random start rotation. Dragging
 * eases the rotation toward a target taken from the pointer's movement. When the rotation comes
 * within CORRECT_RANGE degrees of the front pose or the back pose, AutoCorrect snaps it into place
 * and the stars blink. After a delay the next figure is built and the book page is refreshed;
 * after the last figure, onWin fires. DoUpdate does nothing until EnableMinigame has been called
 * and a figure is ready. starsOpacity ties the line alpha and the star opacity together so that
 * FloatAction can tween both by name.
 */
using UnityEngine;
using System.Collections.Generic;
using Actions;

public class mg15_sphere : GameElement {
	/// <summary>
	/// A pointer at the collider's edge counts as 70 degrees; positions nearer the centre scale
	/// down linearly.
	/// </summary>
	const int MAX_ROTATE_ANGLE = 70;
	private const string T_BOOK = "15_book_of_constellations";

	/// <summary>
	/// Tolerance in degrees on each axis for AutoCorrect.
	/// </summary>
	const int CORRECT_RANGE = 10;
	/// <summary>
	/// This is non-zero only while a press that started on the mesh is held. Mouse-up zeroes it,
	/// which also blocks the held-drag branch.
	/// </summary>
	private Vector3 m_prevAngl = Vector3.zero;
	[SerializeField] private List<Sprite> m_stars;
	[SerializeField] Sprite m_starMain;
	[SerializeField] Sprite sprt2;
	[SerializeField] MG_Tools.PathVector3[] m_starPoses;
	[SerializeField] Sprite[] m_solutions;
	[SerializeField] Animation m_bookAnim;
	[SerializeField] SkinnedMeshRenderer m_bookLeter; 
	[SerializeField] GameElement m_book;
	[SerializeField] CompositionSequence m_layerBook;
		
	[SerializeField] Texture2D m_backTexture;
	[SerializeField] Texture2D m_transparentTexture;

	Texture2D m_transparent;

	bool m_gameActivated = false;

	public List<Sprite> stars{
		get{
			return m_stars;
		}
	}
	/// <summary>
	/// The getter reads the line material's alpha, or the main star's alpha when there is no line.
	/// The setter writes the line alpha and sets every star's opacity. The property must stay
	/// public under this name because FloatAction finds it by the string "starsOpacity".
	/// </summary>
	public float starsOpacity {
		get {
			if(lineRenderer != null)
				return lineRenderer.sharedMaterial.color.a;
			else
				return m_starMain.renderer.sharedMaterial.color.a;
		}
		set {
			float a = value;
			if(lineRenderer != null){
				
				Color debugColor = lineRenderer.sharedMaterial.color;
				debugColor.a = a;
				lineRenderer.sharedMaterial.color = debugColor;
			}
			else{
				Debug.Log("sdsdf");
			}

			if(m_stars != null){
				foreach (var star in m_stars) {
					star.opacity = a;
				}
			}else{
				Debug.Log("bad!!");
			}
		}
	}
	public System.Action onWin;
	LineRenderer lineRenderer;
	public override void Awake(){
		base.Awake();
	}
	float m_radius;
	/// <summary>
	/// Clones at indices Count-1 down to 1 are destroyed; index 0 is the main star, which is kept
	/// and reused. For a path of three or more points, the list then holds the main star at point 0
	/// and one clone at each further point, all at the main star's z. With fewer than two points,
	/// the method logs and returns with the list cleared.
	/// </summary>
	public void GenerateStras(MG_Tools.PathVector3 t_poses){
		if(onNewStars != null)
			onNewStars.Invoke();
		m_starMain.transform.localPosition = Vector3.zero;
		if(m_stars != null){
			if(m_stars.Count > 0){
				for(int i = m_stars.Count - 1; i > 0; i--){
					Destroy(m_stars[i].gameObject);
				}
			}
			m_stars.Clear();
		}
		if(t_poses.path.Count > 1){
			m_stars = new List<Sprite>();
			m_starMain.transform.position = new Vector3(t_poses[0].x,t_poses[0].y,m_starMain.transform.position.z);
			m_stars.Add(m_starMain);
			if(t_poses.path.Count > 2){
				for(int i = 1 ; i < t_poses.path.Count; i++){
					m_stars.Add(m_starMain.Clone());
					m_stars[m_stars.Count - 1].transform.position = new Vector3(t_poses[i].x,t_poses[i].y,m_starMain.transform.position.z);
				}
			}
		}else{
			Debug.Log("Errore!!!, Path is Empty");
			return;
		}
	}
	bool m_win = false;
	int m_current_figure = 0;
	
	
	/// <summary>
	/// The radius is read before the first figure is built because GenerateFigure uses it for the
	/// depth jitter. Only the first solution sprite is left visible.
	/// </summary>
	public virtual void Start(){
		m_radius = GetComponent<SphereCollider>().radius;
		GenerateFigure(m_starPoses[m_current_figure]);
		foreach (Sprite spr in m_solutions) {
			spr.Hide();
		}

		m_bookLeter.material.SetTexture("_BackTex", m_backTexture);

		m_transparent = new Texture2D(m_bookLeter.material.mainTexture.width, m_bookLeter.material.mainTexture.height);
		for (var i=0; i<m_transparent.width; i++) {
			for (var j=0; j<m_transparent.height; j++) {
				m_transparent.SetPixel (i,j,new Color (0,0,0,0));
			}
		}

		m_solutions[0].Show();
	}

	private void SetLayer(Component anim, string layerName){
		anim.gameObject.layer = LayerMask.NameToLayer(layerName);


		foreach(Component child in anim.GetComponentsInChildren<Component>(true)){
			child.gameObject.layer = LayerMask.NameToLayer(layerName);
		}
	}

	/// <summary>
	/// Works like the scene's page render, but also leaves the new texture as the active render
	/// target.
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
		RenderTexture.active = rTex;
		pictureCamera.targetTexture = rTex;
		pictureCamera.Render();

		Texture pictureTexture = rTex;

		Destroy(hidedParent);

		return pictureTexture;
	}


	Vector3 m_containerRotation;
	Vector3 m_earlyContainerAngle;
	public System.Action onNewStars;
	public System.Action onLeterPlay;
	public System.Action onRightPos;
	public System.Action LeterPlayAction;
	/// <summary>
	/// Holds the last eased step. Because it stays non-zero, the rotation keeps easing after the
	/// pointer is released.
	/// </summary>
	Vector2 delta = Vector2.zero; 
	/// <summary>
	/// This and m_startDragPoint are null when no drag is in progress. While they are null, the
	/// rotation target is not changed.
	/// </summary>
	Vector2? m_startContainerRotation = Vector2.zero;
	Vector2 m_containerTargetRotation = new Vector2();
	Vector3? m_startDragPoint = Vector3.zero;
	/// <summary>
	/// Returns one tenth of the shortest angular gap, per axis. First, any target component beyond
	/// ±720 is divided by its whole number of turns; for example 900 gives take 2, so the target
	/// becomes 450. Then the gap is shifted by one turn if it lies outside ±180. Example: current
	/// 350 and target 10 give a gap of -340, which becomes +20, so this frame's step is 2.
	/// </summary>
	Vector2 easeDegrees(Vector2 param1, Vector2 param2)
	{
		if (param2.x > 720) {
			int take = (int)(param2.x / 360);
			param2.x = param2.x / take;
		}
		if (param2.y > 720) {
			int take = (int)(param2.y / 360);
			param2.y = param2.y / take;
		}
		if (param2.x < -720) {
			int take = (int)(Mathf.Abs(param2.x) / 360);
			param2.x = -(Mathf.Abs(param2.x) / take);
		}
		if (param2.y < -720) {
			int take = (int)(Mathf.Abs(param2.y) / 360);
			param2.y = -(Mathf.Abs(param2.y) / take);
		}

		Vector2 diff = param2 - param1;
		
		if (diff.x > 180){
			diff -= new Vector2(360, 0);
		} else if (diff.x < -180){
			diff += new Vector2(360, 0);
		}
		
		if (diff.y > 180){
			diff -= new Vector2(0, 360);
		} else if (diff.y < -180){
			diff += new Vector2(0, 360);
		}

		Vector2 res = diff * 0.1f;
		
		return res;
	}
	/// <summary>
	/// Shows every star and tweens the shared opacity from its current value to 0.8 over 0.5 s.
	/// </summary>
	public void ActivateStars(){

		if(stars != null){
			foreach(var star in stars){
				star.Show();
			}
		}else{
			Debug.Log("hided!");
		}
		float before = starsOpacity;
		RunAction(Actions.FloatAction.Create("starsOpacity", this, 0.5f, before, 0.8f));
	}
	public override void DoUpdate (float timeDelta){
		base.DoUpdate(timeDelta);
		if(ReadyToRotate && m_boolCanStart){
			if(!m_gameActivated){
				m_gameActivated = true;
				ActivateStars();
			}
			

			// A press counts only if it hits the sphere's mesh. The pointer offset is scaled by
			// MAX_ROTATE_ANGLE over half the collider size: with a width of 200 the ratio is 0.7,
			// so an offset of 50 becomes 35. The start point and the current rotation are saved as
			// the drag origin.
			if(Input.GetMouseButtonDown(0) && !m_win){
				if(MG_Tools.MG_Tool_Functions.MeshCast(this.gameObject, App.mousePosition)){
					Vector3 direction = App.mousePosition - transform.position;
					float ratio = MAX_ROTATE_ANGLE/(collider.bounds.size.x * 0.5f);
					float ratio2 = MAX_ROTATE_ANGLE/(collider.bounds.size.y * 0.5f);
					direction = new Vector3(direction.x * ratio, direction.y * ratio2, 0);
					m_prevAngl = new Vector3(-direction.y, direction.x, 0);
					m_isDrag = true;
					
					m_startDragPoint = App.mousePosition;
					m_startContainerRotation = m_containerRotation;
				}
			}
			
			// While the button is held, the offset is recomputed so m_prevAngl stays non-zero. The
			// star sprites are reset to zero world rotation so they keep facing the camera.
			if(Input.GetMouseButton(0) && !m_win && m_prevAngl != Vector3.zero && m_isDrag){
				
				Vector3 direction = App.mousePosition - transform.position;
				float ratio = MAX_ROTATE_ANGLE/(collider.bounds.size.x * 0.5f);
				float ratio2 = MAX_ROTATE_ANGLE/(collider.bounds.size.y * 0.5f);
				direction = new Vector3(direction.x * ratio, direction.y * ratio2, 0);
				
				
				Vector3 m_angl = new Vector3(-direction.y, direction.x, 0);
				m_prevAngl = m_angl;
			

              
				foreach (var star in m_stars) {
					star.transform.eulerAngles = Vector3.zero;
				}

				// The win check runs on every held frame. m_win latches it, which also stops drag
				// rotation until GenerateFigure resets it.
				if(AutoCorrect(this.gameObject) && !m_win){
					m_win = true;

					

					// When figures remain, the stars first wait 0.7 s and then blink three times
					// at 0.2 s per blink, ending at 1.3 s, well before the 2.5 s timer. The index
					// is increased before it picks both the next path and the next solution
					// sprite, so m_solutions needs at least as many entries as m_starPoses.
					if(m_current_figure < m_starPoses.Length - 1 && ReadyToRotate){
						Debug.Log("Pos1");

						RunAction(
							Sequence.Create(
							Nop.Create(0.7f),
								Repeat.Create(
									Sequence.Create(
										FloatAction.Create("starsOpacity", this, 0.1f, 0.8f, 0f),
										FloatAction.Create("starsOpacity", this, 0.1f, 0f, 0.8f)
									),
									3
								)
							)
						);
						AddTimer(2.5f, delegate (Timer t) {
							Debug.Log("accept!!!!!!!!!!!!!!!!");

							Destroy(GetComponent<RotationChanger3D>());
							ReadyToRotate = false;
							GenerateFigure(m_starPoses[++m_current_figure]);


							// The BookLayer objects are rendered into the page texture, which is
							// swapped to m_transparentTexture 0.6 s later.
							SetLayer(m_book, "BookLayer");
							m_bookLeter.gameObject.SetActive(false);
							m_bookLeter.material.mainTexture = GetRenderTexture(false);
							m_bookLeter.gameObject.SetActive(true);
							SetLayer(m_book, "Default");

							AddTimer(0.6f, delegate (Timer timer) { 
								m_bookLeter.material.mainTexture = m_transparentTexture; 
							});
							
							foreach (var spr in m_solutions) {
								spr.Hide();
							}
							SetLayer(m_book, "BookLayer");
							m_bookLeter.gameObject.SetActive(false);
							m_bookLeter.material.SetTexture("_BackTex", m_backTexture);
							Debug.Log("sdfsdf");
							m_bookLeter.gameObject.SetActive(true);
							SetLayer(m_book, "Default");
							
							m_solutions[m_current_figure].Show();
							
							m_bookAnim.Play(); 

						});
					}else{
						//win!!!!
						AddTimer(1, delegate (Timer t) {
							if(onWin != null)
								onWin.Invoke();
						});
					}
					
				}
			}
			
			// The line vertices follow the stars every frame. GenerateFigure set the vertex count
			// to the number of stars.
			for(int i = 0; i < m_stars.Count ; ++i){
				lineRenderer.SetPosition(i, new Vector3(m_stars[i].transform.position.x, m_stars[i].transform.position.y, m_stars[i].transform.position.z));
			}

			// Release clears the drag origin, so the target stops moving while easing toward it
			// continues.
			if(Input.GetMouseButtonUp(0)){
				m_isDrag = false;
				m_prevAngl = Vector3.zero;

				m_startDragPoint = null;
				m_startContainerRotation = null;
			}
			
			// Axes are crossed: a vertical pointer move turns the sphere about x, and a horizontal
			// one turns it about y. Example: a start rotation of (100,200) and a pointer moved 30
			// left gives delta.x 30, so the target y is 230, approached 10% per frame.
			if(((Input.GetMouseButton(0) && m_isDrag) || delta != Vector2.zero) && !m_win) {
				if(m_startDragPoint != null && m_startDragPoint != new Vector3(0, 0, 0)){
					delta = m_startDragPoint.Value - App.mousePosition;
					m_containerTargetRotation = new Vector2(m_startContainerRotation.Value.x + delta.y, m_startContainerRotation.Value.y + delta.x);
				}
				
				delta = easeDegrees(m_containerRotation, m_containerTargetRotation);
				m_containerRotation += new Vector3(delta.x, delta.y, 0);

				
				
				
				transform.eulerAngles = m_containerRotation;
				
				foreach (var star in m_stars) {
					star.transform.eulerAngles = Vector3.zero;
				}
			}
			
			// The accumulated rotation is folded back by one turn when it passes ±360.
			if(m_containerRotation.x > 360) {
				m_containerRotation-=new Vector3(360, 0, 0);
			}
			else if(m_containerRotation.x<-360) 
			{
				m_containerRotation+=new Vector3(360, 0, 0);
			}
			if(m_containerRotation.y>360) 
			{
				m_containerRotation-=new Vector3(0, 360, 0);
			}
			else if(m_containerRotation.y<-360) 
			{
				m_containerRotation+=new Vector3(0, 360, 0);
			}
		}
		// This runs every frame, even before the game is enabled.
		ValidateLayers();
	}
	/// <summary>
	/// Resets the drag and win state, builds the stars and gives each star a random depth within
	/// half the radius. It recreates the line material with zero alpha. Each start angle is drawn
	/// from 80 to 270, so x can never be within 10 degrees of 0 or 360. Since both AutoCorrect
	/// poses need that, a new figure never starts solved. Stars start invisible and fade in again
	/// if the game was already activated.
	/// </summary>
	public void GenerateFigure(MG_Tools.PathVector3 t_Dots){
		m_win = false;
		Debug.Log("Reset m_win");
		m_isDrag = false;
		ReadyToRotate = false;
		m_prevAngl = Vector3.zero;
		transform.eulerAngles = Vector3.zero;

		
		GenerateStras(t_Dots);
		
		foreach (var star in m_stars) {
			star.transform.localPosition = new Vector3(star.transform.localPosition.x, star.transform.localPosition.y, star.transform.localPosition.z + Randomizer.Float(-(m_radius/2), m_radius/2));
		}
		
		if(sprt2.GetComponent<LineRenderer>() == null){
			sprt2.gameObject.AddComponent<LineRenderer>();
		}
		lineRenderer = sprt2.GetComponent<LineRenderer>();
		lineRenderer.material = new Material(Shader.Find("vexillum/Sprites/Normal"));	
		lineRenderer.SetColors(Color.red, Color.red);
		lineRenderer.SetWidth(1.0f, 1.0f);
		lineRenderer.SetVertexCount(m_stars.Count);
		Color debugColor = lineRenderer.sharedMaterial.color;
		debugColor.a = 0f;
		lineRenderer.sharedMaterial.color = debugColor;

		m_earlyContainerAngle = new Vector3(Randomizer.Float(80, 270), Randomizer.Float(80, 270), 0);
		transform.rotation = Quaternion.Euler(m_earlyContainerAngle);
		m_startContainerRotation = m_earlyContainerAngle;
		m_containerTargetRotation = m_earlyContainerAngle;
		m_containerRotation = m_earlyContainerAngle;
		

		foreach (var star in m_stars) {
			star.transform.eulerAngles = Vector3.zero;
			star.opacity = 0;
		}
		ReadyToRotate = true;

		if(m_gameActivated){
			ActivateStars();
		}
	}
	
	/// <summary>
	/// The angles read from localEulerAngles lie between 0 and 360. The front pose needs all three
	/// axes near 0 or 360; it raises onRightPos, then adds a RotationChanger3D about x and, when
	/// that finishes, another about y.
	/// </summary>
	bool AutoCorrect(GameObject obj){
		if((obj.transform.localEulerAngles.x < CORRECT_RANGE || obj.transform.localEulerAngles.x > 360 - CORRECT_RANGE)){
			if(obj.transform.localEulerAngles.y < CORRECT_RANGE || obj.transform.localEulerAngles.y > 360 - CORRECT_RANGE){
				if(obj.transform.localEulerAngles.z < CORRECT_RANGE || obj.transform.localEulerAngles.z > 360 - CORRECT_RANGE){
						if(onRightPos != null)
							onRightPos.Invoke();
					
						obj.AddComponent<RotationChanger3D>().Change(360 - obj.transform.localEulerAngles.x, Vector3.right, 0f, 0.2f).onFinish += delegate() {
							obj.AddComponent<RotationChanger3D>().Change(360 - obj.transform.localEulerAngles.y, Vector3.up, 0f, 0.2f);
						};
						return true;
				}
			}
		}
		// The back pose needs x and z near 0 or 360 and y strictly between 170 and 190. It tweens
		// to (x,180,0) over 0.2 s, where x is 360 when the current x is above 180; for example 355
		// goes to 360, so the tween takes the short way round.
		if((obj.transform.localEulerAngles.x < CORRECT_RANGE || obj.transform.localEulerAngles.x > 360 - CORRECT_RANGE)){
			if(obj.transform.localEulerAngles.y < 180 + CORRECT_RANGE){
					if(obj.transform.localEulerAngles.y > 180 - CORRECT_RANGE){
						if(obj.transform.localEulerAngles.z < CORRECT_RANGE || obj.transform.localEulerAngles.z > 360 - CORRECT_RANGE){
							if(onRightPos != null)
								onRightPos.Invoke();
							Vector3 startVector = obj.transform.localEulerAngles;
							float x = 0;
							if(obj.transform.localEulerAngles.x > 180)
								x = 360;

							RunAction(
								Vector3Action.Create("localEulerAngles",obj.transform, 0.2f, startVector, new Vector3(x ,180, 0))
							);
							
							return true;
						}
					}
				}
			}
		return false;
	}
	bool m_isDrag;
	bool ReadyToRotate = false;
	
	
	bool m_boolCanStart = false;
	/// <summary>
	/// This sets the only flag, besides ReadyToRotate, that gates all of DoUpdate's input handling.
	/// The scene calls it when the book is applied.
	/// </summary>
	public void EnableMinigame(){
		m_boolCanStart = true;
	}
	

	
	/// <summary>
	/// The book layer composition is shown once the book tool has been used, and hidden otherwise.
	/// </summary>
	void ValidateLayers(){

		if(Tools.AlreadyBeenUsed(T_BOOK)){
			m_layerBook.Show();
		}
		else{
			m_layerBook.Hide();
		}
	}
}
