/*
 * Skin close-up: the razor is applied first, then the skin is found. Applying it drops the active
 * tool, plays the shaving animation, then reveals the skin find zone and attaches the ropes to the
 * skin layer so they leave with it. Taking the skin sets the flag the village uses to hide its
 * skin layer, and owning the skin stops the village bird loop. Clicking with the rusty razor shows
 * a failure tip.
 */
using UnityEngine;

/// <summary>
/// Zoom scene_20_zoom_skin.
/// </summary>
public class Scene_20_zoom_skin : ZoomSceneWide
{
	#region Consts: Private

	private const string GS_SKIN_COMPLATE = "20_zoom_skin_complete";

	private const string T_SKIN = "20_skin";
	private const string T_RAZOR = "21_razor";
	private const string T_RUSTY_RAZOR = "25_rusty_razor";

	private const string TIP_SKIN = "20_zoom_skin_skin";
	private const string TIP_FAIL = "20_zoom_skin_fail";

	private const string S_SHAVED_SKIN = "20/shaved_skin";

	#endregion
	
	#region Fields: Serialized

	[SerializeField]
	private ActiveZone m_zoneApplyRazor;

	[SerializeField]
	private ActiveZone m_zoneFindSkin;

	[SerializeField]
	private Sprite m_layerSkin;

	[SerializeField]
	private Sprite m_layerRopeLeft;

	[SerializeField]
	private Sprite m_layerRopeLeftDown;

	[SerializeField]
	private Sprite m_layerRopeRight;

	[SerializeField]
	private CompositionSequence m_animationApplyRazor;

	#endregion

	#region MonoBehaviour

	/// <summary>
	/// Awake this instance.
	/// </summary>
	public override void Awake()
	{
		base.Awake();

		// The skin can only be found after the razor step.
		m_zoneFindSkin.Hide();
		m_animationApplyRazor.Stop();
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Start()
	{
		base.Start();

		AddApplyToolTask(T_RAZOR, m_zoneApplyRazor,
			task =>
		{
			m_zoneApplyRazor.Hide();
			if (!task.complete)
			{
				// Removes the razor from the hand before the animation plays.
				GenericPanel<InventoryPanel>.instance.DropActiveTool(true, true);
				PlaySound(S_SHAVED_SKIN);
				m_animationApplyRazor.destroysOnEnd = true;
				m_animationApplyRazor.onFinish += (comp) =>
				{
					StopSound(S_SHAVED_SKIN);
					m_zoneFindSkin.Show();
					m_zoneFindSkin.Show();
					// Attaching the ropes to the skin layer makes them move with it when the skin
					// is collected.
					m_layerRopeLeft.AttachTo(m_layerSkin);
					m_layerRopeLeftDown.AttachTo(m_layerSkin);
					m_layerRopeRight.AttachTo(m_layerSkin);
				};
				m_animationApplyRazor.Play();
			}
			else
			{
				// Completed path: set the after-shaving state directly and remove the sequence
				// without playing it.
				m_zoneFindSkin.Show();
				m_zoneFindSkin.Show();
				m_layerRopeLeft.AttachTo(m_layerSkin);
				m_layerRopeLeftDown.AttachTo(m_layerSkin);
				m_layerRopeRight.AttachTo(m_layerSkin);
				m_animationApplyRazor.Destroy();
				m_zoneFindSkin.Show();
			}
		},
			TIP_SKIN,
			true);

		AddFindToolTask(T_SKIN, m_layerSkin.gameObject, m_zoneFindSkin,
			(task) =>
		{
			// A fresh find sets the completion flag; an already completed task just closes the
			// zoom.
			if (!task.complete)
			{
				GameState.Set(GS_SKIN_COMPLATE, true);
			}
			else
			{
				DisableAt(1.5f);
			}
		});

		// Separate from the apply task, so the rusty razor gets its own tip without counting as an
		// application.
		m_zoneApplyRazor.onMouseClick += (a) =>
		{
			if (GenericPanel<InventoryPanel>.instance.activeTool != null
				&& GenericPanel<InventoryPanel>.instance.activeTool.name == T_RUSTY_RAZOR)
			{
				ShowTip(TIP_FAIL);
			}
		};
	}

	#endregion

	#region Protected methods

	/// <summary>
	/// Override to define actions on tool found.
	/// </summary>
	/// <param name="tool">Tool found.</param>
	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);

		// A fresh skin find closes the zoom after the found-tool screen finishes.
		if (tool.name == T_SKIN)
		{
			DisableAt(1.5f);
		}
	}

	#endregion
}
