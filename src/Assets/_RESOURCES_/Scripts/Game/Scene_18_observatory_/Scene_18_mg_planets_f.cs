/*
 * Solar-system minigame. Applying the glass sun enables dragging four planets, each held on the
 * ellipse of its EllipseRunner while the mouse is tracked. On release, a raycast checks whether
 * the planet sits in its target zone, and a correct planet is locked. Once all four are locked and
 * the telescope flag is set, CheckWin disables dragging, opens the niche, shows the recipe and
 * sets the completion flag that the observatory reads.
 */
using System;
using UnityEngine;

public class Scene_18_mg_planets_f : ZoomSceneWide
{
	
	/// <summary>
	/// This is the planet position at the last move sound. The next sound needs more than 1 unit of
	/// travel from it.
	/// </summary>
	private Vector3 m_oldPos = Vector3.zero;
	private const string GS_RECIPTE_TAKED = "18_recipte_taked";
	private const string GS_COMPLETE = "18_solar_system_complete";
	private const string GS_TELESCOPE_COMPLETE = "18_mg_telescope_complete";
	private const string T_RECIPT = "18_recipe";
	private const string T_SUN = "14_glass_sun";
	private const string TIP_SUN = "18_zoom_solar_system_sun";
	private const string TIP_MOVE = "18_zoom_solar_system";
	private const string S_APPLY_SUM = "18/apply_sun";
	
	[SerializeField]
	private ActiveZone m_zoneTakeRecipt;
	
	[SerializeField]
	private ActiveZone m_zoneApplySun;
	
	[SerializeField]
	private ActiveZone m_zonePos1;
	
	[SerializeField]
	private ActiveZone m_zonePos2;
	
	[SerializeField]
	private ActiveZone m_zonePos3;
	
	[SerializeField]
	private ActiveZone m_zonePos4;
	
	[SerializeField]
	private EllipseRunner m_runner1;
	
	[SerializeField]
	private EllipseRunner m_runner2;
	
	[SerializeField]
	private EllipseRunner m_runner3;
	
	[SerializeField]
	private EllipseRunner m_runner4;
	
	[SerializeField]
	private Sprite m_layerPlanet1;
	
	[SerializeField]
	private Sprite m_layerPlanet2;
	
	[SerializeField]
	private Sprite m_layerPlanet3;
	
	[SerializeField]
	private Sprite m_layerPlanet4;
	
	[SerializeField]
	private Sprite m_layerRecipt;
	
	[SerializeField]
	private CompositionSequence m_animationApplySun;
	
	[SerializeField]
	private CompositionSequence m_animationOpen;
	
	/// <summary>
	/// Each flag is set only in TrackPlanet's release handler, once that planet lands in its zone.
	/// CheckWin needs all four.
	/// </summary>
	private bool m_p1inPos;
	
	private bool m_p2inPos;
	
	private bool m_p3inPos;
	
	private bool m_p4inPos;
	
	public override void Awake()
	{
		base.Awake();
		this.m_zoneTakeRecipt.Hide();
		this.m_animationApplySun.Stop();
		this.m_animationOpen.StopAndHide();
	}
	
