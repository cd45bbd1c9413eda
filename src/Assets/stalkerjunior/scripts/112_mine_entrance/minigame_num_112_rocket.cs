/*
 * Runs the rocket-assembly minigame reached from the mine entrance. Start hides every part and
 * locks dragging until gunpowder, rocket tube and rocket cone have all been applied to the table
 * zone; then ActivateGame unlocks the pieces. GameState flags enforce a fixed drag order: cone,
 * body, stabilisators and scope, turbine, then the wick through glue and powder onto the rocket.
 * Each accepted drop sets a flag that ActivateGame replays on re-entry, and the last step adds
 * "112_rocket" and calls OnComplete. OnSkip forces all flags and animates the remaining steps.
 */
using UnityEngine;

public class minigame_num_112_rocket : MinigameScene {

    [SerializeField] CompositionSequence m_animGunPowder;
    [SerializeField] CompositionSequence m_animInsert;
    [SerializeField] ActiveZone m_zoneGetGunpowder;
    [SerializeField] ActiveZone m_zoneGetTurbine;
    [SerializeField] ActiveRegion m_zoneGetWhicke;
    [SerializeField] ActiveZone m_zoneRocketBodyNStabilisators;
    [SerializeField] ActiveZone m_zoneRocketCone;
    [SerializeField] ActiveRegion m_zoneTakeGlue;
    [SerializeField] ActiveZone m_zoneApplyPowderNRocketParts;
    [SerializeField] Sprite m_coneTake;
    [SerializeField] Sprite m_coneTakeShadow;
    [SerializeField] Sprite m_coneInput;
    [SerializeField] Sprite m_coneInputShadow;
    [SerializeField] Sprite m_rocketBodyUnsolved;
    [SerializeField] Sprite m_rocketBodyUnsolvedShadow;
    [SerializeField] Sprite m_rocketBodySolved;
    [SerializeField] Sprite m_rocketBodySolvedShadow;
    [SerializeField] Sprite m_scope;
    [SerializeField] Sprite m_scopeShadow;
    [SerializeField] Sprite m_stabilisatorsUnsolved;
    [SerializeField] Sprite m_stabilisatorsUnsolvedShadow;
    [SerializeField] Sprite m_stabilisatorsSolved;
    [SerializeField] Sprite m_stabilisatorsSolvedShadow;
    [SerializeField] Sprite m_whick;
    [SerializeField] Sprite m_whickGlue;
    [SerializeField] Sprite m_whickPowder;
    [SerializeField] Sprite m_whickSolved;
    [SerializeField] Sprite m_whickSolvedShadow;
    [SerializeField] Sprite m_turbin;
    [SerializeField] Sprite m_turbinShadow;
    [SerializeField] Sprite m_powder;
    [SerializeField] Sprite m_powderShadow;

    public override void Awake()
    {
        base.Awake();
        // Location ID handed to the base class for returning to the mine entrance.
        m_returnLocationID = "112_mine_entrance";
    }

    /// <summary>
    /// Called once from Start. Hides every assembled and optional sprite and sets ignoreMouse on
    /// the six draggable pieces, so nothing can be picked up until ActivateGame clears it after the
    /// three table tools are applied.
    /// </summary>
    public void InitialHidengParts()
    {
        m_stabilisatorsSolved.Hide();
        m_stabilisatorsSolvedShadow.Hide();
        m_rocketBodySolved.Hide();
        m_coneInput.Hide();
        m_whickSolved.Hide();
        m_whickSolvedShadow.Hide();
        m_whickGlue.Hide();
        m_whickPowder.Hide();
        m_rocketBodySolvedShadow.Hide();
        m_coneInputShadow.Hide();

        m_rocketBodyUnsolved.Hide();
        m_rocketBodyUnsolvedShadow.Hide();
        m_coneTake.Hide();
        m_coneTakeShadow.Hide();
        m_powder.Hide();
        m_powderShadow.Hide();

        m_animGunPowder.StopAndHide();
        m_animInsert.StopAndHide();

        m_coneTake.ignoreMouse = true;
        m_rocketBodyUnsolved.ignoreMouse = true;
        m_stabilisatorsUnsolved.ignoreMouse = true;
        m_scope.ignoreMouse = true;
        m_zoneGetTurbine.ignoreMouse = true;
        m_zoneGetWhicke.ignoreMouse = true;
    }

