/*
 * Drives the zoomed puzzle that turns plain dynamite sticks into colored dynamite. The player
 * applies the sticks, presses the paints and picks up the brush, which then follows the mouse. The
 * brush is dipped in white and the sticks are clicked, then it is dipped in black and the sticks
 * are clicked again. The result is taken as a new inventory tool. Awake rebuilds the painted
 * layers from the white and black paint flags in GameState. The held-brush state is only in
 * BrushIsTaked, which DoUpdate reads every frame.
 */
using UnityEngine;

// система получения цветной взрывчатки
public class Scene_06_zoom_dynamite : ZoomSceneRound
{
	const string GS_WHITE_PAINT_USED = "06_white_paint_used";
	const string GS_BLACK_PAINT_USED = "06_black_paint_used";
	const string GS_PUSH_BRUSHES = "06_zoom_dynamite_push_brushes";
	const string GS_BRUSH_IS_TAKED = "06_zoom_dynamite_brush_is_taked";
	const string GS_TNT_APPLYED = "06_zoom_dynamite_tnt_applyed";
	const string GS_COLORED_TNT_TAKED = "06_zoom_dynamite_colored_tnt_taked";
	const string GS_TNT_IS_COLORED = "06_zoom_dynamite_tnt_is_colored";

	const string TIP_PAINT_1 = "06_paint_1";
	const string TIP_PAINT_2 = "06_paint_2";
	const string TIP_PLACED_TNT = "06_placed_dynamite";

	const string T_STICKS_DYNAMITE = "06_sticks_dynamite";
	const string T_COLORED_TNT = "06_colored_sticks_dynamite";
	const string T_BABIN = "06_babin";

	[SerializeField] ActiveZone m_zoneColoredDynamite;
	[SerializeField] ActiveZone m_zoneBrush;
	[SerializeField] ActiveZone m_zoneDynamitePlace;
	[SerializeField] ActiveZone m_zoneBlackPaint;
	[SerializeField] ActiveZone m_zoneWhitePaint;
	[SerializeField] ActiveZone m_zonePushPaints;
	[SerializeField] ActiveZone m_zoneTakeDynamite;
	[SerializeField] ActiveZone m_zoneTakeBabin;

	[SerializeField] Sprite m_layerBrush;
	[SerializeField] Sprite m_layerBlackPaint;
	[SerializeField] Sprite m_layerWhitePaint;
	[SerializeField] Sprite m_layerBlackBrush;
	[SerializeField] Sprite m_layerWhiteBrush;
	[SerializeField] Sprite m_layerBrushUp;
	[SerializeField] Sprite m_layerPaintsEmpty;
	[SerializeField] Sprite m_layerPaintsFull;
	[SerializeField] Sprite m_layerWhiteDynamite;
	[SerializeField] Sprite m_layerDynamite;
	[SerializeField] Sprite m_layerResultDynamite;
	[SerializeField] Sprite m_layerBabin;

	/// <summary>
	/// True while the brush is held, and DoUpdate then draws m_layerBrushUp at the mouse instead of
	/// the resting brush. This field is not written to GameState, so a reopened zoom starts with
	/// the brush resting.
	/// </summary>
	bool BrushIsTaked;

	public override void Awake()
	{
		base.Awake();

		m_zoneColoredDynamite.Hide();
		m_zoneBrush.Hide();
		m_zoneBlackPaint.Hide();
		m_zoneWhitePaint.Hide();
		m_zonePushPaints.Hide();
		m_layerBlackPaint.Hide();
		m_layerWhitePaint.Hide();
		m_layerBlackBrush.Hide();
		m_layerWhiteBrush.Hide();
		m_layerBrushUp.Hide();
		m_layerPaintsEmpty.Hide();
		m_layerWhiteDynamite.Hide();
		m_layerDynamite.Hide();
		m_layerResultDynamite.Hide();

		// White paint is used but black is not yet, so the white coat is shown and the black paint
		// zone becomes clickable.
		if ((bool)GameState.Get(GS_WHITE_PAINT_USED, false))
		{
			m_layerWhiteDynamite.Show();
			m_zoneBlackPaint.Show();
		}

		// Black paint used means painting is finished, so the finished sticks are shown and
		// offered for pickup.
		if ((bool)GameState.Get(GS_BLACK_PAINT_USED, false))
		{
			m_layerResultDynamite.Show();
			m_layerDynamite.Hide();
			BrushIsTaked = false;
			m_zoneTakeDynamite.Show();
		}
		else
		{
			m_zoneTakeDynamite.Hide();
		}
	}

