/*
 * Runs a kitchen zoom minigame as one long chain of tool and trigger tasks: find a bowstring,
 * apply a fish, move the pan, use the bellows to fire the oven, collect the fried fish and apply a
 * recipe. It then builds a pie in three dough layers with fruits and custard, bakes it and
 * collects it. Awake sets every zone, sprite and sequence to its starting state and resets the
 * game-state keys. Start registers the tasks, and the callbacks hide the zone just used and show
 * the next one, so the zones enable the steps in order. The field m_shortReadyLayers, shared by
 * the rolling-pin tasks and OnFruitClick, picks the pie layer that fruit sprites land on, and the
 * scene ends through OnComplete once the pie tool is found or the game is skipped.
 */
using System;
using UnityEngine;

public class Scene_17_zoom_kitchen : MinigameScene
{
	private const string LVL_BARN = "17_barn";

	private const string T_FISH = "14_fish";

	private const string T_BOWSTRING = "17_bowstring";

	private const string T_PIE = "17_pie";

	private const string T_FRIED_FISH = "17_fried_fish";

	private const string T_RECIPE = "18_recipe";

	private const string T_BELLOWS = "18_bellows";

	private const string ZONE_NAME_PATTERN = "<zone_name>";

	/// <summary>
	/// Becomes a per-fruit key once the placeholder is replaced with a zone's name; a zone named
	/// cherry, for example, gives 17_zoom_kitchen_cherry. Awake resets each fruit key to 0, and
	/// OnFruitClick stores the 1-based layer number in it.
	/// </summary>
	private const string GS_ZOOM_KITSHEN_FRUIT_APPLYED_PATTERN = "17_zoom_kitchen_" + ZONE_NAME_PATTERN;

	private const string GS_ZOOM_KITCHEN_LAYERS_READY = "17_zoom_kitchen_layers_ready";

	/// <summary>
	/// Holds the current pie step as one of the STAGE_ strings. Awake sets dough, and each of the
	/// three dough rounds moves it through rolling_pin, pie_layer and fruits. After that, the
	/// custard step sets prepared and the oven trigger sets ready.
	/// </summary>
	private const string GS_ZOOM_KITCHEN_PIE_CURRENT_STAGE = "17_zoom_kitchen_pie_current_stage";

	private const string GS_BELLOWS_ANIM_ALREADY_PLAYED = "17_zoom_kitchen_bellows_anim_already_played";

	private const string STAGE_DOUGH = "dough";

	private const string STAGE_ROLLING_PIN = "rolling_pin";

	private const string STAGE_PIE_LAYER = "pie_layer";

	private const string STAGE_FRUITS = "fruits";

	private const string STAGE_CUSTARD = "custard";

	private const string STAGE_PREPARED = "prepared";

	private const string STAGE_READY = "ready";

	/// <summary>
	/// Same value as the literal 2.5-second waits that Start uses for the fish and for the pie in
	/// the oven.
	/// </summary>
	private const float TIME_TO_PREPARE_FISH = 2.5f;

	private const float TIME_TO_PREPARE_PIE = 2.5f;

	private const string TIP_PAN = "17_zoom_kitchen_pan";

	private const string TIP_RECIPT = "17_zoom_kitchen_recipt";

	private const string TIP_BELLOWS = "17_zoom_kitchen_bellows";

	private const string TIP_RECIPE_ERROR = "17_zoom_kitchen_recipe_error";

	private const string S_CREAM = "17/17_zoom_kitchen_cream";

	private const string S_FIRE = "17/17_zoom_kitchen_fire";

	private const string S_PASTRY = "17/17_zoom_kitchen_pastry";

	private const string S_PASTRY_TAKING = "17/17_zoom_kitchen_pastry_taking";

	/// <summary>
	/// Each clickable zone is wired to one task in Start or to the page handler. Its visibility,
	/// set in Awake and then by the callbacks, decides which step the player can take next.
	/// </summary>
	[SerializeField]
	private ActiveZone m_zoneApplyBellows;

	[SerializeField]
	private ActiveZone m_zoneApplyFish;

	[SerializeField]
	private ActiveZone m_zoneApplyRecipe;

	[SerializeField]
	private ActiveZone m_zoneFindBowstring;

	[SerializeField]
	private ActiveZone m_zoneFindFiredFish;

	[SerializeField]
	private ActiveZone m_zoneTriggerMovePan;

	[SerializeField]
	private ActiveZone m_zoneRecipeError1;

	[SerializeField]
	private ActiveZone m_zoneRecipeError2;

	[SerializeField]
	private ActiveZone m_zoneApplyApple;

	[SerializeField]
	private ActiveZone m_zoneApplyBanana;

	[SerializeField]
	private ActiveZone m_zoneApplyCherry;

	[SerializeField]
	private ActiveZone m_zoneApplyCustard;

	[SerializeField]
	private ActiveZone m_zoneApplyPear;

	[SerializeField]
	private ActiveZone m_zoneApplyPinapple;

	[SerializeField]
	private ActiveZone m_zoneApplyRollingPin;

	[SerializeField]
	private ActiveZone m_zoneApplyRollingPin2;

	[SerializeField]
	private ActiveZone m_zoneApplyRollingPin3;