    /// <summary>
    /// Runs from the composite task's onComplete. Unlocks the six pieces, swaps the inventory panel
    /// for the minigame panel, then checks each saved flag on its own and shows the matching
    /// assembled sprite, so any mix of flags is rebuilt as saved. If "112_mg_rocket_whick_seted" is
    /// already set, the win sequence runs at once.
    /// </summary>
    public void ActivateGame()
    {
        m_coneTake.ignoreMouse = false;
        m_rocketBodyUnsolved.ignoreMouse = false;
        m_stabilisatorsUnsolved.ignoreMouse = false;
        m_scope.ignoreMouse = false;
        m_zoneGetTurbine.ignoreMouse = false;
        m_zoneGetWhicke.ignoreMouse = false;

        GenericPanel<InventoryPanel>.Hide();
        GenericPanel<MinigamePanel>.Show();

        if (GameState.Has("112_mg_rocket_cone_solved"))
        {
            m_coneTakeShadow.Hide();
            m_coneTake.Hide();
            m_coneInput.Show();
            m_coneInputShadow.Show();
        }
        if (GameState.Has("112_mg_rocket_body_solved"))
        {
            m_rocketBodyUnsolvedShadow.Hide();
            m_rocketBodyUnsolved.Hide();
            m_rocketBodySolved.Show();
            m_rocketBodySolvedShadow.Show();
        }
        if (GameState.Has("112_mg_rocket_stabilisators_solved"))
        {
            m_stabilisatorsUnsolvedShadow.Hide();
            m_stabilisatorsSolved.Show();
            m_stabilisatorsUnsolved.Hide();
            m_stabilisatorsSolvedShadow.Show();
        }
        if (GameState.Has("112_mg_rocket_powder_solved"))
        {
            m_scopeShadow.Hide();
            m_scope.Hide();
            m_animGunPowder.Show();
            // Stop then Rewind(true) shows the gunpowder sequence without playing it.
            m_animGunPowder.Stop();
            m_animGunPowder.Rewind(true);
        }
        if (GameState.Has("112_rocket_turbin_solved"))
        {
            m_turbinShadow.Hide();
            m_turbin.Hide();
            m_animInsert.Show();
            m_animInsert.Stop();
            m_animInsert.Rewind(true);
        }
        if (GameState.Has("112_mg_rocket_whick_glued"))
        {
            m_whickGlue.Show();
        }
        if (GameState.Has("112_mg_rocket_whick_powdered"))
        {
            m_whickPowder.Show();
        }
        if (GameState.Has("112_mg_rocket_whick_seted"))
        {
            m_whick.Hide();
            m_whickGlue.Hide();
            m_whickPowder.Hide();
            m_whickSolved.Show();
            m_whickSolvedShadow.Show();
            Debug.Log("Win!!!");
            GenericPanel<MinigamePanel>.Hide();
            GenericPanel<InventoryPanel>.Show();
            // One-second delay before the tool-found screen; OnComplete runs only when that screen
            // calls back.
            AddTimer(1f, (Timer t) =>
            {
                ToolFoundScreen.Show(Tools.Add("112_rocket"), (ToolFoundScreen tool) =>
                {
                    OnComplete();
                });
            });
        }
    }