	public override void Start()
	{
		base.Start();

		m_zoneDynamitePlace.onMouseClick += delegate(MouseResponder responder)
		{
			if (GenericPanel< InventoryPanel >.instance.activeTool == null)
			{
				ShowTip(Randomizer.Bool() ? TIP_PAINT_1 : TIP_PAINT_2);
			}
		};

		AddApplyToolTask(T_STICKS_DYNAMITE, m_zoneDynamitePlace, delegate(Task task) {
			
			m_zoneDynamitePlace.Hide();
			
			// If painting already finished, the plain sticks layer stays hidden and does not
			// replace the painted result.
			if ((bool)GameState.Get(GS_BLACK_PAINT_USED, false))
			{
				m_layerDynamite.Hide();
			}
			else
			{
				m_layerDynamite.Show();
			}
			m_zonePushPaints.Show();
			
			GameState.Set(GS_TNT_APPLYED, true);
			if (!task.complete)
			{
				PlaySound("06/apply_dynamite");
				ShowTip(TIP_PLACED_TNT);

				// Only the first run removes the sticks from the robot inventory.
				RobotInventoryPanel.instance.RemoveTool();
			}
		}, false);

		AddFindToolTask(T_BABIN, m_layerBabin.gameObject, m_zoneTakeBabin, delegate(Task task) {
			if (!task.complete)
			{
				RobotInventoryPanel.instance.AddTool(T_BABIN);
			}
		});

		AddTriggerTask(m_zonePushPaints, delegate(Task task) {

			m_zonePushPaints.Hide();
			m_layerBlackPaint.Show();
			m_layerWhitePaint.Show();
			m_layerPaintsFull.Hide();
			m_layerPaintsEmpty.Show();
			m_zoneBrush.Show();
			
			GameState.Set(GS_PUSH_BRUSHES, true);
			if (!task.complete)
			{
				PlaySound("06/press_paint");
			}
		}, Cursor.Type.HandAnimated);

		AddTriggerTask(m_zoneBrush, delegate(Task task) {

			m_zoneBrush.Hide();
			m_layerBrush.Hide();
			// Once black paint is used the brush is not marked held, so DoUpdate shows the resting
			// brush again on the next frame despite the Hide above.
			if (!(bool)GameState.Get(GS_BLACK_PAINT_USED, false))
			{
				BrushIsTaked = true;
			}
			
			GameState.Set(GS_BRUSH_IS_TAKED, true);
			m_zoneWhitePaint.Show();
		}, Cursor.Type.HandAnimated);

		AddTriggerTask(m_zoneWhitePaint, delegate(Task task) {

			m_zoneWhitePaint.Hide();
			m_zoneColoredDynamite.Show();
			// The colored-dynamite click checks this white brush layer to apply the white coat. It
			// is not shown again once white paint is used.
			if (!(bool)GameState.Get(GS_WHITE_PAINT_USED, false))
			{
				m_layerWhiteBrush.Show();
			}
		}, Cursor.Type.None);

		AddTriggerTask(m_zoneBlackPaint, delegate(Task task) {

			m_zoneBlackPaint.Hide();
			m_layerWhiteBrush.Hide();
			if (!(bool)GameState.Get(GS_BLACK_PAINT_USED, false))
			{
				m_layerBlackBrush.Show();
			}
		}, Cursor.Type.None);

		AddFindToolTask(T_COLORED_TNT, m_layerResultDynamite.gameObject, m_zoneTakeDynamite, delegate(Task task) {

			m_zoneTakeDynamite.Hide();
			m_layerWhiteDynamite.Hide();
			m_layerResultDynamite.Show();
			
			GameState.Set(GS_COLORED_TNT_TAKED, true);

			if (!task.complete)
			{
				RobotInventoryPanel.instance.AddTool(T_COLORED_TNT);
			}
			else
			{
				DisableAt(1.5f);
			}
		});

		// Applies whichever paint is on the brush. The white branch hides the white brush without
		// showing the black one, so each click applies one coat. The first click applies white.
		// After the black paint zone is clicked, the next click applies black, releases the brush
		// and hides this zone.
		m_zoneColoredDynamite.onMouseClick += delegate(MouseResponder a) {
			if (m_layerWhiteBrush.visible)
			{
				m_layerWhiteDynamite.Show();
				m_zoneBlackPaint.Show();
				m_layerWhiteBrush.Hide();
				GameState.Set(GS_WHITE_PAINT_USED, true);
			}
			if (m_layerBlackBrush.visible)
			{
				m_layerResultDynamite.Show();
				m_layerDynamite.Hide();
				BrushIsTaked = false;
				GameState.Set(GS_BLACK_PAINT_USED, true);
				m_zoneTakeDynamite.Show();
				m_layerBlackBrush.Hide();
				m_zoneColoredDynamite.Hide();
				GameState.Set(GS_TNT_IS_COLORED, true);
			}
		};
	}

	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);

		if (tool.name == T_COLORED_TNT)
		{
			DisableAt(1.5f);
		}
	}

	public override void DoUpdate(float timeDelta)
	{
		base.DoUpdate(timeDelta);

		// This runs every frame, so it overrides any Show or Hide that the task callbacks apply to
		// these two brush layers.
		if (BrushIsTaked)
		{
			m_layerBrushUp.Show();
			m_layerBrushUp.globalPos = App.mousePosition;
		}
		else
		{
			m_layerBrushUp.Hide();
			m_layerBrush.Show();
		}
	}
}
