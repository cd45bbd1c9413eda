/*
 * Grid zoom: the player opens the grate, inserts 111_rat into the tube, then uses the key zone,
 * which is a zoom link to 110_zoom_rat. After that zoom closes, ValidateLayers finds that 111_key
 * has been used and plays the mouse-move animation, which reveals splinter #4. Opening the grate
 * sets 110_zoom_grid_grid_opened, which the laboratory reads for two of its layers.
 */
using UnityEngine;

public class Scene_110_zoom_grid : ZoomSceneWide
{
	private const string T_RAT = "111_rat";

	private const string T_KEY = "111_key";

	private const string T_SPLINER = "110_splinter";

	private const string TIP_RAT = "110_zoom_02_click_on_tube";

	private const string TIP_ON_RAT_APPLYED = "110_on_rat_applyed";

	private const string TIP_CRYSTALS_FINISHED = "110_on_crystals_finished";

	private const string GS_RAT_ANIM_ALREADY_PLAYED = "110_zoom_grid_anim_rat_already_played";

	public const string GS_GRID_OPENED = "110_zoom_grid_grid_opened";

	private const string LVL_Z_RAT = "110_zoom_rat";

	private const string S_GRID_MOUSE_INSERTING = "110/110_zoom_grid_mouse_insert";

	private const string S_GRID_MOUSE_MOVE = "110/110_zoom_grid_mouse_move";

	private const string S_GRID_OPEN_GATE = "110/110_zoom_grid_open_grate";

	[SerializeField]
	private ActiveZone m_zoneApplyRat;

	[SerializeField]
	private ActiveZone m_zoneOpenGrid;

	[SerializeField]
	private ActiveZone m_zoneTakeSplinter;

	[SerializeField]
	private ActiveZone m_zoneApplyKey;

	[SerializeField]
	private Sprite m_layerSpliner;

	[SerializeField]
	private CompositionSequence m_animMouseInsert;

	[SerializeField]
	private CompositionSequence m_animMouseMove;

	[SerializeField]
	private CompositionSequence m_animOpenGrate;

	public override void Awake()
	{
		base.Awake();
		m_zoneTakeSplinter.Hide();
		m_zoneApplyKey.Hide();
		m_zoneApplyRat.Hide();
		m_animMouseInsert.Stop();
		m_animMouseMove.StopAndHide();
		m_animOpenGrate.Stop();
		// The link is attached to a zone that starts hidden, so the rat zoom is reachable only
		// after the rat insert reveals it.
		CreateZoomLink(m_zoneApplyKey, "110_zoom_rat");
	}

	public override void Start()
	{
		base.Start();
		// The false branch records the public flag and shows the rat zone when the grate animation
		// ends; the true branch rewinds the grate and shows the zone directly.
		AddTriggerTask(m_zoneOpenGrid, delegate (Task task)
		{
			m_zoneOpenGrid.Hide();
			if (!task.complete)
			{
				GameState.Set("110_zoom_grid_grid_opened", value: true);
				m_animOpenGrate.onFinish += delegate
				{
					m_zoneApplyRat.Show();
				};
				m_animOpenGrate.Play();
				PlaySound("110/110_zoom_grid_open_grate");
			}
			else
			{
				m_animOpenGrate.Rewind(instantly: false);
				m_animOpenGrate.Rewind();
				m_zoneApplyRat.Show();
			}
		}, Cursor.Type.HandAnimated);
		AddApplyToolTask("111_rat", m_zoneApplyRat, delegate (Task task)
		{
			m_zoneApplyRat.Hide();
			if (!task.complete)
			{
				m_animMouseInsert.onFinish += delegate
				{
					ShowTip("110_on_rat_applyed");
					m_zoneApplyKey.Show();
				};
				m_animMouseInsert.Play();
				PlaySound("110/110_zoom_grid_mouse_insert");
			}
			else
			{
				m_animMouseInsert.Rewind(instantly: false);
				m_animMouseInsert.Rewind();
				m_zoneApplyKey.Show();
			}
		}, "110_zoom_02_click_on_tube");
		// In the true branch the splinter closes the zoom; in the false branch it may show the
		// all-splinters tip.
		AddFindToolTask("110_splinter#4", m_layerSpliner.gameObject, m_zoneTakeSplinter, delegate (Task task)
		{
			if (task.complete)
			{
				DisableAt(1.5f);
			}
			else if (Tools.ReadyToUse("110_splinter"))
			{
				ShowTip("110_on_crystals_finished");
			}
		});
		ValidateLayers();
	}

	public override void OnZoomClose(ZoomScene zoom)
	{
		base.OnZoomClose(zoom);
		ValidateLayers();
	}

	/// <summary>
	/// Every finished found-tool screen closes this zoom, since splinter #4 is its only find task.
	/// </summary>
	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);
		DisableAt(1.5f);
	}

	/// <summary>
	/// Runs in Start and after any zoom opened from here closes; nothing changes until the key
	/// counts as used.
	/// </summary>
	private void ValidateLayers()
	{
		if (Tools.AlreadyBeenUsed("111_key"))
		{
			m_zoneApplyKey.Hide();
			m_animMouseInsert.Hide();
			// Show-and-play followed by Stop makes the mouse visible but halted, so the branch
			// below decides between playing it and rewinding it.
			m_animMouseMove.ShowAndPlay();
			m_animMouseMove.Stop();
			// When SetIfNot returns true, the move plays with its sound and reveals the splinter
			// at its end; otherwise the animation is rewound and the splinter zone is shown at
			// once.
			if (GameState.SetIfNot("110_zoom_grid_anim_rat_already_played"))
			{
				m_animMouseMove.onFinish += delegate
				{
					m_zoneTakeSplinter.Show();
				};
				m_animMouseMove.Play();
				PlaySound("110/110_zoom_grid_mouse_move");
			}
			else
			{
				m_animMouseMove.Rewind(instantly: false);
				m_animMouseMove.Rewind();
				m_zoneTakeSplinter.Show();
			}
		}
	}
}