    /// <summary>
    /// Installs the mouse-down handlers. Each one saves the start position, hides the piece's
    /// shadow and calls App.DragItem with two callbacks. The drop test returns true to accept; the
    /// other puts the piece back at its start position and re-shows its shadow. A drop is accepted
    /// only when MeshCast finds the point inside the target collider and the previous step's flag
    /// is set.
    /// </summary>
    public void InitDragingPart()
    {
        m_coneTake.onMouseDown = (MouseResponder mr) =>
        {
            Sprite currSprite = mr.GetComponent<Sprite>();
            Vector3 m_startPos = mr.transform.position;            
            m_coneTakeShadow.Hide();
            App.DragItem(
                (GameElement)currSprite,
                (Vector2 vec1) =>
                {
                    
                    // The cone needs no earlier step; the cone apply task in Start can also solve
                    // it without any dragging.
                    if (MG_Tools.MG_Tool_Functions.MeshCast(m_zoneRocketCone.collider, vec1))
                    {
                        currSprite.Hide();
                        m_coneInput.Show();
                        m_coneInputShadow.Show();
                        m_zoneRocketCone.Hide();
                        GameState.Set("112_mg_rocket_cone_solved", true); ;
                        PlaySound("112/112_mg_rockets/place_on_stand");
                        return true;
                    }
                    return false;
                },
                (Vector2 vec2) =>
                {
                    m_coneTakeShadow.Show();
                    mr.transform.position = m_startPos;
                }
            );
        };

        m_rocketBodyUnsolved.onMouseDown = (MouseResponder mr) =>
        {
            Sprite currSprite = mr.GetComponent<Sprite>();
            Vector3 m_startPos = mr.transform.position;
            m_rocketBodyUnsolvedShadow.Hide();
            App.DragItem(
                (GameElement)currSprite,
                (Vector2 vec1) =>
                {                    
                    // The body is accepted only once the cone is in place.
                    if (MG_Tools.MG_Tool_Functions.MeshCast(m_zoneRocketBodyNStabilisators.collider, vec1) && GameState.Has("112_mg_rocket_cone_solved"))
                    {
                        currSprite.Hide();
                        m_rocketBodySolved.Show() ;
                        m_rocketBodySolvedShadow.Show();
                        GameState.Set("112_mg_rocket_body_solved", true);
                        PlaySound("112/112_mg_rockets/apply_shell");
                        return true;
                    }
                    return false;
                },
                (Vector2 vec2) =>
                {
                    currSprite.transform.position = m_startPos;
                    m_rocketBodyUnsolvedShadow.Show();
                }
            );
        };

        m_stabilisatorsUnsolved.onMouseDown = (MouseResponder mr) =>
        {
            Sprite currSprite = mr.GetComponent<Sprite>();
            Vector3 m_starPos = currSprite.transform.position;            
            m_stabilisatorsUnsolvedShadow.Hide();
            App.DragItem(
                (GameElement)currSprite,                
                (Vector2 vec1) =>
                {     
                    // Stabilisators share the body's drop zone and need the body to be solved
                    // first.
                    if (MG_Tools.MG_Tool_Functions.MeshCast(m_zoneRocketBodyNStabilisators.collider, vec1) && GameState.Has("112_mg_rocket_body_solved"))
                    {
                        m_stabilisatorsSolved.Show();
                        currSprite.Hide();
                        m_stabilisatorsSolvedShadow.Show();
                        GameState.Set("112_mg_rocket_stabilisators_solved", true);
                        PlaySound("112/112_mg_rockets/apply_stabilisators");
                        return true;
                    }
                    return false;
                },
                (Vector2 vec2) =>
                {
                    currSprite.transform.position = m_starPos;
                    m_stabilisatorsUnsolvedShadow.Show();
                }
            );
        };
        m_scope.onMouseDown = (MouseResponder mr) => 
        {
            Sprite currSprite = mr.GetComponent<Sprite>();
            Vector3 m_startPos = currSprite.transform.position;
            m_scopeShadow.Hide();
            App.DragItem(
                (GameElement)currSprite,
                (Vector2 vec1) =>
                {
                    // The scope is dropped on the gunpowder zone, not on the rocket, and needs the
                    // body solved. It sets the powder flag that the turbine drop and
                    // OnRocketMouseClick check.
                    if (MG_Tools.MG_Tool_Functions.MeshCast(m_zoneGetGunpowder.collider, vec1) && GameState.Has("112_mg_rocket_body_solved"))
                    {
                        currSprite.Hide();
                        m_animGunPowder.ShowAndPlay();
                        GameState.Set("112_mg_rocket_powder_solved", true);
                        PlaySound("112/112_mg_rockets/apply_scope");
                        return true;
                    }
                    return false;
                },
                (Vector2 vec2) =>
                {
                    m_scopeShadow.Show();
                    currSprite.transform.position = m_startPos;
                    
                }
            );
        };
        // Drags m_turbin itself from its zone; the return position is read from its shadow.
        m_zoneGetTurbine.onMouseDown = (MouseResponder mr) => 
        {            
            Vector3 m_startPos = m_turbinShadow.transform.position;
            m_turbinShadow.Hide();
            App.DragItem(
                (GameElement)m_turbin,
                (Vector2 vec1) =>
                {
                    if (MG_Tools.MG_Tool_Functions.MeshCast(m_zoneRocketBodyNStabilisators.collider, vec1) && GameState.Has("112_mg_rocket_powder_solved"))
                    {
                        m_turbin.Hide();
                        GameState.Set("112_rocket_turbin_solved", true);
                        PlaySound("112/112_mg_rockets/torque_rocket_cone");
                        m_animInsert.ShowAndPlay();
                        m_zoneGetTurbine.Hide();
                        return true;
                    }
                    return false;
                },
                (Vector2 vec2) =>
                {
                    m_turbin.transform.position = m_startPos;                    
                    m_turbinShadow.Show();                    
                }
            );            
        };

        // The wick takes three drops in turn. While it is unglued, only the glue region counts;
        // after that, only the gunpowder zone. Each of these accepted drops snaps the wick back to
        // its start so it can be dragged again. A drop on the rocket counts only after both, and
        // only if turbine and stabilisators are solved. Example: dragging a fresh wick onto the
        // rocket is refused because "112_mg_rocket_whick_glued" is still unset.
        m_zoneGetWhicke.onMouseDown = (MouseResponder mr) =>
        {
            Vector3 m_startPos = m_whick.transform.position;
            App.DragItem(
                (GameElement)m_whick,
                (Vector2 vec1) =>
                {
                    if (!GameState.Has("112_mg_rocket_whick_glued"))
                    {
                        if (MG_Tools.MG_Tool_Functions.MeshCast(m_zoneTakeGlue.collider, vec1))
                        {
                            m_whick.transform.position = m_startPos;
                            m_whickGlue.Show();
                            GameState.Set("112_mg_rocket_whick_glued", true);
                            PlaySound("112/112_mg_rockets/wire_to_glue");
                            return true;
                        }
                        return false;
                    }
                    if (!GameState.Has("112_mg_rocket_whick_powdered"))
                    {
                        if (MG_Tools.MG_Tool_Functions.MeshCast(m_zoneGetGunpowder.collider, vec1))
                        {
                            m_whick.transform.position = m_startPos;
                            m_whickPowder.Show();
                            GameState.Set("112_mg_rocket_whick_powdered", true);
                            PlaySound("112/112_mg_rockets/wire_to_powder");
                            return true;
                        }
                        return false;
                    }
                    if (GameState.Has("112_rocket_turbin_solved") && GameState.Has("112_mg_rocket_stabilisators_solved"))
                    {
                        // Final step: sets the wick flag, shows the finished wick and hides the
                        // wick zone so it can't be picked up again. A second later it adds
                        // "112_rocket" and calls OnComplete after the tool-found screen.
                        if (MG_Tools.MG_Tool_Functions.MeshCast(m_zoneRocketBodyNStabilisators.collider, vec1) && GameState.Has("112_mg_rocket_stabilisators_solved"))
                        {
                            GameState.Set("112_mg_rocket_whick_seted", true);
                            PlaySound("112/112_mg_rockets/apply_wire");
                            m_whick.Hide();
                            m_whickGlue.Hide();
                            m_whickPowder.Hide();
                            m_whickSolved.Show();
                            m_whickSolvedShadow.Show();
                            Debug.Log("Win!!!");
                            GenericPanel<MinigamePanel>.Hide();
                            GenericPanel<InventoryPanel>.Show();
                            m_zoneGetWhicke.Hide();
                            AddTimer(1f, (Timer t) =>
                            {
                                ToolFoundScreen.Show(Tools.Add("112_rocket"), (ToolFoundScreen tool) =>
                                {
                                    OnComplete();
                                });
                            });
                            return true;
                        }
                        return false;
                    }
                    return false;
                },
                (Vector2 vec2) =>
                {
                    m_whick.transform.position = m_startPos;
                }
            );
        };
    }

