/*
 * Zoom on the armor. The player applies the cement piece, turns the lever to crack it, and then
 * takes the chest piece and the heart. Each task callback has two branches. The !task.complete
 * branch plays the animation and sets the GameState flags that the main room reads. The complete
 * branch restores the finished state directly, without animation. Before the cement is used,
 * clicking the lever swings the arm forward and back as a hint. The zoom closes 1.5 s after both
 * heart and chest are held, checked from whichever is obtained last.
 */
using System;
using UnityEngine;

[Serializable]
public class Scene_101_zoom_armor : ZoomSceneWide
{
    const string GS_CEMENT_APPLAYED = "101_cement_applayed";
    /// <summary>
    /// The main room reads the same key by its literal string to hide the stone layer.
    /// </summary>
    public const string GS_CEMENT_CRACKED = "101_zoom_armor_cement_cracked";

    const string T_CEMENT = "101_piece_of_cement";
    const string T_HEART = "101_heart";
    const string T_CHEST = "101_piece_of_chest";

    const string TIP_CLICK_ON_LEAVER = "101_zoom_01_click_on_leaver";
    const string TIP_ON_CEMENT_CRACKEED = "101_zoom_armor_on_cement_crakcked";

    const string S_BETON_INSERTING = "101/101_zoom_armor_beton_inserting";
    const string S_HAND_ACTION = "101/101_zoom_armor_hand_action";
    const string S_HEART_TAKING = "101/101_zoom_armor_heart_taking";
	const string S_IDLE = "101/101_zoom_armor_idle";

    [SerializeField]
    ActiveZone m_zoneApplyCement;
    [SerializeField]
    ActiveZone m_zoneTakeHeart;
    [SerializeField]
    ActiveZone m_zoneTakePartsOfChest;
    [SerializeField]
    ActiveZone m_zoneTipLeaver;
    [SerializeField]
    ActiveZone m_zoneTurnLever;
    [SerializeField]
    Sprite m_layerChest;
    [SerializeField]
    Sprite[] m_layersOfStone;
    [SerializeField]
    CompositionSequence m_animationArmAction;
    [SerializeField]
    CompositionSequence m_animationBetonInserting;
    [SerializeField]
    CompositionSequence m_animationHeart;

    public override void Awake()
    {
        base.Awake();
        // The chest zone, lever zone and chest layer stay hidden until the cement and lever tasks
        // reveal them.
        m_zoneTakePartsOfChest.Hide();
        m_zoneTurnLever.Hide();
        m_layerChest.Hide();
        m_animationHeart.Stop();
        m_animationArmAction.StopAndHide();
        m_animationBetonInserting.Stop();
    }