	[SerializeField]
	private ActiveZone m_zoneApplyStrawberry;

	[SerializeField]
	private ActiveZone m_zoneFindPie;

	[SerializeField]
	private ActiveZone m_zoneGetDough;

	[SerializeField]
	private ActiveZone m_zoneGetDough2;

	[SerializeField]
	private ActiveZone m_zoneGetDough3;

	[SerializeField]
	private ActiveZone m_zoneMovingPuncake;

	[SerializeField]
	private ActiveZone m_zoneMovingPuncake2;

	[SerializeField]
	private ActiveZone m_zoneMovingPuncake3;

	[SerializeField]
	private ActiveZone m_zoneTriggerMovePieIntoOven;

	[SerializeField]
	private ActiveZone m_zoneChangePage;

	[SerializeField]
	private Sprite m_layerFish;

	[SerializeField]
	private Sprite m_layerBowstring;

	[SerializeField]
	private Sprite m_layerRecipeFirstPage;

	[SerializeField]
	private Sprite m_layerRecipeSecondPage;

	[SerializeField]
	private Sprite m_layerRecipeThirdPage;

	[SerializeField]
	private Sprite m_layerPageFirstCollapsed;

	[SerializeField]
	private Sprite m_layerPageSecondCollapsed;

	[SerializeField]
	private Sprite m_layerApplesInJar;

	[SerializeField]
	private Sprite m_layerBananasInJar;

	[SerializeField]
	private Sprite m_layerCherriesInJar;

	[SerializeField]
	private Sprite m_layerPearInJar;

	[SerializeField]
	private Sprite m_layerPinappleInJar;

	[SerializeField]
	private Sprite m_layerStrawberriesInJar;

	/// <summary>
	/// Indexed 0 to 2, one entry per pie layer. OnFruitClick shows the entry at m_shortReadyLayers
	/// - 1, and the custard step hides every entry again.
	/// </summary>
	[SerializeField]
	private Sprite[] m_layerApplesOnPie;

	[SerializeField]
	private Sprite[] m_layerBananasOnPie;

	[SerializeField]
	private Sprite[] m_layerCherriesOnPie;

	[SerializeField]
	private Sprite[] m_layerPearsOnPie;

	[SerializeField]
	private Sprite[] m_layerPinappleOnPie;

	[SerializeField]
	private Sprite[] m_layerStrawberriesOnPie;

	[SerializeField]
	private Sprite m_layerRollingPin;

	[SerializeField]
	private Sprite m_layerDough;

	[SerializeField]
	private Sprite m_layerCustardJar;

	[SerializeField]
	private CompositionSequence m_layerTray;

	[SerializeField]
	private CompositionSequence m_animApplyBellows;

	[SerializeField]
	private CompositionSequence m_animPanGetFromOven;

	[SerializeField]
	private CompositionSequence m_animPanMoveIntoOven;

	[SerializeField]
	private CompositionSequence m_animCustardApplying;

	[SerializeField]
	private CompositionSequence m_animMovePieFromOven;

	[SerializeField]
	private CompositionSequence m_animMovePieIntoOven;

	/// <summary>
	/// Index 0, 1 and 2 play as the first, second and third layer moves onto the pie; the custard
	/// step hides all three.
	/// </summary>
	[SerializeField]
	private CompositionSequence[] m_animMovingPartOfPie;

	[SerializeField]
	private CompositionSequence m_animPunCakePreparing;

	[SerializeField]
	private CompositionSequence m_animFire;

	/// <summary>
	/// Counts rolling-pin steps. Each of the three rolling-pin tasks adds one before its branch, so
	/// the value reads 1, 2 and 3 in turn, and OnFruitClick turns it into a 0-based layer index. It
	/// starts at 0 and Awake does not reset it.
	/// </summary>
	private short m_shortReadyLayers;

	/// <summary>
	/// Current recipe page, cycling 1, 2, 3 and back to 1 in ChangeRecipePage. It starts at 1,
	/// which matches the recipe task showing all three page sprites together.
	/// </summary>
	private ushort m_pageNumber = 1;

