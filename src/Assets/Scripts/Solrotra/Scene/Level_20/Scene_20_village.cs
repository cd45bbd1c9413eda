/*
 * Runs the village location: Awake wires the four zoom areas and two level portals and hides
 * everything that depends on progress, and Start begins ambient audio, the bird loop and the
 * pumpkin-on-scales task, then syncs the layers to saved state. ValidateLayers turns flags written
 * by the zoom scenes (shield, bug, skin, door) into visible layers, and it runs again each time a
 * zoom closes so changes made inside a zoom show on return. The bird loop chains three sequences
 * through onFinish handlers and timers, keeps its latest timer in m_birdTimer, and pauses while
 * the skin zoom is open.
 */
using UnityEngine;

/// <summary>
/// Деревня. Игроку предстоит найти Арда Випаша и Колдуна.
/// </summary>
public class Scene_20_village : QuestScene
{
	#region Consts: Private

	/// <summary>
	/// The skin zoom sets this flag when the skin is taken; here it only hides the skin layer.
	/// </summary>
	private const string GS_SKIN_COMPLATE = "20_zoom_skin_complete";
	/// <summary>
	/// Element inside the door sequence that is forced visible when the opening has already played.
	/// </summary>
	private const string DOOR_LAYER_NAME = "door_opened_5";
	private const string GS_SHIELD_APPLAYED = "20_shield_applayed";
	private const string GS_BUG_APPLAYED = "20_bug_applayed";

	private const string LVL_Z_BASKET = "20_zoom_basket";
	private const string LVL_Z_STATUE = "20_zoom_statue";
	private const string LVL_Z_SKIN = "20_zoom_skin";
	private const string LVL_Z_DOOR = "20_zoom_door";

	private const string LVL_19_TREE_ROOTS = "19_tree_roots";
	private const string LVL_21_SHAMAN_HUT = "21_shaman_hut";

	private const string T_PUMPKIN = "21_pumpkin";
	private const string T_COVER = "20_cover";
	private const string T_SKIN = "20_skin";

	/// <summary>
	/// Once set, later visits jump the door to its opened state instead of playing the opening
	/// again.
	/// </summary>
	private const string GS_DOOR_ANIM_PLAYED = "20_door_anim_played";

	private const string TIP_SCALES = "20_scales";

	private const string S_INTERNOISE = "20/internoise";
	private const string S_WEIGHER = "20/weigher";
	private const string S_DOOR_OPENING = "20/door_opening";


	#endregion

	#region Fields: Serialized

	[SerializeField]
	private ActiveZone m_portalBack;

	[SerializeField]
	private ActiveZone m_portalShamanHut;

	[SerializeField]
	private ActiveZone m_zoneBird;

	[SerializeField]
	private ActiveZone m_zoomBasket;

	[SerializeField]
	private ActiveZone m_zoomStatue;

	[SerializeField]
	private ActiveZone m_zoomSkin;

	[SerializeField]
	private ActiveZone m_zoneApplyPumpkin;

	[SerializeField]
	private ActiveZone m_zoomDoor;

	[SerializeField]
	private Sprite m_layerPumpkin;

	[SerializeField]
	private Sprite m_layerShield;

	[SerializeField]
	private Sprite m_layerAssagai;

	[SerializeField]
	private Sprite m_layerEyeLeft;

	[SerializeField]
	private Sprite m_layerEyeRight;

	[SerializeField]
	private Sprite m_layerSkin;

	[SerializeField]
	private Sprite m_layerCover;

	[SerializeField]
	private CompositionSequence m_animationBirdDown;

	[SerializeField]
	private CompositionSequence m_animationBirdIdle;

	[SerializeField]
	private CompositionSequence m_animationBirdStart;

	[SerializeField]
	private CompositionSequence m_animationWeigher;

	[SerializeField]
	private CompositionSequence m_animationOpenDoor;

	#endregion

	#region Fields: Private

	/// <summary>
	/// Latest timer scheduled by the bird loop; stays null if PlayBirdRandom never scheduled one
	/// because the skin was already owned, and OnZoomClose uses that null to choose restart over
	/// unfreeze.
	/// </summary>
	private Timer m_birdTimer;