	public override void Start()
	{
		base.Start();
		GlobalHint.RegisterMiniQuestInfo(base.name, this.m_layerPlanet1.name, "18_planets_ready_to_play", true);
		// Reopening after a win shows the opened niche and the recipe zone without replaying
		// anything.
		if (GameState.Has("18_solar_system_complete"))
		{
			this.m_animationApplySun.StopAndHide();
			this.m_animationOpen.Show();
			this.m_animationOpen.Rewind(true);
			this.m_zoneTakeRecipt.Show();
		}
		base.AddApplyToolTask("14_glass_sun", this.m_zoneApplySun, delegate(Task task)
		{
			this.m_zoneApplySun.Hide();
			// An unsolved puzzle gets drag handlers. A solved one snaps each planet to its target
			// zone at z -700 with no handlers.
			if (!GameState.Has("18_solar_system_complete"))
			{
				this.m_layerPlanet1.cursor = Cursor.Type.HandAnimated;
				this.m_layerPlanet2.cursor = Cursor.Type.HandAnimated;
				this.m_layerPlanet3.cursor = Cursor.Type.HandAnimated;
				this.m_layerPlanet4.cursor = Cursor.Type.HandAnimated;
				this.m_layerPlanet1.onMouseDown += delegate(MouseResponder responder)
				{
					this.TrackPlanet(responder as Sprite, this.m_runner1, this.m_zonePos1, 0, ref this.m_p1inPos);
				};
				this.m_layerPlanet2.onMouseDown += delegate(MouseResponder responder)
				{
					this.TrackPlanet(responder as Sprite, this.m_runner2, this.m_zonePos2, 1, ref this.m_p2inPos);
				};
				this.m_layerPlanet3.onMouseDown += delegate(MouseResponder responder)
				{
					this.TrackPlanet(responder as Sprite, this.m_runner3, this.m_zonePos3, 2, ref this.m_p3inPos);
				};
				this.m_layerPlanet4.onMouseDown += delegate(MouseResponder responder)
				{
					this.TrackPlanet(responder as Sprite, this.m_runner4, this.m_zonePos4, 3, ref this.m_p4inPos);
				};
			}
			else
			{
				this.m_layerPlanet1.transform.position = this.m_zonePos1.transform.position;
				this.m_layerPlanet2.transform.position = this.m_zonePos2.transform.position;
				this.m_layerPlanet3.transform.position = this.m_zonePos3.transform.position;
				this.m_layerPlanet4.transform.position = this.m_zonePos4.transform.position;
				this.m_layerPlanet1.z = -700f;
				this.m_layerPlanet2.z = -700f;
				this.m_layerPlanet3.z = -700f;
				this.m_layerPlanet4.z = -700f;
			}
			// The first application plays the sun animation. A restore shows either the sun or the
			// open niche, depending on the completion flag.
			if (!task.complete)
			{
				this.PlaySound("18/apply_sun", false);
				this.m_animationApplySun.ShowAndPlay();
			}
			else if (!GameState.Has("18_solar_system_complete"))
			{
				this.m_animationApplySun.Show();
				this.m_animationApplySun.Rewind(true);
			}
			else
			{
				this.m_animationOpen.Show();
				this.m_animationOpen.Rewind(false);
				this.m_animationOpen.Rewind(true);
			}
		}, "18_zoom_solar_system_sun", false);
		// The first pickup adds the tip, the journal page and the flag that, with the telescope
		// flag, hides the telescope zone in the observatory.
		base.AddFindToolTask("18_recipe", this.m_layerRecipt.gameObject, this.m_zoneTakeRecipt, delegate(Task task)
		{
			if (!task.complete)
			{
				base.ShowTip("18_take_recipt");
				Profiles.current.journal.AddPage("Chapter_03/Story_03_15");
				GameState.Set("18_recipte_taked", true);
			}
			else
			{
				this.DisableAt(1.5f);
			}
		});
	}
	
