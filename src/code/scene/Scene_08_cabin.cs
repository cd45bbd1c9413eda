using UnityEngine;

/// <summary>
/// Cabin scene. ValidateLayers derives every visible layer and zone from GameState flags and reruns
/// after each zoom closes.
/// </summary>
public class Scene_08_cabin : QuestScene
{
    private const string GS_KEY_PICKED = "08_capitan_key_picked";
    private const string GS_NICHE_OPENING = "08_niche_opening";
    private const string GS_NICHE_COMPLETE = "08_niche_complite";
    private const string GS_NICHE_OPEN = "08_niche_open";
    /// <summary>
    /// This flag is distinct from GS_HORSE_INSERT. This one opens the boar's mouth; the other
    /// drives the left seahorse layers.
    /// </summary>
    private const string GS_HORSE_INSERTED = "08_horn_inserted";
    private const string GS_HOOK_PICKED = "08_hook_picked";
    private const string GS_BOOK_ON_TABLE_PICKED = "08_book_on_table_picked";
    private const string GS_ARROW_PICKED = "08_arrow_picked";
    private const string GS_SPYGLASS_PICKED = "08_spyglass_picked";
    private const string GS_MG_BOOKS_INSERTED = "08_mg_books_inserted";
    private const string GS_MITTEN_PICKED = "08_mitten_picked";
    private const string GS_FIGURE_FOUND = "08_figure_found";
    private const string GS_MG_CLOBE_COMPLETE = "08_mg_globe_complete";
    private const string GS_MG_STATUE_COMPLETE = "08_mg_statue_complete";
    /// <summary>
    /// This is the same string as GS_KEY_PICKED, so both constants read and write one flag.
    /// </summary>
    private const string GS_CAPITAN_KEY_PICKED = "08_capitan_key_picked";
    private const string GS_MG_SUBMARINE_COMPLETE = "08_mg_submarine_complete";
    private const string GS_AQUARIUM_OPEN = "08_aquarium_open";
    private const string GS_LAMP_INSERTED = "08_lamp_inserted";
    private const string GS_LAMP_ON = "08_lamp_on";
    private const string GS_HAND_PRESSED = "08_hand_pressed";
    private const string GS_POISON_PICKED = "08_poison_picked";
    private const string GS_HORSE_INSERT = "08_horse_insert";
    private const string GS_DOOR_OPEN = "08_door_open";

    private const string LVL_Z_BOAR = "08_zoom_boar";
    private const string LVL_Z_CLOCK = "08_zoom_clock";
    private const string LVL_Z_LAMP = "08_zoom_lamp";
    private const string LVL_Z_NICHE = "08_zoom_niche";
    private const string LVL_Z_TABLE = "08_zoom_table";
    private const string LVL_MG_BOOKS = "08_mg_books";
    private const string LVL_MG_STATUE = "08_mg_statue";
    private const string LVL_Z_AQUERIUM = "08_zoom_aquarium";
    private const string LVL_MG_GLOBE = "08_mg_globe";
    private const string LVL_Z_PICTURE = "08_zoom_picture";
    private const string LVL_Z_COFFEE_TABLE = "08_zoom_coffee_table";
    private const string LVL_09_DECKHOUSE = "09_deckhouse";
    private const string LVL_07_ORANGERY = "07_orangery";

    private const string S_IDLE = "08/08_idle";
    private const string S_OPEN_COVER = "08/open_cover";
    private const string S_OPEN_DOOR = "08/open_door";

    [SerializeField] private ActiveZone m_zoneBoar; // Reference on gizmo scene script, set in Unity Editor manually
    [SerializeField] private ActiveZone m_zoneClock; // Reference on gizmo scene script, set in Unity Editor manually
    [SerializeField] private ActiveZone m_zoneLamp; // Reference on gizmo scene script, set in Unity Editor manually
    [SerializeField] private ActiveZone m_zoneNiche; // Reference on gizmo scene script, set in Unity Editor manually
    [SerializeField] private ActiveZone m_zoneTable; // Reference on gizmo scene script, set in Unity Editor manually
    [SerializeField] private ActiveZone m_zoneMGBooks; // Reference on gizmo scene script, set in Unity Editor manually
    [SerializeField] private ActiveZone m_zoneMGStatue; // Reference on gizmo scene script, set in Unity Editor manually
    [SerializeField] private ActiveZone m_zoneMGSAquarium; // Reference on gizmo scene script, set in Unity Editor manually
    [SerializeField] private ActiveZone m_zoneMGGlobe; // Reference on gizmo scene script, set in Unity Editor manually
    [SerializeField] private ActiveZone m_zoneCoffeeTable; // Reference on gizmo scene script, set in Unity Editor manually

