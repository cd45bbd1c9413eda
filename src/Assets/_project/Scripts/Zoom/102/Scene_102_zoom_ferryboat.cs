/*
 * Runs the ferryboat zoom. Finding the matches reveals the heart slot. Applying the heart plays
 * the insertion and arrow animations and then shows the lever, whose zone links to the roof level.
 * The heart can be taken back through m_zoneFindHeart, which returns it to the inventory, resets
 * the animations and closes the zoom. Start and OnLeave clear the applied and found records
 * together so that the heart can be inserted again on a later visit.
 */
using UnityEngine;

public class Scene_102_zoom_ferryboat : ZoomSceneWide
{
	private const string T_MATCHES = "102_matches";
	private const string T_HEART = "101_heart";
	private const string GS_SHIP_IN_WORK = "102_ship_in_work";
	private const string TIP_HEART = "102_zoom_06_click_on_tubes";
	private const string TIP_LEAVER = "102_zoom_06_click_on_leaver_if_heart_not_applyed_yet";
	private const string TIP_HEART_APPLYING = "102_zoom_ferryboat_on_heart_applying";
	private const string S_FERRYBOAT_INSERT_HEART = "102/102_zoom_ferryboat_insert_heart";
	private const string S_FERRYBOAT_LEVER = "102/102_zoom_ferryboat_lever";
	private const string LVL_ROOF = "104_roof_first";

	[SerializeField]
	private ActiveZone m_zoneApplyHeart;

	[SerializeField]
	private ActiveZone m_zoneFindHeart;

	[SerializeField]
	private ActiveZone m_zoneFindMatches;

	[SerializeField]
	private ActiveZone m_zoneTipLeaver;

	[SerializeField]
	private ActiveZone m_zoneTurnLever;

	[SerializeField]
	private Sprite m_layerMatches;

	[SerializeField]
	private CompositionSequence m_animArmAction;

	[SerializeField]
	private CompositionSequence m_animArrowsIdle;

	[SerializeField]
	private CompositionSequence m_animArrowsIdleOnStart;

	[SerializeField]
	private CompositionSequence m_animArrowsStart;

	[SerializeField]
	private CompositionSequence m_animHeartIdle;

	[SerializeField]
	private CompositionSequence m_animHeartInserting;

	public override void Awake()
	{
		base.Awake();
		// The lever zone gets its roof link here but stays hidden until the heart sequence ends.
		CreateLevelLink(m_zoneTurnLever, LVL_ROOF, Cursor.Type.MoveUp);
		m_zoneApplyHeart.Hide();
		m_zoneTipLeaver.Hide();
		m_zoneFindHeart.Hide();
		m_zoneTurnLever.Hide();
		m_animArmAction.Stop();
		m_animArrowsIdle.Play();
		m_animArrowsIdleOnStart.StopAndHide();
		m_animArrowsStart.StopAndHide();
		m_animHeartIdle.StopAndHide();
		m_animHeartInserting.Stop();
	}

	public override void Start()
	{
		base.Start();
		// When both the heart-applied record and the find-heart trigger record exist, they are
		// removed along with the lever trigger record, so the heart cycle starts over. OnLeave
		// does the same.
		if (GameState.Has(ApplyToolTask.GameStateName(base.name, T_HEART, m_zoneApplyHeart.name)) && GameState.Has(base.name + m_zoneFindHeart.name + "_trg"))
		{
			GameState.Remove(ApplyToolTask.GameStateName(base.name, T_HEART, m_zoneApplyHeart.name));
			GameState.Remove(base.name + m_zoneFindHeart.name + "_trg");
			GameState.Remove(base.name + m_zoneTurnLever.name + "_trg");
		}
		ShowTipOnClick(m_zoneTipLeaver, new string[1] { TIP_LEAVER });
		AddFindToolTask(T_MATCHES, m_layerMatches.gameObject, m_zoneFindMatches, delegate
		{
			m_zoneApplyHeart.Show();
			m_zoneTipLeaver.Show();
		});
		AddApplyToolTask(T_HEART, m_zoneApplyHeart, delegate(Task task)
		{
			m_zoneTipLeaver.Hide();
			m_zoneApplyHeart.Hide();
			// The else branch handles an already complete task and shows the end state at once,
			// without animations.
			if (!task.complete)
			{
				GameState.Set(GS_SHIP_IN_WORK, true);
				m_animHeartInserting.onFinish += delegate
				{
					m_animHeartInserting.Hide();
					m_animHeartIdle.ShowAndPlay();
					// This handler is attached before cyclic is cleared, so the idle arrows'
					// finish then runs the start animation, and its own finish shows the lever.
					m_animArrowsIdle.onFinish += delegate
					{
						m_animArrowsIdle.Hide();
						m_animArrowsStart.onFinish += delegate
						{
							PlaySound(S_FERRYBOAT_LEVER);
							ShowTip(TIP_HEART_APPLYING);
							m_animArrowsStart.Hide();
							m_animArrowsIdleOnStart.ShowAndPlay();
							m_zoneTurnLever.Show();
						};
						m_animArrowsStart.ShowAndPlay();
					};
					m_animArrowsIdle.cyclic = false;
				};
				PlaySound(S_FERRYBOAT_INSERT_HEART);
				m_animHeartInserting.Play();
			}
			else
			{
				m_animHeartIdle.ShowAndPlay();
				m_animHeartInserting.Hide();
				m_animArrowsIdle.Hide();
				m_animArrowsStart.Hide();
				m_animArrowsIdleOnStart.ShowAndPlay();
				m_zoneTurnLever.Show();
			}
		}, TIP_HEART);
		// The take-back zone is offered at start only while the flag set on first insertion is
		// present.
		if (GameState.Has(GS_SHIP_IN_WORK))
		{
			m_zoneFindHeart.Show();
		}
		AddTriggerTask(m_zoneFindHeart, delegate
		{
			m_inputBlocker.Show();
			// Returns one heart to the inventory and puts every animation back to its look before
			// insertion; the tool screen's callback then closes the zoom.
			Tools.Set(T_HEART, 1);
			m_animHeartIdle.Hide();
			m_animHeartInserting.Hide();
			m_animArrowsIdle.ShowAndPlay();
			m_animArrowsStart.Hide();
			m_animArrowsIdleOnStart.Hide();
			m_animArmAction.Rewind(false);
			m_animArmAction.Rewind(true);
			GameState.Remove(GS_SHIP_IN_WORK);
			ToolFoundScreen.Show(Tools.Get(T_HEART), delegate
			{
				CloseAt(0f);
			});
		}, Cursor.Type.HandAnimated);
	}

	public override void OnLeave()
	{
		if (GameState.Has(ApplyToolTask.GameStateName(base.name, T_HEART, m_zoneApplyHeart.name)) && GameState.Has(base.name + m_zoneFindHeart.name + "_trg"))
		{
			GameState.Remove(ApplyToolTask.GameStateName(base.name, T_HEART, m_zoneApplyHeart.name));
			GameState.Remove(base.name + m_zoneFindHeart.name + "_trg");
			GameState.Remove(base.name + m_zoneTurnLever.name + "_trg");
		}
		// The take-back zone is shown on every leave, whatever the ship flag.
		m_zoneFindHeart.Show();
		base.OnLeave();
	}
}