    /// <summary>
    /// Click on the rocket zone. With no body placed it tips that pipe and powder are missing; with
    /// a body but no powder it tips only powder; once both are done it shows nothing.
    /// </summary>
    public void OnRocketMouseClick(MouseResponder mr)
    {
        if (!GameState.Has("112_mg_rocket_body_solved"))
        {
            ShowTip("112_mg_rocket_not_enough_pipe_powder");            
        }
        else if(!GameState.Has("112_mg_rocket_powder_solved"))
        {
            ShowTip("112_mg_rocket_not_enough_powder");
        }
    }

    public override void Start()
    {
        base.Start();

        // This click tip belongs to the table zone, which is hidden once all three tools are
        // applied.
        ShowTipOnClick(m_zoneApplyPowderNRocketParts, "112_mg_rocket_click_on_table_if_rocket_no_ready_yet");
        // Stays false until the composite task completes.
        readyToPlay = false;
        InitialHidengParts();
        InitDragingPart();
        m_zoneRocketBodyNStabilisators.onMouseClick = OnRocketMouseClick;

        GenericPanel<InventoryPanel>.Show();
        GenericPanel<MinigamePanel>.Hide();

        ShowTipOnClick(m_zoneRocketCone, "112_mg_rocket_not_enough_cone");

        // The three apply tasks share the table zone, and all must complete before the composite's
        // onComplete unlocks the game. Each callback plays its sound only when task.complete is
        // false.
        MakeCompositeTask("112_mg_rocket_ready_to_play",
            AddApplyToolTask("104_gunpowder", m_zoneApplyPowderNRocketParts,
                (Task task) => {
                    GameState.Set("112_rocket_applyed_powder", true);
                    if(!task.complete)
                        PlaySound("112/112_mg_rockets/apply_bag");
                    m_powder.Show();
                    m_powderShadow.Show();
            }), AddApplyToolTask("112_rocket_tube", m_zoneApplyPowderNRocketParts,
                (Task task) => {
                    GameState.Set("112_rocket_applyed_parts", true);
                    if (!task.complete)
                        PlaySound("112/112_mg_rockets/join_to_parts");
                    // Applying the tube reveals the loose body for dragging, unless the body is
                    // already placed.
                    if (!GameState.Has("112_mg_rocket_body_solved"))
                    {
                        m_rocketBodyUnsolved.Show();
                        m_rocketBodyUnsolvedShadow.Show();
                    }
            }), AddApplyToolTask("112_rocket_cone", m_zoneApplyPowderNRocketParts,
                (Task task) => {
                    GameState.Set("112_rocket_applyed_parts", true);
                    if (!task.complete)
                        PlaySound("112/112_mg_rockets/join_to_parts");
                    // Applying the cone places it directly, setting the same flag and sprites as
                    // dragging it onto the stand, so the cone drag step is not needed.
                    if (!GameState.Has("112_mg_rocket_cone_solved"))
                    {
                        m_coneInput.Show();
                        m_coneInputShadow.Show();
                        m_zoneRocketCone.Hide();
                        GameState.Set("112_mg_rocket_cone_solved", true);
                        PlaySound("112/112_mg_rockets/place_on_stand");
                    }
            })
        ).onComplete = (Task a) => {
            m_zoneApplyPowderNRocketParts.Hide();
            readyToPlay = true;
            ActivateGame();
        };

    }