    [SerializeField] private ActiveZone m_portalOrangery; // Reference on gizmo scene script, set in Unity Editor manually
    [SerializeField] private ActiveZone m_portalDeckhouse; // Reference on gizmo scene script, set in Unity Editor manually
    [SerializeField] private ActiveZone m_zonePicture; // Reference on gizmo scene script, set in Unity Editor manually

    [SerializeField] private Sprite m_layerBackground,// Reference on gizmo scene script, set in Unity Editor manually
        m_layerUVBackground, // Reference on gizmo scene script, set in Unity Editor manually
        m_layerSpray, // Reference on gizmo scene script, set in Unity Editor manually
        m_layerHand, // Reference on gizmo scene script, set in Unity Editor manually
        m_layerHole, // Reference on gizmo scene script, set in Unity Editor manually
        m_layerBook, // Reference on gizmo scene script, set in Unity Editor manually
        m_layerCover, // Reference on gizmo scene script, set in Unity Editor manually
        m_layerTable, // Reference on gizmo scene script, set in Unity Editor manually
        m_layerPath, // Reference on gizmo scene script, set in Unity Editor manually
        m_layerLamp, // Reference on gizmo scene script, set in Unity Editor manually
        m_layerSeahorseLeft, // Reference on gizmo scene script, set in Unity Editor manually
        m_layerSeahorseLeftUV, // Reference on gizmo scene script, set in Unity Editor manually
        m_layerSeahorseRight, // Reference on gizmo scene script, set in Unity Editor manually
        m_layerSeahorseRightUV, // Reference on gizmo scene script, set in Unity Editor manually
        m_layerClock, // Reference on gizmo scene script, set in Unity Editor manually
        m_layerClockUV, // Reference on gizmo scene script, set in Unity Editor manually
        m_layerShell, // Reference on gizmo scene script, set in Unity Editor manually
        m_layerShelUV, // Reference on gizmo scene script, set in Unity Editor manually
        m_layerDoorClose, // Reference on gizmo scene script, set in Unity Editor manually
        m_layerDoorOpen, // Reference on gizmo scene script, set in Unity Editor manually
        m_layerSpyglass, // Reference on gizmo scene script, set in Unity Editor manually
        m_layerHook, // Reference on gizmo scene script, set in Unity Editor manually
        m_layerBoarOpenMouth, // Reference on gizmo scene script, set in Unity Editor manually
        m_layerEmptyBook, // Reference on gizmo scene script, set in Unity Editor manually
        m_layerBookOnTable, // Reference on gizmo scene script, set in Unity Editor manually
        m_layerRaw, // Reference on gizmo scene script, set in Unity Editor manually
        m_layerLordDefault, // Reference on gizmo scene script, set in Unity Editor manually
        m_layerLordWin, // Reference on gizmo scene script, set in Unity Editor manually
        m_layerMitten; // Reference on gizmo scene script, set in Unity Editor manually

    [SerializeField] private CompositionSequence m_animationNicheOpen, // Reference on gizmo scene script, set in Unity Editor manually
        m_animationDoorOpen; // Reference on gizmo scene script, set in Unity Editor manually


    public override void Awake()
    {
        base.Awake();

        // Backing out of the cabin returns to the orangery.
        m_returnLocationID = LVL_07_ORANGERY;

        CreateZoomLink(m_zoneBoar, LVL_Z_BOAR);
        CreateZoomLink(m_zoneClock, LVL_Z_CLOCK);
        CreateZoomLink(m_zoneLamp, LVL_Z_LAMP);
        CreateZoomLink(m_zoneNiche, LVL_Z_NICHE);
        CreateZoomLink(m_zoneTable, LVL_Z_TABLE);
        CreateZoomLink(m_zoneMGBooks, LVL_MG_BOOKS);
        CreateZoomLink(m_zoneMGStatue, LVL_MG_STATUE);
        CreateZoomLink(m_zoneMGSAquarium, LVL_Z_AQUERIUM);
        // The globe opens as a minigame link with the zoom cursor, not as a zoom link.
        CreateMGLink(m_zoneMGGlobe, LVL_MG_GLOBE, Cursor.Type.Zoom);
        CreateZoomLink(m_zonePicture, LVL_Z_PICTURE);
        CreateZoomLink(m_zoneCoffeeTable, LVL_Z_COFFEE_TABLE);

        CreateLevelLink(m_portalDeckhouse, LVL_09_DECKHOUSE, Cursor.Type.MoveUp);
        CreateLevelLink(m_portalOrangery, LVL_07_ORANGERY, Cursor.Type.MoveDown);

        // The deckhouse portal and niche zone start hidden. ValidateLayers shows them once the
        // door or niche flags allow.
        m_portalDeckhouse.Hide();
        m_zoneNiche.Hide();

        // These layers start hidden; only the lamp-on branch shows them.
        m_layerHand.Hide();
        m_layerHole.Hide();
        m_layerBook.Hide();
        m_layerSpray.Hide();
        m_animationNicheOpen.StopAndHide();
        m_animationDoorOpen.StopAndHide();
        m_layerBoarOpenMouth.Hide();
    }

