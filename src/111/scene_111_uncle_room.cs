using UnityEngine;

/// <summary>
/// Сцена "111 Комната дяди".
/// </summary>
public class Scene_111_uncle_room : QuestScene
{
	#region Const

	/// <summary>
	/// Локация "109 Холл".
	/// </summary>
	private const string LVL_109_HALL = "109_hall";
	/// <summary>
	/// Зум: "111 Ящик с краном".
	/// </summary>
	private const string LVL_Z_BOX = "111_zoom_box";
	/// <summary>
	/// Зум: "111 Раковина с шлангом".
	/// </summary>
	private const string LVL_Z_WASHBASIN = "111_zoom_washbasin";
	/// <summary>
	/// Зум(повтор): "110 Игрушечный стол".
	/// </summary>
	private const string LVL_Z_TABLE = "111_zoom_table";
	/// <summary>
	/// Зум(повтор): "110-111 Загадочный матрас".
	/// </summary>
	private const string LVL_Z_MATTRESE = "111_zoom_mattrese";
	/// <summary>
	/// Зум(повтор): "110 Собачка".
	/// </summary>
	private const string LVL_Z_HEAD = "111_zoom_head";
	/// <summary>
	/// Зум(повтор): "110 Туловище куклы с разбитым замком".
	/// </summary>
	private const string LVL_Z_BODY = "111_zoom_body";
	/// <summary>
	/// Ключ.
	/// </summary>
	private const string T_RAT = "111_rat";
	/// <summary>
	/// Цепочка.
	/// </summary>
	private const string T_CHAIN = "111_chain";
	/// <summary>
	/// Шар с жидкостью.
	/// </summary>
	private const string T_FULL_BALLON = "110_full_balloon";
	/// <summary>
	/// Молоток.
	/// </summary>
	private const string T_HUMMER = "111_hummer";
	/// <summary>
	/// Глаза собачки.
	/// </summary>
	private const string T_EYES = "110_eyes";
	/// <summary>
	/// Отвертка.
	/// </summary>
	private const string T_SCREWDRIVE = "111_screwdrive";
	/// <summary>
	/// Шприц.
	/// </summary>
	private const string T_SYRINGE = "111_syringe";
	/// <summary>
	/// Тултип: "111_on_start".
	/// </summary>
	private const string TIP_ON_START = "111_on_start";

	#endregion
	#region Fields

	/// <summary>
	/// ActiveZone: Назад.
	/// </summary>
	[SerializeField]
	private ActiveZone m_portalBack;
	/// <summary>
	/// ActiveZone: Найти ключ крысы.
	/// </summary>
	[SerializeField]
	private ActiveZone m_zoneFindRat;
	/// <summary>
	/// Зум: "110 Туловище куклы с разбитым замком".
	/// </summary>
	[SerializeField]
	private ActiveZone m_zoneZoomBody;
	/// <summary>
	/// Зум: "111 Ящик с краном".
	/// </summary>
	[SerializeField]
	private ActiveZone m_zoneZoomBox;
	/// <summary>
	/// Зум: "110 Собачка".
	/// </summary>
	[SerializeField]
	private ActiveZone m_zoneZoomHead;
	/// <summary>
	/// Зум: "110-111 Загадочный матрас".
	/// </summary>
	[SerializeField]
	private ActiveZone m_zoneZoomMattrese;
	/// <summary>
	/// Зум: "110 Игрушечный стол".
	/// </summary>
	[SerializeField]
	private ActiveZone m_zoneZoomTable;
	/// <summary>
	/// Зум: "111 Раковина с шлангом".
	/// </summary>
	[SerializeField]
	private ActiveZone m_zoneZoomWashbasin;

	/// <summary>
	/// Анимация цепочки.
	/// </summary>
	[SerializeField]
	private CompositionSequence m_layerChain;
	/// <summary>
	/// Крисалл.
	/// </summary>
	[SerializeField]
	private Sprite m_layerCrystal;
	/// <summary>
	/// Кукла, голова.
	/// </summary>
	[SerializeField]
	private Sprite m_layerDogHeadOpened;
	/// <summary>
	/// Глаз собачки.
	/// </summary>
	[SerializeField]
	private Sprite m_layerEye;
	/// <summary>
	/// Молоток.
	/// </summary>
	[SerializeField]
	private Sprite m_layerHummer;
	/// <summary>
	/// Лед с фрагментом трубки.
	/// </summary>
	[SerializeField]
	private Sprite m_layerIceFull;
	/// <summary>
	/// Лед без фрагмента трубки.
	/// </summary>
	[SerializeField]
	private Sprite m_layerIcePart;
	/// <summary>
	/// Матрас.
	/// </summary>
	[SerializeField]
	private Sprite m_layerMatresse;
	/// <summary>
	/// Ключ крысы.
	/// </summary>
	[SerializeField]
	private Sprite m_layerRat;
	/// <summary>
	/// Отвертка.
	/// </summary>
	[SerializeField]
	private Sprite m_layerScrewdriver;
	/// <summary>
	/// Шприц.
	/// </summary>
	[SerializeField]
	private Sprite m_layerSuringe;
	/// <summary>
	/// Обрезок трубки, спрятан под льдом.
	/// </summary>
	[SerializeField]
	private Sprite m_layerTubePart;

