/*
 * Runs a token-swap puzzle and then a key pickup inside a zoom view. While the puzzle is unsolved,
 * each update checks for exactly two active movable elements and swaps their positions over half a
 * second with input blocked. The puzzle counts as solved only when every element in
 * m_movableElements sits at its right position and the hot kettle tool has already been used. Then
 * the elements stop taking mouse input and a trigger zone appears. Triggering it destroys the
 * elements, opens the cover and reveals the key. Finding the key closes the zoom after 1.5
 * seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class Scene_106_zoom_hole : ZoomSceneWide
{
    const string T_KEY = "106_key";
    const string T_HOT_KETTLE = "107_hot_kettle";

    const string TIP_CODE = "106_zoom_02_click_on_hole_if_code_not_found_yet";
    const string TIP_CLICK = "106_zoom_hole_on_click_without_code";

    const string GS_106_ZOOM_HOLE_HOLE_OPENED = "106_zoom_hole_hile_opened";
    const float TIME_TO_CHANGE = 0.5f;

    const string S_HOLE_COVER_OPEN = "106/106_zoom_hole_cover_open";

    [SerializeField]
    ActiveZone m_zoneFindKey;
    [SerializeField]
    ActiveZone m_zoneTip;
    [SerializeField]
    ActiveZone m_zoneTriggerCode;

    [SerializeField]
    Sprite m_layerKey;

    [SerializeField]
    MovableElement[] m_movableElements;
    [SerializeField]
    CompositionSequence m_animOpenHole;

    /// <summary>
    /// Once true, DoUpdate skips both swapping and the win check. It is set on the first solve and
    /// again by the trigger task, which also runs when the task is already complete on re-entry.
    /// </summary>
    bool m_flagHoleOpened = false;

    public override void Awake()
    {
        base.Awake();
        // The key and trigger zones start hidden and appear only through puzzle progress.
        m_zoneFindKey.Hide();
        m_animOpenHole.Stop();
        m_zoneTriggerCode.Hide();
    }

    public override void Start()
    {
        base.Start();

        // Indexing element 0 needs m_movableElements to be non-empty, or this throws. The
        // "106_code_ready_to_hint" flag is cleared here by the first swap and set to true by the
        // mirror zoom when the hot kettle is applied.
        GlobalHint.RegisterMiniQuestInfo(name, m_movableElements[0].name, "106_code_ready_to_hint", true);

        if (!GameState.Has(GS_106_ZOOM_HOLE_HOLE_OPENED))
        {
            ShowTip(TIP_CODE);
        }

        // The click tip on m_zoneTip is offered only until the hot kettle has been used; after
        // that the zone is hidden, because the kettle is one of the win conditions.
        if (!Tools.AlreadyBeenUsed(T_HOT_KETTLE))
        {
            ShowTipOnClick(m_zoneTip, TIP_CLICK);
        }else
        {
            m_zoneTip.Hide();
        }

        AddTriggerTask(m_zoneTriggerCode, delegate (Task task)
        {
            // Setting the flag here covers the already-complete branch as well, so DoUpdate never
            // tries to swap the elements destroyed below.
            m_flagHoleOpened = true;
            m_zoneTriggerCode.Hide();
            foreach(var movableElement in m_movableElements)
            {
                Destroy(movableElement.gameObject);
            }

            if(!task.complete)
            {

                m_zoneFindKey.Show();
                m_inputBlocker.Show();
                GameState.Set(GS_106_ZOOM_HOLE_HOLE_OPENED, true);
                // Input stays blocked from just above until the opening animation ends.
                m_animOpenHole.onFinish += delegate (CompositionSequence anim)
                {
                    m_inputBlocker.Hide();
                };

                m_animOpenHole.Play();
                PlaySound(S_HOLE_COVER_OPEN);

            }else //if task complete
            {
                
                // The already-complete branch reveals the key zone without the sound, the input
                // block or animation playback.
                m_zoneFindKey.Show();
                m_animOpenHole.Rewind();
                m_animOpenHole.Rewind(true);
            }
        }, Cursor.Type.HandAnimated);

        AddFindToolTask(T_KEY, m_layerKey.gameObject, m_zoneFindKey);
    }

    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);

        if(!m_flagHoleOpened)
        {
            if(!IsWin())
            {
                UpdatePositions();
            }
            else
            {
                foreach(MovableElement item in m_movableElements)
                {
                    item.sprite.ignoreMouse = true;
                }
                m_zoneTriggerCode.Show();
                m_flagHoleOpened = true;
            }
        }
        
    } //Update

    void UpdatePositions()
    {
        
        MovableElement[] actives = GetActives();

        // A swap happens only when exactly two elements are active; zero, one, or three or more do
        // nothing. For example, with A and B active, A moves to B's CurrentPos and B to A's, both
        // over 0.5 s. The timer unblocks input after the same 0.5 s.
        if(actives.Length == 2)
        {
            GameState.Set("106_code_ready_to_hint", false);
            m_inputBlocker.Show();
            AddTimer(TIME_TO_CHANGE, delegate (Timer t)
            {
                m_inputBlocker.Hide();
            });
            PlaySound("106/move_token");
            actives[0].Go(TIME_TO_CHANGE, actives[1].CurrentPos);
            actives[1].Go(TIME_TO_CHANGE, actives[0].CurrentPos);
        }
    }//UpdatePositions

    MovableElement[] GetActives()
    {
        List<MovableElement> actives = new List<MovableElement>();
        // Scans every MovableElement under this object, not just the serialized array, so any
        // child element can form a swap pair.
        MovableElement[] all = gameObject.GetComponentsInChildren<MovableElement>();

        for(int i = 0; i < all.Length; i++)
        {
            if(all[i].IsActive)
            {
                actives.Add(all[i]);
            }
        }

        return actives.ToArray();
    }//GetActives

    bool IsWin()
    {
        // The result starts true and is AND-ed with each element, so it stays true only if all of
        // them are in place. The hot-kettle check is still required even if the array is empty.
        bool winFlag = true;
        foreach(MovableElement e in m_movableElements)
        {
            winFlag &= e.IsRightPos;
        }

        winFlag &= Tools.AlreadyBeenUsed(T_HOT_KETTLE);

        return winFlag;
    }//IsWin

    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);

        // Only the key closes this zoom.
        if (tool.name == T_KEY)
        {
            DisableAt(1.5f);
        }
    } //OnToolFoundFinish

}
