/*
 * Runs a gear sprite that rotates by a given angle over one second, with isSpin dropping spin
 * requests while a spin runs. Each update sets figur_in_gear by testing whether any draggable
 * figure stands inside the dead-zone collider's bounds. m_startAngle, captured in Start, lets the
 * scene restore the angle on reset.
 */
using UnityEngine;

public class mg_02_gear : Sprite
{

	[SerializeField]
	private BoxCollider m_dead_zone;

	[SerializeField]
	private mg02_path_wolker[] m_figures;


	public	bool isSpin;

	public float m_startAngle;


	public bool figur_in_gear{

		private set;

		get;
	}

	/// <summary>
	/// Compares only world x and y, with strict bounds; figures with ignoreMouse set are skipped,
	/// and an empty array gives false.
	/// </summary>
	public	bool IsColideWithBounds(){

		for (int i = 0; i < m_figures.Length; i++) {

			if (m_figures[i].transform.position.x < m_dead_zone.collider.bounds.max.x ) {

				if (m_figures[i].transform.position.x > m_dead_zone.collider.bounds.min.x) {

					if (m_figures[i].transform.position.y < m_dead_zone.collider.bounds.max.y) {
						
						if (m_figures[i].transform.position.y > m_dead_zone.collider.bounds.min.y && !m_figures[i].ignoreMouse) {
		
		
							return true;
						}				
					}
				}
			}

		}
		

		return false;

	}


	public override void Awake ()
	{
		base.Awake ();

	}

	public override void Start ()
	{

		base.Start ();
		m_startAngle = angle;

		figur_in_gear = false;




	}

	public	void RotateGear(float angle){





		if (!isSpin) {

			AudioSystem.PlaySound ("01/mg_namariel/rotation");
		
			isSpin = true;
						
			// isSpin is cleared by the CallFunc after the rotation, so a call made during a spin
			// is dropped, not queued.
			RunAction(Actions.Sequence.Create(
					Actions.RotateBy.Create(1.0f,angle),
					Actions.CallFunc.Create(() => { isSpin = false; }))
							);
		}

	}


	public override void DoUpdate (float timeDelta)
	{



		base.DoUpdate (timeDelta);

		if (IsColideWithBounds ()) {

			figur_in_gear = true;
	
		} else {

			figur_in_gear = false;

		}



	}


}