    /// <summary>
    /// Sets every progress flag at once, then animates what is left. The cone, body and
    /// stabilisators each slide to their assembled position over 0.3 seconds and swap sprites. The
    /// stabilisator step starts the gunpowder animation, whose onFinish starts the insert
    /// animation. That onFinish shows the finished wick and runs the same win sequence as the
    /// normal path.
    /// </summary>
    public void SkipAnim()
    {
        GameState.Set("112_mg_rocket_cone_solved", true);
        GameState.Set("112_mg_rocket_body_solved", true);
        GameState.Set("112_mg_rocket_stabilisators_solved", true);
        GameState.Set("112_mg_rocket_powder_solved", true);
        GameState.Set("112_rocket_turbin_solved", true);
        GameState.Set("112_mg_rocket_whick_powdered", true);
        GameState.Set("112_mg_rocket_whick_glued", true);
        GameState.Set("112_mg_rocket_whick_seted", true);
        GameState.Set("112_mg_rocket_solved", true);

        m_coneTakeShadow.Hide();
        m_coneTake.RunAction(
        Actions.Sequence.Create(
            Actions.MoveTo.Create(0.3f, m_coneInput.transform.position),
            Actions.CallFunc.Create(() =>
            {
                m_coneTake.Hide();
                m_coneInput.Show();
                m_coneInputShadow.Show();
            })));

        m_rocketBodyUnsolvedShadow.Hide();
        m_rocketBodyUnsolved.RunAction(
        Actions.Sequence.Create(
            Actions.MoveTo.Create(0.3f, m_rocketBodySolved.transform.position),
            Actions.CallFunc.Create(() =>
            {
                m_rocketBodyUnsolved.Hide();
                m_rocketBodySolved.Show();
                m_rocketBodySolvedShadow.Show();
            })));

        m_stabilisatorsUnsolvedShadow.Hide();
        m_stabilisatorsUnsolved.RunAction(
        Actions.Sequence.Create(
            Actions.MoveTo.Create(0.3f, m_stabilisatorsSolved.transform.position),
            Actions.CallFunc.Create(() =>
            {
                m_stabilisatorsSolved.Show();
                m_stabilisatorsUnsolved.Hide();
                m_stabilisatorsSolvedShadow.Show();
                m_scopeShadow.Hide();
                m_scope.Hide();
                m_animGunPowder.ShowAndPlay();
            })));

        // Assigned with =, replacing any handler already set on these sequences.
        m_animGunPowder.onFinish = (a) => 
        {
            m_turbinShadow.Hide();
            m_turbin.Hide();
            m_animInsert.ShowAndPlay();
        };

        m_animInsert.onFinish = (a) => 
        {
            m_whick.Hide();
            m_whickGlue.Hide();
            m_whickPowder.Hide();
            m_whickSolved.Show();
            m_whickSolvedShadow.Show();
            Debug.Log("Win!!!");
            GenericPanel<MinigamePanel>.Hide();
            GenericPanel<InventoryPanel>.Show();
            AddTimer(1f, (Timer t) =>
            {
                ToolFoundScreen.Show(Tools.Add("112_rocket"), (ToolFoundScreen tool) =>
                {
                    OnComplete();
                });
            });
        };
    }

    /// <summary>
    /// Guarded by "112_mg_rocket_solved", so a second skip does nothing.
    /// </summary>
    public override void OnSkip()
    {
        if (!GameState.Has("112_mg_rocket_solved"))
        {
            GameState.Set("112_mg_rocket_solved", true);
            SkipAnim();
        }
    }

    /// <summary>
    /// The three table tasks share one trigger, so a tool that is right for one task counts as
    /// wrong for the other two. For those three tools on the table zone, the task is marked
    /// complete if its toolName equals the active tool, and the base handler is not called either
    /// way. Example: applying "112_rocket_cone" completes only the task whose toolName is
    /// "112_rocket_cone". Any other tool or trigger goes to the base handler.
    /// </summary>
    public override void OnWrongTool(ApplyToolTask task)
    {
        string activeTool = GenericPanel<InventoryPanel>.instance.activeTool.name;
        if (task.trigger == m_zoneApplyPowderNRocketParts)
        {
            if(activeTool == "104_gunpowder" || activeTool == "112_rocket_cone" || activeTool == "112_rocket_tube")
            {
                if (task.toolName == activeTool)
                    task.complete = true;
                return;
            }
        }
        base.OnWrongTool(task);
    }
}