	/// <summary>
	/// A locked planet ignores new drags. The ref flag is only read up front because anonymous
	/// methods cannot use ref parameters, so the release handler sets the field through the
	/// planetNum switch.
	/// </summary>
	private void TrackPlanet(Sprite layer, EllipseRunner runner, ActiveZone winZone, int planetNum, ref bool complete)
	{
		AudioItem sound = null;
		if (!complete)
		{
			App.TrackMouse(delegate (Vector2 coord)
			{
				// A move counts only while the cursor is within b/2 vertically of the planet's
				// current height, so the grab must stay near the planet.
				if (Mathf.Abs(coord.y - layer.transform.position.y) >= runner.b / 2f)
				{
					return;
				}
				// x is clamped to 0.5 inside each end of the ellipse. With centre x 100 and a 200,
				// a cursor at 350 gives 299.5, a cursor at -150 gives -99.5, and one at 150 stays
				// 150.
				float num = 0f;
				if (coord.x > runner.transform.position.x + runner.a)
				{
					num = runner.transform.position.x + runner.a - 0.5f;
				}
				else if (coord.x < runner.transform.position.x - runner.a)
				{
					num = runner.transform.position.x - runner.a + 0.5f;
				}
				else
				{
					num = coord.x;
				}
				// A new move sound starts only when none is playing and the planet is more than 1
				// unit from m_oldPos on either axis.
				if (sound == null && ((Mathf.Abs(this.m_oldPos.x - layer.transform.position.x) > 1f) ||
				                      Mathf.Abs(this.m_oldPos.y - layer.transform.position.y) > 1f))
				{
					sound = this.PlaySound("18/move_planet", false);
					sound.onFinish += (item) =>
					{
						sound = null;
					};
					this.m_oldPos = layer.transform.position;
				}
				// Whether the cursor is above or below the orbit centre picks the upper or lower
				// half. With a 200 and b 100, an offset of 0 gives a height of ±100, then adds
				// runner.pos.y and 50.
				if (coord.y > runner.transform.position.y)
				{
					layer.transform.position = new Vector3(
						num,
						runner.GetYCoordinate(num - runner.transform.position.x) + runner.pos.y + 50f,
						-1150f);
				}
				else
				{
					layer.transform.position = new Vector3(num,
						runner.GetYCoordinate(num - runner.transform.position.x) * -1f + runner.pos.y + 50f, -1150f);
				}
			},
			delegate (Vector2 coord)
			{
				this.StopSound("18/move_planet");
				sound = null;
				// Before the telescope is completed, the planets can be dragged but never locked;
				// each release only shows a tip.
				if (!GameState.Has("18_mg_telescope_complete"))
				{
					base.ShowTip("18_zoom_solar_system");
				}
				else if (this.MeshCast(winZone, layer.transform.position))
				{
					int num = planetNum;
					switch (num)
					{
						case 0:
							this.m_p1inPos = true;
							this.m_layerPlanet1.ignoreMouse = true;
							break;
						case 1:
							this.m_p2inPos = true;
							this.m_layerPlanet2.ignoreMouse = true;
							break;
						case 2:
							this.m_p3inPos = true;
							this.m_layerPlanet3.ignoreMouse = true;
							break;
						case 3:
							this.m_p4inPos = true;
							this.m_layerPlanet4.ignoreMouse = true;
							break;
					}
				}
				this.CheckWin();
			});
		}
	}
	
	/// <summary>
	/// The ray starts at z -10000 and points along +z for 11000 units, so it reaches z 1000. Only
	/// the zone's own collider is tested, so nothing in front can block it. It returns false if the
	/// zone has no Collider.
	/// </summary>
	private bool MeshCast(ActiveZone zone, Vector3 point)
	{
		Collider component = zone.GetComponent<Collider>();
		if (component != null)
		{
			RaycastHit raycastHit;
			Ray ray = new Ray(new Vector3(point.x, point.y, -10000f), new Vector3(0f, 0f, 1f));
			if (component.Raycast(ray, out raycastHit, 11000f))
			{
				return true;
			}
		}
		return false;
	}
	
	private void CheckWin()
	{
		// Clearing onMouseDown and cursors ends dragging for good. The niche sound, animation and
		// achievement play only the first time, while both flags are written on every win.
		if (this.m_p1inPos && this.m_p2inPos && this.m_p3inPos && this.m_p4inPos && GameState.Has("18_mg_telescope_complete"))
		{
			this.m_layerPlanet1.cursor = Cursor.Type.Default;
			this.m_layerPlanet2.cursor = Cursor.Type.Default;
			this.m_layerPlanet3.cursor = Cursor.Type.Default;
			this.m_layerPlanet4.cursor = Cursor.Type.Default;
			this.m_layerPlanet1.onMouseDown = null;
			this.m_layerPlanet2.onMouseDown = null;
			this.m_layerPlanet3.onMouseDown = null;
			this.m_layerPlanet4.onMouseDown = null;
			this.m_zoneTakeRecipt.Show();
			if (!GameState.Has("18_solar_system_complete"))
			{
				this.PlaySound("18/open_niche", false);
				this.m_animationApplySun.StopAndHide();
				this.m_animationOpen.ShowAndPlay();
				AchievementsScreen.FindNewAchievementPart(14, 2f);
			}
			GameState.Set("18_planets_ready_to_play", false);
			GameState.Set("18_solar_system_complete", true);
		}
	}
	
	/// <summary>
	/// Only the recipe's find-finish disables the zoom.
	/// </summary>
	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);
		if (tool.name == "18_recipe")
		{
			this.DisableAt(1.5f);
		}
	}
}