    public override void Start()
    {
        base.Start();
		PlaySound(S_IDLE, true);
        
        // The lever hint is wired only while the cement piece has not yet been used.
        if (!Tools.AlreadyBeenUsed(T_CEMENT))
        {
            m_zoneTipLeaver.cursor = Cursor.Type.HandAnimated;
            AddTrigger(m_zoneTipLeaver, delegate(MouseResponder responder)
            {
                ShowTip(TIP_CLICK_ON_LEAVER);
                m_zoneTipLeaver.Hide();
                m_animationBetonInserting.Hide();
                m_animationArmAction.Show();

                // The stone layers are deactivated during the empty lever swing and reactivated
                // when it ends.
                foreach (Sprite sprite in m_layersOfStone)
                {
                    sprite.gameObject.SetActive(false);
                }
                // onFinish is replaced twice. The first finish plays the arm backwards. The second
                // finish, at the end of the backward play, hides the arm and restores the beton,
                // hint zone and stones.
                m_animationArmAction.onFinish = delegate(CompositionSequence sequence)
                {
                    m_animationArmAction.onFinish = delegate(CompositionSequence a)
                    {
                        m_animationArmAction.Hide();
                        m_animationBetonInserting.Show();
                        m_zoneTipLeaver.Show();
                        foreach (Sprite sprt in m_layersOfStone)
                        {
                            sprt.gameObject.SetActive(true);
                        }
                    };
                    sequence.PlayBackwards();
                };
                PlaySound("101/101_zoom_armor_handle_empty", false);
                m_animationArmAction.Play();
            });
        }

        // On the first take, the heart animation plays and then the found screen adds 101_heart.
        // The zoom closes afterwards if the chest is already held. In the complete branch, the
        // heart is re-added only if it is missing from inventory.
        AddTriggerTask(m_zoneTakeHeart, delegate(Task task)
        {
            m_zoneTakeHeart.Hide();
            if (!task.complete)
            {
				PlaySound(S_HEART_TAKING, false);
                m_animationHeart.Play();
                m_animationHeart.onFinish += delegate(CompositionSequence sequence)
                {
                    ToolFoundScreen.Show(Tools.Add(T_HEART), delegate(ToolFoundScreen tool)
                    {
                        if (Tools.Have(T_CHEST))
                        {
                            DisableAt(1.5f);
                        }
                    });
                };
            }
            else
            {
                m_animationHeart.StopAndHide();
                if (!Tools.Have(T_HEART))
                {
                    ToolFoundScreen.Show(Tools.Add(T_HEART));
                }

                if (Tools.Have(T_CHEST))
                {
                    DisableAt(1.5f);
                }
            }
        }, Cursor.Type.HandAnimated);

        // 101_cement_applayed is set before the animation starts, not at its end. When the beton
        // animation finishes, the arm is rewound and shown, and the lever zone replaces the hint
        // zone.
        AddApplyToolTask(T_CEMENT, m_zoneApplyCement, delegate(Task task)
        {
            m_zoneApplyCement.Hide();
            if (!task.complete)
            {
                GameState.Set(GS_CEMENT_APPLAYED, true);
				PlaySound(S_BETON_INSERTING, false);
                m_animationBetonInserting.Play();
                m_animationBetonInserting.onFinish += delegate(CompositionSequence sequence)
                {
                    m_animationBetonInserting.StopAndHide();
                    m_zoneTurnLever.Show();
                    m_zoneTipLeaver.Hide();
                    m_animationArmAction.Rewind();
                    m_animationArmAction.Show();
                };
            }
            else
            {
                m_animationArmAction.Rewind();
                m_animationBetonInserting.StopAndHide();
                m_animationArmAction.Show();
                m_zoneTurnLever.Show();
                m_zoneTipLeaver.Hide();
            }
        }, TIP_CLICK_ON_LEAVER, false);

        // m_inputBlocker is shown for the length of the arm animation and hidden in its finish
        // handler. The chest zone appears at once, but the chest layer appears only when the
        // animation finishes.
        AddTriggerTask(m_zoneTurnLever, delegate(Task task)
        {
            m_zoneTurnLever.Hide();
            if (!task.complete)
            {
                GameState.Set(GS_CEMENT_CRACKED, true);
                m_inputBlocker.Show();
                m_zoneTakePartsOfChest.Show();
				PlaySound(S_HAND_ACTION, false);
                m_animationArmAction.Play();
                m_animationArmAction.onFinish = delegate(CompositionSequence sequence)
                {
                    ShowTip(TIP_ON_CEMENT_CRACKEED);
                    m_inputBlocker.Hide();
                    m_layerChest.Show();
                };
            }
            else
            {
                m_animationArmAction.Rewind(true);
                m_zoneTakePartsOfChest.Show();
                m_layerChest.Show();
            }
        }, Cursor.Type.HandAnimated);

        // When the chest task reports complete and the heart is held, the zoom closes.
        AddFindToolTask(T_CHEST, m_layerChest.gameObject, m_zoneTakePartsOfChest, delegate(Task task)
        {
            if (task.complete && Tools.Have(T_HEART))
            {
                DisableAt(1.5f);
            }
        });
    }

    /// <summary>
    /// Covers the case where the heart was taken first. When the chest's found screen finishes and
    /// the heart is already held, the zoom closes. If the heart comes last, its own callback does
    /// this.
    /// </summary>
    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);
        if (tool.name == T_CHEST && Tools.Have(T_HEART))
        {
            DisableAt(1.5f);
        }
    }

}