    public override void Start()
    {
        base.Start();

        AudioSystem.PlayInternoise(S_IDLE);
        AudioSystem.PlayMusic("roboti_zamok_1");

        GlobalHint.RegisterMiniQuestInfo(name, m_zoneNiche.name, "08_uv_niche_visited", true);

        // The aquarium zone is shown until the captain's key is picked. ValidateLayers only ever
        // hides it, so this is the only place it is turned on.
        if (!GameState.Has(GS_CAPITAN_KEY_PICKED))
        {
            m_zoneMGSAquarium.Show();
        }
        else
        {
            m_zoneMGSAquarium.Hide();
        }

        ValidateLayers();

    }

    public override void OnZoomClose(ZoomScene zoom)
    {
        // Zooms change GameState, so the layers are rebuilt each time one closes.
        base.OnZoomClose(zoom);

        ValidateLayers();
    }

    private void ValidateLayers()
    {
        // SetIfNot serves as a once-only guard here: the tip shows only on the pass that first
        // sets the flag.
        if (GameState.SetIfNot("08_first_visit", true))
        {
            ShowTip("08_first_visit");
        }

        // While the niche is opening but not yet complete, the cover, table and path are hidden.
        if (GameState.Has(GS_NICHE_OPENING) && !GameState.Has(GS_NICHE_COMPLETE))
        {
            m_layerCover.Hide();
            m_layerTable.Hide();
            m_layerPath.Hide();

            if (!GameState.Has(GS_NICHE_OPEN))
            {
                // Set before the animation plays, so a rerun while it is still playing, such as
                // another zoom closing, does not start it again.
                GameState.Set(GS_NICHE_OPEN, true);
                PlaySound(S_OPEN_COVER);
                m_animationNicheOpen.Rewind(false);
                m_animationNicheOpen.ShowAndPlay();

                // The tip id reuses the state key string. onFinish is assigned, replacing any
                // earlier handler.
                m_animationNicheOpen.onFinish = finish =>
                {
                    ShowTip(GS_NICHE_OPEN);
                    m_animationNicheOpen.StopAndHide();
                    m_zoneNiche.Show();
                };

                m_layerHand.Hide();
                m_layerHole.Hide();
                m_layerBook.Hide();
                m_layerSpray.Hide();
            }
            else
            {
                m_animationNicheOpen.Hide();
                m_layerCover.Hide();
                m_zoneNiche.Show();
            }
        }
        else
        {
            m_zoneNiche.Hide();
        }

        // This runs after the opening block and overrides its Hide. Once opened, the niche zone
        // stays shown, even after the niche is complete.
        if (GameState.Has(GS_NICHE_OPEN))
        {
            m_layerCover.Hide();
            m_zoneNiche.Show();
        }

        if (GameState.Has(GS_MITTEN_PICKED))
        {
            m_layerMitten.Hide();
        }

        if (GameState.Has(GS_FIGURE_FOUND))
        {
            m_zoneMGBooks.Hide();
        }

        // Finishing the globe also removes the table zoom.
        if (GameState.Has(GS_MG_CLOBE_COMPLETE))
        {
            m_zoneMGGlobe.Hide();
            m_zoneTable.Hide();
        }

        if (GameState.Has(GS_MG_STATUE_COMPLETE))
        {
            m_zoneMGStatue.Hide();
        }

        if (GameState.Has(GS_CAPITAN_KEY_PICKED))
        {
            m_zoneMGSAquarium.Hide();
        }

        if (GameState.Has(GS_MG_SUBMARINE_COMPLETE) && !GameState.Has(GS_AQUARIUM_OPEN))
        {
            // The flag is set before the zoom opens. Closing that zoom reruns this method, and
            // without the flag the aquarium zoom would open again every time.
            GameState.Set(GS_AQUARIUM_OPEN, true);
            OpenZoom(LVL_Z_AQUERIUM);
        }

        // This must stay before the lamp-on block, which hides the lamp layer again. An inserted
        // lamp sprite shows only while the lamp is off.
        if (GameState.Has(GS_LAMP_INSERTED))
        {
            m_layerLamp.Show();
        }
        else
        {
            m_layerLamp.Hide();
        }

        // With the lamp on, the UV set replaces the normal one: the UV background, seahorse, clock
        // and shell layers swap in, and the hand and book appear.
        if (GameState.Has(GS_LAMP_ON))
        {
            // This tip is shown once, on the first pass with the lamp on.
            if (GameState.SetIfNot("08_lamp_on_tip_showed", true))
                ShowTip(GS_LAMP_ON);
            m_layerBackground.Hide();
            m_layerUVBackground.Show();
            m_layerTable.Hide();
            m_layerHand.Show();
            m_layerBook.Show();
            m_layerLamp.Hide();

            // The hole appears once the hand is pressed. The spray stays until the poison is
            // taken.
            if (GameState.Has(GS_HAND_PRESSED))
            {
                m_layerHole.Show();

                if (GameState.Has(GS_POISON_PICKED))
                {
                    m_layerSpray.Hide();
                }
                else
                {
                    m_layerSpray.Show();
                }
            }
            else
            {
                m_layerHole.Hide();
            }
            m_layerSeahorseRightUV.Show();
            m_layerSeahorseRight.Hide();

            m_layerClockUV.Show();
            m_layerClock.Hide();

            m_layerShelUV.Show();
            m_layerShell.Hide();


            // The left seahorse shows only once inserted, in UV or normal form depending on the
            // lamp. Until then both forms stay hidden.
            if (GameState.Has(GS_HORSE_INSERT))
            {
                m_layerSeahorseLeftUV.Show();
                m_layerSeahorseLeft.Hide();
            }
            else
            {
                m_layerSeahorseLeftUV.Hide();
                m_layerSeahorseLeft.Hide();
            }
        }
        else
        {
            // With the lamp off, the hand, book, hole and spray are left as they are; Awake hides
            // them.
            m_layerBackground.Show();
            m_layerUVBackground.Hide();
            m_layerSeahorseRightUV.Hide();
            m_layerSeahorseRight.Show();

            m_layerClockUV.Hide();
            m_layerClock.Show();

            m_layerShelUV.Hide();
            m_layerShell.Show();

            if (GameState.Has(GS_HORSE_INSERT))
            {
                m_layerSeahorseLeftUV.Hide();
                m_layerSeahorseLeft.Show();
            }
            else
            {
                m_layerSeahorseLeftUV.Hide();
                m_layerSeahorseLeft.Hide();
            }
        }

        // Finishing the statue swaps the lord sprite and opens the door. The deckhouse portal
        // stays hidden until then.
        if (GameState.Has(GS_MG_STATUE_COMPLETE))
        {
            m_layerDoorClose.Hide();
            m_layerLordDefault.Hide();
            m_layerLordWin.Show();
            if (!GameState.Has(GS_DOOR_OPEN))
            {
                PlaySound(S_OPEN_DOOR);
                // The flag is set first, so reruns after later zooms skip the animation and just
                // show the open door and portal.
                GameState.Set(GS_DOOR_OPEN, true);
                m_animationDoorOpen.Rewind(false);
                m_animationDoorOpen.ShowAndPlay();
                m_animationDoorOpen.onFinish = finish =>
                {
                    m_animationDoorOpen.StopAndHide();
                    m_layerDoorOpen.Show();
                    m_portalDeckhouse.Show();
                };
            }
            else
            {
                m_animationDoorOpen.Hide();
                m_layerDoorOpen.Show();
                m_portalDeckhouse.Show();
            }
        }
        else
        {
            m_layerLordDefault.Show();
            m_layerLordWin.Hide();
            m_layerDoorClose.Show();
            m_layerDoorOpen.Hide();
        }

        if (GameState.Has(GS_HORSE_INSERTED))
        {
            m_layerBoarOpenMouth.Show();
        }
        else
        {
            m_layerBoarOpenMouth.Hide();
        }

        if (GameState.Has(GS_HOOK_PICKED))
        {
            m_layerHook.Hide();
        }
        else
        {
            m_layerHook.Show();
        }

        if (GameState.Has(GS_BOOK_ON_TABLE_PICKED))
        {
            m_layerBookOnTable.Hide();
        }
        else
        {
            m_layerBookOnTable.Show();
        }

        if (GameState.Has(GS_ARROW_PICKED))
        {
            m_layerRaw.Hide();
        }
        else
        {
            m_layerRaw.Show();
        }

        if (GameState.Has(GS_SPYGLASS_PICKED))
        {
            m_layerSpyglass.Hide();
        }
        else
        {
            m_layerSpyglass.Show();
        }

        if (GameState.Has(GS_MG_BOOKS_INSERTED))
        {
            m_layerEmptyBook.Hide();
        }
        else
        {
            m_layerEmptyBook.Show();
        }
    }
}
