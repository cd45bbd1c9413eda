/*
 * Basket close-up where the cover must be found before the honey stick becomes findable; once the
 * honey stick is taken the zoom closes after 1.5 s.
 */
using UnityEngine;

/// <summary>
/// Zoom scene_20_zoom_basket.
/// </summary>
public class Scene_20_zoom_basket : ZoomSceneRound
{
	#region Consts: Private

	private const string T_COVER = "20_cover";
	private const string T_HONEY_STICK = "20_honey_stick";

	#endregion

	#region Fields: Serialized

	[SerializeField]
	private ActiveZone m_zoneFindCover;

	[SerializeField]
	private ActiveZone m_zoneFindHoneyStick;

	[SerializeField]
	private Sprite m_layerCover;

	[SerializeField]
	private Sprite m_layerHoneyStick;

	#endregion

	#region MonoBehaviour

	/// <summary>
	/// Awake this instance.
	/// </summary>
	public override void Awake()
	{
		base.Awake();

		// Hidden until the cover is found, which enforces the order cover then honey stick.
		m_zoneFindHoneyStick.Hide();
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Start()
	{
		base.Start();

		AddFindToolTask(T_COVER, m_layerCover.gameObject, m_zoneFindCover,
			(task) =>
		{
			m_zoneFindCover.Hide();
			// Revealing the next zone here is the only way the honey stick becomes reachable.
			m_zoneFindHoneyStick.Show();
		});

		AddFindToolTask(T_HONEY_STICK, m_layerHoneyStick.gameObject, m_zoneFindHoneyStick,
			(task) =>
		{
			m_zoneFindHoneyStick.Hide();
			// An already completed task closes the zoom directly.
			if (task.complete)
			{
				DisableAt(1.5f);
			}
		});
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

		// For a fresh find the zoom closes only after the found-tool screen finishes.
		if (tool.name == T_HONEY_STICK)
		{
			DisableAt(1.5f);
		}
	}

	#endregion
}