	#endregion

	#region MonoBehaviour

	/// <summary>
	/// Awake this instance.
	/// </summary>
	public override void Awake()
	{
		base.Awake();

		CreateZoomLink(m_zoomBasket, LVL_Z_BASKET);
		CreateZoomLink(m_zoomStatue, LVL_Z_STATUE);
		CreateZoomLink(m_zoomSkin, LVL_Z_SKIN);
		CreateZoomLink(m_zoomDoor, LVL_Z_DOOR);
		CreateLevelLink(m_portalBack, LVL_19_TREE_ROOTS, Cursor.Type.MoveDown);
		CreateLevelLink(m_portalShamanHut, LVL_21_SHAMAN_HUT, Cursor.Type.MoveUp);

		// The bird stays hidden until the first random timer fires.
		m_animationBirdDown.StopAndHide();
		m_animationBirdIdle.StopAndHide();
		m_animationBirdStart.StopAndHide();
		m_zoneBird.Hide();

		m_animationWeigher.Stop();
		// The basket zoom opens only after the pumpkin weighs down the scales.
		m_zoomBasket.Hide();
		m_layerPumpkin.Hide();

		m_animationOpenDoor.Stop();
		// The shaman hut portal appears only after the door opening finishes or is restored.
		m_portalShamanHut.Hide();

		m_layerShield.Hide();
		m_layerEyeRight.Hide();

		m_returnLocationID = LVL_19_TREE_ROOTS;
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Start()
	{
		base.Start();

		PlayBirdRandom();

		AudioSystem.PlayInternoise(S_INTERNOISE);
		AudioSystem.PlayMusic("Les");

		// Clearing cyclic lets the idle loop end after its current pass, so its onFinish plays the
		// take-off.
		m_zoneBird.onMouseClick = (responder) =>
		{
			m_zoneBird.Hide();
			m_animationBirdIdle.cyclic = false;
		};

		// When the task is not yet complete the weigher plays with sound and the basket zoom
		// appears when it ends; when already complete the weigher is rewound instead and the zoom
		// shown at once.
		AddApplyToolTask(T_PUMPKIN, m_zoneApplyPumpkin,
			(task) =>
		{
			m_layerPumpkin.Show();
			m_zoneApplyPumpkin.Hide();
			if (!task.complete)
			{
				PlaySound(S_WEIGHER);
				m_animationWeigher.onFinish +=
					(a) => m_zoomBasket.Show();
				m_animationWeigher.Play();
			}
			else
			{
				m_animationWeigher.Rewind(true);
				m_zoomBasket.Show();
			}
		},
			TIP_SCALES);

		// Runs after the task is registered, so restored pumpkin state and flag-driven layers are
		// both in place on entry.
		ValidateLayers();
	}

	#endregion

	#region Private methods

	/// <summary>
	/// Does nothing once the skin is owned. Otherwise, after 10–15 s the bird lands; landing shows
	/// the looping idle, the clickable zone and a 5 s timer that either ends the idle loop or, if
	/// the idle was hidden meanwhile, restarts the cycle; idle end plays take-off, and take-off end
	/// calls this method again.
	/// </summary>
	private void PlayBirdRandom()
	{
		if (!Tools.Have(T_SKIN))
		{
			m_birdTimer = AddTimer(
				Randomizer.Float(10f, 15f),
				timer =>
			{
				// Checked again at fire time because the skin may have been taken during the wait.
				if (!Tools.Have(T_SKIN))
				{
					m_animationBirdDown.ShowAndPlay();
				}
			});

			// Handlers are assigned with = so each new cycle replaces the previous ones instead of
			// stacking them.
			m_animationBirdDown.onFinish = sequence =>
			{
				m_animationBirdDown.StopAndHide();
				m_animationBirdIdle.cyclic = true;
				m_animationBirdIdle.ShowAndPlay();
				// Overwrites m_birdTimer, so only the newest timer is frozen or unfrozen by the
				// zoom handlers.
				m_birdTimer = AddTimer(5f, delegate(Timer timer)
				{
					if (m_animationBirdIdle.visible)
					{
						m_animationBirdIdle.cyclic = false;
					}
					else if (!Tools.Have(T_SKIN))
					{
						PlayBirdRandom();
					}
				});
				m_zoneBird.Show();
			};

			m_animationBirdIdle.onFinish = compositionSequence =>
			{
				m_animationBirdIdle.StopAndHide();
				m_animationBirdStart.ShowAndPlay();
			};

			m_animationBirdStart.onFinish = sequence =>
			{
				m_animationBirdStart.StopAndHide();
				PlayBirdRandom();
			};
		}
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Raises the zoom close event.
	/// </summary>
	/// <param name="zoom">Zoom.</param>
	public override void OnZoomClose(ZoomScene zoom)
	{
		base.OnZoomClose(zoom);

		ValidateLayers();

		if (zoom.name == LVL_Z_SKIN
			&& m_birdTimer != null)
		{
			m_birdTimer.UnFreeze();
		}

		// Restarts the loop only when no bird timer exists and the skin is still not owned.
		if (zoom.name == LVL_Z_SKIN
			&& !Tools.Have(T_SKIN)
			&& m_birdTimer == null)
		{
			PlayBirdRandom();
		}
	}

	/// <summary>
	/// Raises the zoom open event.
	/// </summary>
	/// <param name="zoom">Zoom.</param>
	protected override void OnZoomOpen(ZoomScene zoom)
	{
		base.OnZoomOpen(zoom);

		// Hides every bird part and pauses its timer so the bird cannot appear behind or during
		// the skin zoom.
		if (zoom.name == LVL_Z_SKIN)
		{
			m_animationBirdIdle.StopAndHide();
			m_animationBirdDown.StopAndHide();
			m_animationBirdStart.StopAndHide();
			m_zoneBird.Hide();
			// Скрываем птицу на время показа шкурки.
			if (m_birdTimer != null)
			{
				m_birdTimer.Freeze();
			}
		}
	}

	#endregion


	#region Private methods

	/// <summary>
	/// Validates the layers.
	/// </summary>
	private void ValidateLayers()
	{
		// The first-visit tip shows only when SetIfNot reports setting the flag, which then blocks
		// it on later calls.
		if (GameState.SetIfNot("20_first_visit", true))
		{
			ShowTip("20_first_visit");
		}

		// The cover layer stays until the cover tool is picked up in the basket zoom.
		m_layerCover.visible = !Tools.Have(T_COVER);

		if (GameState.Has(GS_SKIN_COMPLATE))
		{
			m_layerSkin.Hide();
		}

		// Shield and assegai layers are exclusive: the statue zoom sets this flag when the shield
		// is applied.
		if (GameState.Has(GS_SHIELD_APPLAYED))
		{
			m_layerShield.Show();
			m_layerAssagai.Hide();
		}
		else
		{
			m_layerShield.Hide();
			m_layerAssagai.Show();
		}

		if (GameState.Has(GS_BUG_APPLAYED))
		{
			m_layerEyeRight.Show();
		}

		// This flag hides both eyes even if the bug flag just showed the right one.
		if (GameState.Has("20_zoom_door_disabled"))
		{
			m_layerEyeRight.Hide();
			m_layerEyeLeft.Hide();

			if (GameState.Has(GS_DOOR_ANIM_PLAYED))
			{
				// Already played: rewind to the opened state, let the door element animate on its
				// own again and show the portal at once.
				m_animationOpenDoor.Rewind(true);
				m_animationOpenDoor.GetObject<CompositionElement>(DOOR_LAYER_NAME, true).animator.manualUpdate = false;
				m_animationOpenDoor.GetObject<CompositionElement>(DOOR_LAYER_NAME, true).visible = true;
				m_portalShamanHut.Show();
			}
			else
			{
				PlaySound(S_DOOR_OPENING);
				// Marked before playing so a later ValidateLayers call restores the end state
				// rather than replaying the opening.
				GameState.Set(GS_DOOR_ANIM_PLAYED, true);
				m_animationOpenDoor.onFinish += (a) => m_portalShamanHut.Show();
				m_animationOpenDoor.Play();
			}
		}
	}

	#endregion
}