	#endregion
	
	#region Methods

	#region Base

	public override void Awake()
	{
		base.Awake();

		// Назад
		CreateLevelLink(m_portalBack, LVL_109_HALL, Cursor.Type.MoveDown, true);
		// Зумки
		CreateZoomLink(m_zoneZoomBox, LVL_Z_BOX);
		// Each link opens a zoom scene. Closing one calls OnZoomClose, which revalidates the room.
		CreateZoomLink(m_zoneZoomWashbasin, LVL_Z_WASHBASIN);
		CreateZoomLink(m_zoneZoomTable, LVL_Z_TABLE);
		CreateZoomLink(m_zoneZoomMattrese, LVL_Z_MATTRESE);
		CreateZoomLink(m_zoneZoomHead, LVL_Z_HEAD);
		CreateZoomLink(m_zoneZoomBody, LVL_Z_BODY);
	}
	
	public override void Start()
	{
		base.Start();
		
		AudioSystem.PlayMusic("roboti_zamok_1");
		
		ShowTip(TIP_ON_START);
		
		// The rat key is picked up directly in the room, not in a zoom.
		AddFindToolTask(T_RAT, m_layerRat.gameObject, m_zoneFindRat);

		// Runs after the tasks are set up, so the layers already match the saved tools and flags
		// on entry.
		ValidateLayers();
	}
	
	public override void OnZoomClose(ZoomScene zoom)
	{
		base.OnZoomClose(zoom);
		
		// Zoom scenes change tools and GameState flags, so the room layers are recomputed each
		// time one closes. The crystal shows only after the eyes are used and until
		// GS_SPLINTER_3_ALREADY_FOUND is set. The two ice layers exclude each other on
		// GS_HUMMER_APPLYED, and both stay hidden until the full balloon has been used. The tube
		// fragment shows until the hammer flag is set. The screwdriver needs the cloth flag and
		// must not be held. The chain, hammer and syringe layers show only while that tool is not
		// held.
		ValidateLayers();
	}
	
	#endregion

	/// <summary>
	/// Выводит в нужное состояние все состояния слоёв.
	/// </summary>
	public void ValidateLayers()
	{
		// Цепочка
		m_layerChain.visible = Tools.Have(T_CHAIN) == false;

		// Крисалл
		m_layerCrystal.visible = Tools.AlreadyBeenUsed(T_EYES)
			&& GameState.Has(Scene_111_zoom_head.GS_SPLINTER_3_ALREADY_FOUND) == false;
		// Кукла, голова
		m_layerDogHeadOpened.visible = Tools.AlreadyBeenUsed(T_EYES);
		// Глаз собачки
		m_layerEye.visible = Tools.AlreadyBeenUsed(T_EYES);

		// Молоток
		m_layerHummer.visible = Tools.Have(T_HUMMER) == false;

		// Лед с фрагментом трубки
		m_layerIceFull.visible = GameState.Has(Scene_111_zoom_washbasin.GS_HUMMER_APPLYED) == false
			&& Tools.AlreadyBeenUsed(T_FULL_BALLON);
		// Лед без фрагмента трубки
		m_layerIcePart.visible = GameState.Has(Scene_111_zoom_washbasin.GS_HUMMER_APPLYED)
			&& Tools.AlreadyBeenUsed(T_FULL_BALLON);

		// Загадочный матрас
		m_layerMatresse.visible = GameState.Has(Scene_111_zoom_mattrese.GS_111_ZOOM_MATTRESE_CLOTH_MOVED);

		// Отвертка
		m_layerScrewdriver.visible = GameState.Has(Scene_111_zoom_mattrese.GS_111_ZOOM_MATTRESE_CLOTH_MOVED)
			&& Tools.Have(T_SCREWDRIVE) == false;

		// Шприц
		m_layerSuringe.visible = Tools.Have(T_SYRINGE) == false;

		// Обрезок трубки, спрятан под льдом
		m_layerTubePart.visible = GameState.Has(Scene_111_zoom_washbasin.GS_HUMMER_APPLYED) == false;
	}

	#endregion
}