	/// <summary>
	/// Before Start runs, hides every step zone except the bowstring finder and zeroes the fruit
	/// and layer keys. It also sets the pie stage to dough, puts the fruits back in their jars and
	/// stops the sequences.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		m_zoneApplyBellows.Hide();
		m_zoneApplyFish.Hide();
		m_zoneApplyRecipe.Hide();
		m_zoneFindBowstring.Show();
		m_zoneFindFiredFish.Hide();
		m_zoneTriggerMovePan.Hide();
		m_zoneChangePage.Hide();
		GameState.Set(GS_ZOOM_KITCHEN_LAYERS_READY, 0f);
		GameState.Set(GS_ZOOM_KITSHEN_FRUIT_APPLYED_PATTERN.Replace(ZONE_NAME_PATTERN, m_zoneApplyApple.name), 0f);
		GameState.Set(GS_ZOOM_KITSHEN_FRUIT_APPLYED_PATTERN.Replace(ZONE_NAME_PATTERN, m_zoneApplyBanana.name), 0f);
		GameState.Set(GS_ZOOM_KITSHEN_FRUIT_APPLYED_PATTERN.Replace(ZONE_NAME_PATTERN, m_zoneApplyCherry.name), 0f);
		GameState.Set(GS_ZOOM_KITSHEN_FRUIT_APPLYED_PATTERN.Replace(ZONE_NAME_PATTERN, m_zoneApplyPear.name), 0f);
		GameState.Set(GS_ZOOM_KITSHEN_FRUIT_APPLYED_PATTERN.Replace(ZONE_NAME_PATTERN, m_zoneApplyPinapple.name), 0f);
		GameState.Set(GS_ZOOM_KITSHEN_FRUIT_APPLYED_PATTERN.Replace(ZONE_NAME_PATTERN, m_zoneApplyStrawberry.name), 0f);
		GameState.Set(GS_ZOOM_KITCHEN_PIE_CURRENT_STAGE, "dough");
		m_zoneApplyApple.Hide();
		m_zoneApplyBanana.Hide();
		m_zoneApplyCherry.Hide();
		m_zoneApplyCustard.Hide();
		m_zoneApplyPear.Hide();
		m_zoneApplyPinapple.Hide();
		m_zoneApplyRollingPin.Hide();
		m_zoneApplyRollingPin2.Hide();
		m_zoneApplyRollingPin3.Hide();
		m_zoneApplyStrawberry.Hide();
		m_zoneFindPie.Hide();
		m_zoneGetDough.Hide();
		m_zoneGetDough2.Hide();
		m_zoneGetDough3.Hide();
		m_zoneMovingPuncake.Hide();
		m_zoneMovingPuncake2.Hide();
		m_zoneMovingPuncake3.Hide();
		m_zoneTriggerMovePieIntoOven.Hide();
		m_layerApplesInJar.Show();
		m_layerApplesOnPie[0].Hide();
		m_layerApplesOnPie[1].Hide();
		m_layerApplesOnPie[2].Hide();
		m_layerBananasInJar.Show();
		m_layerBananasOnPie[0].Hide();
		m_layerBananasOnPie[1].Hide();
		m_layerBananasOnPie[2].Hide();
		m_layerCherriesInJar.Show();
		m_layerCherriesOnPie[0].Hide();
		m_layerCherriesOnPie[1].Hide();
		m_layerCherriesOnPie[2].Hide();
		m_layerPearInJar.Show();
		m_layerPearsOnPie[0].Hide();
		m_layerPearsOnPie[1].Hide();
		m_layerPearsOnPie[2].Hide();
		m_layerPinappleInJar.Show();
		m_layerPinappleOnPie[0].Hide();
		m_layerPinappleOnPie[1].Hide();
		m_layerPinappleOnPie[2].Hide();
		m_layerStrawberriesInJar.Show();
		m_layerStrawberriesOnPie[0].Hide();
		m_layerStrawberriesOnPie[1].Hide();
		m_layerStrawberriesOnPie[2].Hide();
		// Some sequences are stopped and hidden. The bellows, pan-into-oven, pie-from-oven and
		// fire sequences are only stopped, with no hide call.
		m_animCustardApplying.StopAndHide();
		m_animMovePieFromOven.Stop();
		m_animMovePieIntoOven.StopAndHide();
		m_animMovingPartOfPie[0].StopAndHide();
		m_animMovingPartOfPie[1].StopAndHide();
		m_animMovingPartOfPie[2].StopAndHide();
		m_animPunCakePreparing.StopAndHide();
		m_layerRollingPin.Show();
		m_layerDough.Show();
		// The dough's MeshRenderer is enabled as well as shown; the moving-pancake tasks repeat
		// the same pair to restore the dough for the next layer.
		m_layerDough.GetComponent<MeshRenderer>().enabled = true;
		m_layerCustardJar.Show();
		m_layerTray.Show();
		m_animApplyBellows.Stop();
		m_animPanMoveIntoOven.Stop();
		m_layerFish.Hide();
		m_animPanGetFromOven.StopAndHide();
		m_animFire.Stop();
		m_layerRecipeFirstPage.Hide();
		m_layerRecipeSecondPage.Hide();
		m_layerRecipeThirdPage.Hide();
		// The page zone is handled by ChangeRecipePage rather than by a task, so turning a page
		// only changes sprites.
		m_zoneChangePage.cursor = Cursor.Type.HandAnimated;
		m_zoneChangePage.onMouseClick = ChangeRecipePage;
		m_zoneRecipeError1.Hide();
		// Both error zones give the same tip on click. They are shown during the first fruit round
		// and hidden again when the second layer arrives.
		ShowTipOnClick(m_zoneRecipeError1, "17_zoom_kitchen_recipe_error");
		m_zoneRecipeError2.Hide();
		ShowTipOnClick(m_zoneRecipeError2, "17_zoom_kitchen_recipe_error");
		m_returnLocationID = "17_barn";
		m_layerPageFirstCollapsed.Hide();
		m_layerPageSecondCollapsed.Hide();
	}

	/// <summary>
	/// Registers the task chain in the order the player meets it. The inventory panel stays shown,
	/// and the minigame panel hidden, until the recipe is applied.
	/// </summary>
	public override void Start()
	{
		base.Start();
		GenericPanel<InventoryPanel>.Show();
		GenericPanel<MinigamePanel>.Hide();
		// Finding the bowstring is the entry point, since Awake leaves only this zone visible.
		AddFindToolTask("17_bowstring", m_layerBowstring.gameObject, m_zoneFindBowstring, delegate
		{
			m_zoneFindBowstring.Hide();
			m_zoneApplyFish.Show();
		});
		AddApplyToolTask("14_fish", m_zoneApplyFish, delegate(Task task)
		{
			m_zoneApplyFish.Hide();
			m_layerFish.Show();
			m_zoneTriggerMovePan.Show();
			// When task.complete is true the sound is skipped, but the zones and sprites shown are
			// the same.
			if (!task.complete)
			{
				PlaySound("17/17_apply_fish");
			}
		}, "17_zoom_kitchen_pan");
		// The normal branch waits for the pan sequence's onFinish before showing the bellows zone.
		// The complete branch calls Rewind(true) instead of playing and shows the bellows zone at
		// once.
		AddTriggerTask(m_zoneTriggerMovePan, delegate(Task task)
		{
			m_zoneTriggerMovePan.Hide();
			if (!task.complete)
			{
				ShowTip("17_apply_pan");
				m_layerFish.Show();
				m_animPanMoveIntoOven.onFinish = delegate
				{
					m_zoneApplyBellows.Show();
				};
				m_animPanMoveIntoOven.Play();
				PlaySound("17/17_zoom_kitchen_pan");
			}
			else
			{
				m_animPanMoveIntoOven.Rewind(true);
				m_zoneApplyBellows.Show();
			}
		}, Cursor.Type.HandAnimated);
		AddApplyToolTask("18_bellows", m_zoneApplyBellows, delegate(Task task)
		{
			m_zoneApplyBellows.Hide();
			if (!task.complete)
			{
				m_zoneFindFiredFish.Show();
				// The blocker shown here is hidden only in the pan-from-oven onFinish, that is,
				// after the bellows sequence, the 2.5-second fire wait and the pan sequence have
				// all run.
				m_inputBlocker.Show();
				// Added with += rather than assigned, so this handler runs alongside any handler
				// already on the bellows sequence.
				m_animApplyBellows.onFinish += delegate
				{
					PlaySound("17/17_fish_in_oven_cycle", true);
					PlayInternoise("17/17_zoom_kitchen_internoise_fire");
					m_animFire.Play();
					// After the bellows finish, the fire plays for 2.5 seconds before the pan
					// switches from the into-oven sequence to the from-oven one; the looping oven
					// sound stops when that sequence finishes.
					AddTimer(2.5f, delegate
					{
						m_animPanMoveIntoOven.Hide();
						m_animPanGetFromOven.onFinish = delegate
						{
							StopSound("17/17_fish_in_oven_cycle");
							ShowTip("17_pan_show");
							m_inputBlocker.Hide();
						};
						m_animPanGetFromOven.ShowAndPlay();
					});
					// The flag is set when the bellows sequence ends, not when it starts.
					GameState.Set(GS_BELLOWS_ANIM_ALREADY_PLAYED, true);
				};
				m_animApplyBellows.Play();
				PlaySound("17/17_zoom_kitchen_fire");
			}
			else
			{
				// Complete path: starts the fire, sets the played flag only if it is missing, and
				// shows the pan out of the oven with the fried-fish zone, with no timer and no
				// input block.
				PlayInternoise("17/17_zoom_kitchen_internoise_fire");
				GameState.SetIfNot(GS_BELLOWS_ANIM_ALREADY_PLAYED, true);
				m_animFire.Play();
				m_animApplyBellows.Rewind(true);
				m_animPanMoveIntoOven.Hide();
				m_animPanGetFromOven.Show();
				m_animPanGetFromOven.Rewind(true);
				m_zoneFindFiredFish.Show();
			}
		}, "17_zoom_kitchen_bellows");
		// Both branches do the same thing: hide this zone and show the recipe zone.
		AddFindToolTask("17_fried_fish", m_animPanGetFromOven.gameObject, m_zoneFindFiredFish, delegate(Task task)
		{
			m_zoneFindFiredFish.Hide();
			if (!task.complete)
			{
				m_zoneApplyRecipe.Show();
			}
			else
			{
				m_zoneApplyRecipe.Show();
			}
		});
		// Applying the recipe reveals all three pages and enables page turning and the first dough
		// step. It also swaps the inventory panel for the minigame panel for the pie part.
		AddApplyToolTask("18_recipe", m_zoneApplyRecipe, delegate(Task task)
		{
			if (!task.complete)
			{
				PlaySound("17/17_zoom_kitchen_apply_recipe");
			}
			m_zoneApplyRecipe.Hide();
			m_layerRecipeFirstPage.ShowAndFadeIn();
			m_layerRecipeSecondPage.ShowAndFadeIn();
			m_layerRecipeThirdPage.ShowAndFadeIn();
			m_zoneGetDough.Show();
			m_zoneChangePage.Show();
			GenericPanel<InventoryPanel>.Hide();
			GenericPanel<MinigamePanel>.Show();
		}, "17_zoom_kitchen_recipt");
		// First of three dough rounds; rounds two and three repeat the get-dough, rolling-pin and
		// move-pancake steps with their own zones.
		AddTriggerTask(m_zoneGetDough, delegate(Task task)
		{
			m_zoneGetDough.Hide();
			GameState.Set(GS_ZOOM_KITCHEN_PIE_CURRENT_STAGE, "rolling_pin");
			if (!task.complete)
			{
				PlaySound("17/17_zoom_kitchen_pastry_taking");
			}
			m_zoneApplyRollingPin.Show();
			// Show, Play and Stop in a row leave the pancake sequence shown but not running until
			// the rolling pin is used.
			m_animPunCakePreparing.Show();
			m_animPunCakePreparing.Play();
			m_animPunCakePreparing.Stop();
		}, Cursor.Type.HandAnimated);
		AddTriggerTask(m_zoneApplyRollingPin, delegate(Task task)
		{
			m_zoneApplyRollingPin.Hide();
			GameState.Set(GS_ZOOM_KITCHEN_PIE_CURRENT_STAGE, "pie_layer");
			// Counted before the branch, so the layer index is right whether or not effects play;
			// after this first round the value is 1.
			m_shortReadyLayers++;
			if (!task.complete)
			{
				m_animPunCakePreparing.onFinish = delegate
				{
					m_zoneMovingPuncake.Show();
				};
				m_animPunCakePreparing.ShowAndPlay();
				PlaySound("17/17_zoom_kitchen_pastry");
				m_layerRollingPin.Hide();
			}
			else
			{
				m_animPunCakePreparing.Show();
				m_animPunCakePreparing.Rewind();
				m_animPunCakePreparing.Rewind(true);
				m_layerRollingPin.Hide();
				m_zoneMovingPuncake.Show();
			}
		}, Cursor.Type.HandAnimated);
		// Resets and hides the pancake sequence and restores the rolling pin and dough sprites, so
		// the next round starts from the same picture.
		AddTriggerTask(m_zoneMovingPuncake, delegate(Task task)
		{
			m_zoneMovingPuncake.Hide();
			m_animPunCakePreparing.Rewind(true);
			m_animPunCakePreparing.Hide();
			m_layerRollingPin.Show();
			m_layerDough.Show();
			m_layerDough.GetComponent<MeshRenderer>().enabled = true;
			GameState.Set(GS_ZOOM_KITCHEN_PIE_CURRENT_STAGE, "fruits");
			if (!task.complete)
			{
				// The cherry, pear and strawberry zones and both recipe-error zones appear only
				// after the first pie part has finished moving.
				m_animMovingPartOfPie[0].onFinish = delegate
				{
					m_zoneApplyCherry.Show();
					m_zoneApplyPear.Show();
					m_zoneApplyStrawberry.Show();
					m_zoneRecipeError1.Show();
					m_zoneRecipeError2.Show();
				};
				m_animMovingPartOfPie[0].ShowAndPlay();
			}
			else
			{
				m_animMovingPartOfPie[0].Show();
				m_animMovingPartOfPie[0].Rewind();
				m_animMovingPartOfPie[0].Rewind(true);
				m_zoneApplyCherry.Show();
				m_zoneApplyPear.Show();
				m_zoneApplyStrawberry.Show();
				m_zoneRecipeError1.Show();
				m_zoneRecipeError2.Show();
			}
		}, Cursor.Type.HandAnimated);
		// Each fruit click places that fruit on the current layer, then checks the round's three
		// zones. The next dough zone becomes visible only once the other two have their keys
		// recorded.
		AddTriggerTask(m_zoneApplyCherry, delegate(Task task)
		{
			OnFruitClick(m_zoneApplyCherry, m_layerCherriesInJar, m_layerCherriesOnPie, task.complete);
			// Example: clicking cherry while pear's key is present and strawberry's is missing
			// gives false, so the second dough zone stays hidden. The visible flag is set on every
			// click, not only on success.
			m_zoneGetDough2.visible = CheckFruitsComplete(m_zoneApplyCherry, m_zoneApplyPear, m_zoneApplyStrawberry);
		}, Cursor.Type.HandAnimated);
		AddTriggerTask(m_zoneApplyPear, delegate(Task task)
		{
			OnFruitClick(m_zoneApplyPear, m_layerPearInJar, m_layerPearsOnPie, task.complete);
			m_zoneGetDough2.visible = CheckFruitsComplete(m_zoneApplyPear, m_zoneApplyCherry, m_zoneApplyStrawberry);
		}, Cursor.Type.HandAnimated);
		AddTriggerTask(m_zoneApplyStrawberry, delegate(Task task)
		{
			OnFruitClick(m_zoneApplyStrawberry, m_layerStrawberriesInJar, m_layerStrawberriesOnPie, task.complete);
			m_zoneGetDough2.visible = CheckFruitsComplete(m_zoneApplyStrawberry, m_zoneApplyPear, m_zoneApplyCherry);
		}, Cursor.Type.HandAnimated);
		// Second dough round. The counter becomes 2 at its rolling-pin step, so banana, apple and
		// pineapple land on sprite index 1.
		AddTriggerTask(m_zoneGetDough2, delegate(Task task)
		{
			m_zoneGetDough2.Hide();
			GameState.Set(GS_ZOOM_KITCHEN_PIE_CURRENT_STAGE, "rolling_pin");
			if (!task.complete)
			{
				PlaySound("17/17_zoom_kitchen_pastry_taking");
			}
			m_zoneApplyRollingPin2.Show();
			m_animPunCakePreparing.Show();
			m_animPunCakePreparing.Play();
			m_animPunCakePreparing.Stop();
		}, Cursor.Type.HandAnimated);
		AddTriggerTask(m_zoneApplyRollingPin2, delegate(Task task)
		{
			m_animPunCakePreparing.Rewind(true);
			m_animPunCakePreparing.Rewind();
			m_zoneApplyRollingPin2.Hide();
			GameState.Set(GS_ZOOM_KITCHEN_PIE_CURRENT_STAGE, "pie_layer");
			m_shortReadyLayers++;
			if (!task.complete)
			{
				m_animPunCakePreparing.onFinish = delegate
				{
					m_zoneMovingPuncake2.Show();
				};
				m_animPunCakePreparing.ShowAndPlay();
				PlaySound("17/17_zoom_kitchen_pastry");
				m_layerRollingPin.Hide();
			}
			else
			{
				m_animPunCakePreparing.Show();
				m_animPunCakePreparing.Rewind();
				m_animPunCakePreparing.Rewind(true);
				m_layerRollingPin.Hide();
				m_zoneMovingPuncake2.Show();
			}
		}, Cursor.Type.HandAnimated);
		AddTriggerTask(m_zoneMovingPuncake2, delegate(Task task)
		{
			m_zoneMovingPuncake2.Hide();
			m_animPunCakePreparing.Rewind(true);
			m_animPunCakePreparing.Hide();
			m_layerRollingPin.Show();
			m_layerDough.Show();
			m_layerDough.GetComponent<MeshRenderer>().enabled = true;
			GameState.Set(GS_ZOOM_KITCHEN_PIE_CURRENT_STAGE, "fruits");
			if (!task.complete)
			{
				m_animMovingPartOfPie[1].onFinish = delegate
				{
					// The recipe-error zones go away here, once the second layer is in place, and
					// the second fruit set appears.
					m_zoneRecipeError1.Hide();
					m_zoneRecipeError2.Hide();
					m_zoneApplyBanana.Show();
					m_zoneApplyApple.Show();
					m_zoneApplyPinapple.Show();
				};
				m_animMovingPartOfPie[1].ShowAndPlay();
			}
			else
			{
				m_zoneRecipeError1.Hide();
				m_zoneRecipeError2.Hide();
				m_zoneApplyBanana.Show();
				m_zoneApplyApple.Show();
				m_zoneApplyPinapple.Show();
				m_animMovingPartOfPie[1].Show();
				m_animMovingPartOfPie[1].Rewind();
				m_animMovingPartOfPie[1].Rewind(true);
			}
		}, Cursor.Type.HandAnimated);
		// Second fruit round, checked the same way but revealing the third dough zone.
		AddTriggerTask(m_zoneApplyApple, delegate(Task task)
		{
			OnFruitClick(m_zoneApplyApple, m_layerApplesInJar, m_layerApplesOnPie, task.complete);
			m_zoneGetDough3.visible = CheckFruitsComplete(m_zoneApplyApple, m_zoneApplyBanana, m_zoneApplyPinapple);
		}, Cursor.Type.HandAnimated);
		AddTriggerTask(m_zoneApplyBanana, delegate(Task task)
		{
			OnFruitClick(m_zoneApplyBanana, m_layerBananasInJar, m_layerBananasOnPie, task.complete);
			m_zoneGetDough3.visible = CheckFruitsComplete(m_zoneApplyBanana, m_zoneApplyApple, m_zoneApplyPinapple);
		}, Cursor.Type.HandAnimated);
		AddTriggerTask(m_zoneApplyPinapple, delegate(Task task)
		{
			OnFruitClick(m_zoneApplyPinapple, m_layerPinappleInJar, m_layerPinappleOnPie, task.complete);
			m_zoneGetDough3.visible = CheckFruitsComplete(m_zoneApplyPinapple, m_zoneApplyBanana, m_zoneApplyApple);
		}, Cursor.Type.HandAnimated);
		// Third dough round; after its rolling pin the counter is 3, and only custard follows this
		// layer.
		AddTriggerTask(m_zoneGetDough3, delegate(Task task)
		{
			m_zoneGetDough3.Hide();
			GameState.Set(GS_ZOOM_KITCHEN_PIE_CURRENT_STAGE, "rolling_pin");
			if (!task.complete)
			{
				PlaySound("17/17_zoom_kitchen_pastry_taking");
			}
			m_zoneApplyRollingPin3.Show();
			m_animPunCakePreparing.Show();
			m_animPunCakePreparing.Play();
			m_animPunCakePreparing.Stop();
		}, Cursor.Type.HandAnimated);
		AddTriggerTask(m_zoneApplyRollingPin3, delegate(Task task)
		{
			m_animPunCakePreparing.Rewind(true);
			m_animPunCakePreparing.Rewind();
			m_zoneApplyRollingPin3.Hide();
			GameState.Set(GS_ZOOM_KITCHEN_PIE_CURRENT_STAGE, "pie_layer");
			m_shortReadyLayers++;
			if (!task.complete)
			{
				m_animPunCakePreparing.onFinish = delegate
				{
					m_zoneMovingPuncake3.Show();
				};
				m_animPunCakePreparing.ShowAndPlay();
				PlaySound("17/17_zoom_kitchen_pastry");
				m_layerRollingPin.Hide();
			}
			else
			{
				m_animPunCakePreparing.Show();
				m_animPunCakePreparing.Rewind();
				m_animPunCakePreparing.Rewind(true);
				m_layerRollingPin.Hide();
				m_zoneMovingPuncake3.Show();
			}
		}, Cursor.Type.HandAnimated);
		AddTriggerTask(m_zoneMovingPuncake3, delegate(Task task)
		{
			m_zoneMovingPuncake3.Hide();
			m_animPunCakePreparing.Rewind(true);
			m_animPunCakePreparing.Hide();
			m_layerRollingPin.Show();
			m_layerDough.Show();
			m_layerDough.GetComponent<MeshRenderer>().enabled = true;
			GameState.Set(GS_ZOOM_KITCHEN_PIE_CURRENT_STAGE, "fruits");
			if (!task.complete)
			{
				// The custard zone appears after the third part reaches the pie.
				m_animMovingPartOfPie[2].onFinish = delegate
				{
					m_zoneApplyCustard.Show();
				};
				m_animMovingPartOfPie[2].ShowAndPlay();
			}
			else
			{
				m_zoneApplyCustard.Show();
				m_animMovingPartOfPie[2].Show();
				m_animMovingPartOfPie[2].Rewind();
				m_animMovingPartOfPie[2].Rewind(true);
			}
		}, Cursor.Type.HandAnimated);
		// Custard marks the pie as prepared. The jar is hidden while the custard sequence plays
		// and shown again afterwards.
		AddTriggerTask(m_zoneApplyCustard, delegate(Task task)
		{
			GameState.Set(GS_ZOOM_KITCHEN_PIE_CURRENT_STAGE, "prepared");
			m_zoneApplyCustard.Hide();
			m_layerCustardJar.Hide();
			if (!task.complete)
			{
				m_animCustardApplying.onFinish += delegate
				{
					m_animCustardApplying.Hide();
					m_animMovePieIntoOven.Show();
					m_layerCustardJar.Show();
					m_zoneTriggerMovePieIntoOven.Show();
					// From here the whole pie is shown by the move-into-oven sequence, so the
					// three part sequences and all eighteen fruit-on-pie sprites are hidden.
					m_animMovingPartOfPie[0].Hide();
					m_animMovingPartOfPie[1].Hide();
					m_animMovingPartOfPie[2].Hide();
					m_layerApplesOnPie[0].Hide();
					m_layerApplesOnPie[1].Hide();
					m_layerApplesOnPie[2].Hide();
					m_layerBananasOnPie[0].Hide();
					m_layerBananasOnPie[1].Hide();
					m_layerBananasOnPie[2].Hide();
					m_layerCherriesOnPie[0].Hide();
					m_layerCherriesOnPie[1].Hide();
					m_layerCherriesOnPie[2].Hide();
					m_layerPearsOnPie[0].Hide();
					m_layerPearsOnPie[1].Hide();
					m_layerPearsOnPie[2].Hide();
					m_layerPinappleOnPie[0].Hide();
					m_layerPinappleOnPie[1].Hide();
					m_layerPinappleOnPie[2].Hide();
					m_layerStrawberriesOnPie[0].Hide();
					m_layerStrawberriesOnPie[1].Hide();
					m_layerStrawberriesOnPie[2].Hide();
				};
				m_animCustardApplying.ShowAndPlay();
				PlaySound("17/17_zoom_kitchen_cream");
			}
			else
			{
				// Same end state as the onFinish handler above, reached without playing the
				// custard sequence or its sound.
				m_animCustardApplying.Show();
				m_animCustardApplying.Rewind();
				m_animCustardApplying.Rewind(true);
				m_animCustardApplying.Hide();
				m_animMovePieIntoOven.Show();
				m_layerCustardJar.Show();
				m_zoneTriggerMovePieIntoOven.Show();
				m_animMovingPartOfPie[0].Hide();
				m_animMovingPartOfPie[1].Hide();
				m_animMovingPartOfPie[2].Hide();
				m_layerApplesOnPie[0].Hide();
				m_layerApplesOnPie[1].Hide();
				m_layerApplesOnPie[2].Hide();
				m_layerBananasOnPie[0].Hide();
				m_layerBananasOnPie[1].Hide();
				m_layerBananasOnPie[2].Hide();
				m_layerCherriesOnPie[0].Hide();
				m_layerCherriesOnPie[1].Hide();
				m_layerCherriesOnPie[2].Hide();
				m_layerPearsOnPie[0].Hide();
				m_layerPearsOnPie[1].Hide();
				m_layerPearsOnPie[2].Hide();
				m_layerPinappleOnPie[0].Hide();
				m_layerPinappleOnPie[1].Hide();
				m_layerPinappleOnPie[2].Hide();
				m_layerStrawberriesOnPie[0].Hide();
				m_layerStrawberriesOnPie[1].Hide();
				m_layerStrawberriesOnPie[2].Hide();
			}
		}, Cursor.Type.HandAnimated);
		// Sets the stage to ready and hides the tray before anything plays.
		AddTriggerTask(m_zoneTriggerMovePieIntoOven, delegate(Task task)
		{
			GameState.Set(GS_ZOOM_KITCHEN_PIE_CURRENT_STAGE, "ready");
			m_zoneTriggerMovePieIntoOven.Hide();
			m_layerTray.Hide();
			if (!task.complete)
			{
				m_animMovePieIntoOven.onFinish += delegate
				{
					// The pie waits 2.5 seconds after the into-oven sequence ends. Then the
					// from-oven sequence plays, and its onFinish shows the completion tip and the
					// pie finder.
					AddTimer(2.5f, delegate
					{
						m_animMovePieFromOven.onFinish += delegate
						{
							ShowTip("17_pie_complete");
							m_zoneFindPie.Show();
						};
						m_animMovePieFromOven.Play();
						PlaySound("17/17_zoom_kitchen_pie");
					});
				};
				PlaySound("17/17_zoom_kitchen_move_into_owen");
				m_animMovePieIntoOven.Play();
			}
			else
			{
				// Complete path: hides the into-oven sequence and shows the pie finder directly.
				m_animMovePieIntoOven.Hide();
				m_animMovePieFromOven.Rewind();
				m_animMovePieFromOven.Rewind(true);
				m_zoneFindPie.Show();
			}
		}, Cursor.Type.HandAnimated);
		// Last task, with no callback; OnToolFoundFinish ends the scene when the found tool is
		// 17_pie.
		AddFindToolTask("17_pie", m_animMovePieFromOven.gameObject, m_zoneFindPie);
	}

	/// <summary>
	/// Moves one fruit from its jar onto the pie layer picked by m_shortReadyLayers. In both
	/// branches the jar is hidden and the layer sprite shown; only the sound and the stored key
	/// depend on complete. At least one rolling-pin step must run first, since the counter minus
	/// one is used as an array index.
	/// </summary>
	private void OnFruitClick(ActiveZone zone, Sprite spriteInJar, Sprite[] spriteOnPie, bool complete)
	{
		zone.Hide();
		// Example: in the second fruit round the counter is 2, so num is 1, spriteOnPie[1] is
		// shown and the fruit key is set to 2.
		int num = m_shortReadyLayers - 1;
		if (!complete)
		{
			// Stopping before playing restarts the fruit sound when fruits are clicked one after
			// another.
			StopSound("17/17_zoom_kitchen_apply_fruits");
			PlaySound("17/17_zoom_kitchen_apply_fruits");
			GameState.Set(GS_ZOOM_KITSHEN_FRUIT_APPLYED_PATTERN.Replace(ZONE_NAME_PATTERN, zone.name), (float)(num + 1));
		}
		spriteInJar.Hide();
		spriteOnPie[num].Show();
	}

	/// <summary>
	/// Returns true when every zone in triggers other than current has a state key made from this
	/// object's name, the zone's name and _trg. Callers pass current in the list as well, but it is
	/// skipped, so only the other zones are checked. An empty list returns true.
	/// </summary>
	private bool CheckFruitsComplete(ActiveZone current, params ActiveZone[] triggers)
	{
		foreach (ActiveZone activeZone in triggers)
		{
			if (activeZone != current && !GameState.Has(name + activeZone.name + "_trg"))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Turns the recipe one page. The zone stays hidden while the page sound plays and is shown
	/// again in the sound's onFinish. The page sprites change 0.4 seconds after the click, not at
	/// the click itself.
	/// </summary>
	private void ChangeRecipePage(MouseResponder responder)
	{
		(responder as ActiveZone).Hide();
		// Stopping first makes the page sound start again from the beginning.
		StopSound("17/17_zoom_kitchen_move_page");
		PlaySound("17/17_zoom_kitchen_move_page").onFinish += delegate
		{
			(responder as ActiveZone).Show();
		};
		AddTimer(0.4f, delegate
		{
			// Example: at page 3 the number wraps to 1, so the first and second pages show and
			// both collapsed sprites hide. At page 2 the first page hides and the first collapsed
			// sprite shows.
			m_pageNumber = (ushort)((m_pageNumber < 3) ? (m_pageNumber + 1) : 1);
			m_layerRecipeFirstPage.visible = m_pageNumber == 1;
			m_layerRecipeSecondPage.visible = m_pageNumber < 3;
			// The third page is set visible on every turn; only the other pages and the collapsed
			// sprites change.
			m_layerRecipeThirdPage.visible = true;
			m_layerPageFirstCollapsed.visible = m_pageNumber > 1;
			m_layerPageSecondCollapsed.visible = m_pageNumber > 2;
		});
	}

	/// <summary>
	/// Adds the pie tool directly and shows the tool-found screen, then completes the scene 1.5
	/// seconds after that screen's callback. The input blocker is shown for the whole wait.
	/// </summary>
	public override void OnSkip()
	{
		m_inputBlocker.Show();
		ToolFoundScreen.Show(Tools.Add("17_pie"), delegate
		{
			AddTimer(1.5f, delegate
			{
				OnComplete();
			});
		});
	}

	/// <summary>
	/// Ends the scene only when the found tool is the pie; any other tool gets just the base
	/// handling.
	/// </summary>
	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);
		if (tool.name == "17_pie")
		{
			OnComplete();
		}
	}
}
