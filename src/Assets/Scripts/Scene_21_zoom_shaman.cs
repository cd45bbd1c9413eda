/*
 * Zoomed scene with a single pickup: taking the snail food the first time disables the scene after
 * 1.5 seconds.
 */
using UnityEngine;

public class Scene_21_zoom_shaman : ZoomSceneWide {
	private const string T_FOOD = "21_food_for_snails";
	[SerializeField] private ActiveZone m_zoneTakeFood = null;

	public override void Awake()
	{
		base.Awake();
	}

	public override void Start()
	{
		base.Start();

		AddFindToolTask(T_FOOD, m_zoneTakeFood, delegate(Task task) {
			if (!task.complete)
			{
				DisableAt(1.5f);
			}
		});
	}
}
