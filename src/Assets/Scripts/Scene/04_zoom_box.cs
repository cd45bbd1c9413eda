/*
 * Shows the close-up of the box in the prison. Applying the token opens the box and reveals a
 * paper stack, and picking up the paper schedules DisableAt(1.5f). The GS_BOX_OPEN and paper flags
 * set here are what the prison scene reads when this zoom closes.
 */
using UnityEngine;

/// <summary>
/// Сцена находки коробке на 04 локейшине.
/// </summary>
public class Scene_04_zoom_box : ZoomSceneWide {

	const string GS_BOX_OPEN = "04_box_open";
	const string GS_STASK_PAPER_PICKED = "04_stack_paper_picked";
	const string TIP_ZOOM_BOX = "04_zoom_box";
	const string TIP_ZOOM_BOX_1 = "04_zoom_box1";
	const string T_STACK_PAPER = "04_stack_paper";
	const string T_TOKEN = "05_token";
	const string S_APPLY_TOKEN = "04/apply_token";

	[SerializeField] ActiveZone m_zoneToken;
	[SerializeField] ActiveZone m_zonePaper;
	[SerializeField] Sprite m_layerPaper;
	[SerializeField] CompositionSequence m_animOpenBox;
	
	public override void Awake() 
	{
		base.Awake();
		
		m_layerPaper.Hide();
		m_zonePaper.Hide();
		m_animOpenBox.Stop();
	}
	
	public override void Start()
	{
		base.Start();
		
		// Clicking the token slot with no tool selected shows one of two tips at random.
		m_zoneToken.onMouseClick += (obj) => {
			if(GenericPanel<InventoryPanel>.instance.activeTool == null) ShowTip(Randomizer.Bool() ? TIP_ZOOM_BOX : TIP_ZOOM_BOX_1);
		};

		// On first use, the open animation plays under the input blocker and GS_BOX_OPEN is set.
		// On a reload, the animation is rewound both ways to its end pose.
		AddApplyToolTask(T_TOKEN, m_zoneToken, (task) => {
			
			m_layerPaper.Show();
			m_zoneToken.Hide();
			if(!task.complete)	{

				PlaySound(S_APPLY_TOKEN, false);
				m_zonePaper.Show();
				
				m_inputBlocker.Show();
				m_animOpenBox.ShowAndPlay();
				m_animOpenBox.onFinish = (CompositionSequence finish) => {
					m_inputBlocker.Hide();
				};
				GameState.Set(GS_BOX_OPEN, true);
			}
			else {
				m_animOpenBox.Rewind(false);
				m_animOpenBox.Rewind(true);
				m_zonePaper.Show();
			}
		}, false);
				
		// The first pickup records the paper flag. If the task is already complete,
		// DisableAt(1.5f) is scheduled.
		AddFindToolTask(T_STACK_PAPER, m_layerPaper.gameObject, m_zonePaper, (task) => {
			if(!task.complete) GameState.Set(GS_STASK_PAPER_PICKED, true);
			else DisableAt(1.5f);
		});
	}

	/// <summary>
	/// DisableAt(1.5f) is scheduled when the paper's found sequence finishes; other tools only get
	/// the base handling.
	/// </summary>
	protected override void OnToolFoundFinish (Tool tool)
	{
		base.OnToolFoundFinish (tool);

		if(tool.name == T_STACK_PAPER) DisableAt(1.5f);
	}
}
