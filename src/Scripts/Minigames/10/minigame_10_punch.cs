/*
 * Runs a ticket-punching puzzle in which the player moves token items from a 2 by 5 side grid into
 * a 10 by 6 main grid, and the puzzle is won when every entry in m_winInfo finds a token whose
 * UserInfo equals its name at its position. Start builds both grids from hard-coded cell tables
 * and chains the ticket and token apply-tool tasks into a composite task. That task unlocks play
 * only when the ticket-viewed flag is set. StartGame refills the grids and places every token back
 * on its start cell; OnChangeCell records moved tokens on a stack that RevertStep unwinds one
 * token at a time. Winning or skipping sets the completion flag and grants the used-ticket tool
 * before OnComplete is invoked.
 */
using System.Collections;
using System.Collections.Generic;
using MGFramework.Labyrinth;
using UnityEngine;
using MGFramework;
using MGFramework.Tasks;
using System;
using MGFramework.Actions;

public class minigame_10_punch : MinigameScene
{
    /// <summary>
    /// Set once the puzzle is won or skipped; the win handler checks it so the reward sequence
    /// cannot run twice.
    /// </summary>
    const string GS_MG_PUNCH_COMPLETE = "10_mg_punch_done";
    /// <summary>
    /// Gates play: without this flag the card and apply zones are not shown in Start, and finishing
    /// both apply tasks only shows a tip.
    /// </summary>
    const string GS_TICKED_VIEWED = "11_ticked_viewed";

    /// <summary>
    /// Tool identifiers passed to the two apply-tool tasks; T_USED_TICKET is the tool granted on
    /// completion.
    /// </summary>
    const string T_TOKENS = "11_punch";
    const string T_TICKET = "11_ticket";
    const string T_USED_TICKET = "10_used_ticket";

    /// <summary>
    /// Location the minigame returns to, assigned to m_returnLocationID in Awake.
    /// </summary>
    const string LVL_10_STATION = "10_station";

    const string TIP_TOKENS = "10_mg_punch_tokens";
    const string TIP_TICKET = "10_mg_punch_ticket";
    const string TIP_TICKET_NV = "10_mg_punch_ticket_not_viewed";

    /// <summary>
    /// The reset zone undoes one move, the punch zone restarts the whole board, and the card zone
    /// opens the solution card.
    /// </summary>
    [SerializeField] ActiveZone m_zoneReset;
    [SerializeField] ActiveZone m_zonePunch;
    [SerializeField] ActiveZone m_zoneApplyTicket;
    [SerializeField] ActiveZone m_zoneApplyTokens;
    [SerializeField] ActiveZone m_zoneCard;

    [SerializeField] Sprite m_layerCard;

    [SerializeField] Sprite m_layerSolution;

    [SerializeField] Sprite m_layerGrid;

    [SerializeField] Sprite m_layerSolutionCard;

    /// <summary>
    /// Main board of 10 columns by 6 rows, matching the 60 cells in Start, whose labels run from "
    /// 0:0 " to " 9:5 " with the column changing fastest.
    /// </summary>
    MGFramework.Labyrinth.Grid m_grid = new MGFramework.Labyrinth.Grid(10, 6);
    /// <summary>
    /// Side board of 2 columns by 5 rows holding the tokens' start cells; its 10 cells come from
    /// cells2 in Start.
    /// </summary>
    MGFramework.Labyrinth.Grid m_leftGrid = new MGFramework.Labyrinth.Grid(2, 5);

    /// <summary>
    /// Undo history for RevertStep; each token appears at most once, because OnChangeCell skips
    /// tokens already on it.
    /// </summary>
    Stack<Item> m_movedItems = new Stack<Item>();

    /// <summary>
    /// One required placement: Name must equal a token's UserInfo, and XPosition and YPosition
    /// index m_grid.Array, so they must lie within 0 to 9 and 0 to 5.
    /// </summary>
    [Serializable]
    class TokenInfo
    {
        public string Name;
        public int XPosition;
        public int YPosition;
    }

    [SerializeField] List<TokenInfo> m_winInfo;

    /// <summary>
    /// Token items; indices 5, 7 and 9 stay hidden until the token tool is applied.
    /// </summary>
    [SerializeField] List<Item> m_items;

    #region Duplicate methods
    public override void Awake()
    {
        base.Awake();

        // Only the reset and punch zones get the animated hand cursor.
        m_zoneReset.cursor = Cursor.Type.HandAnimated;
        m_zonePunch.cursor = Cursor.Type.HandAnimated;

        m_returnLocationID = LVL_10_STATION;

        // Everything interactive starts hidden or disabled; Start and the task callbacks reveal it
        // step by step.
        m_zoneReset.Hide();
        m_zonePunch.Hide();
        m_zoneCard.Hide();

        m_items[5].Hide();
        m_items[7].Hide();
        m_items[9].Hide();
        m_layerSolution.Hide();

        DeactivateTokens();

        m_layerCard.Hide();
    }

    public override void Start()
    {
        base.Start();

        InventoryPanel.Show();
        MinigamePanel.Hide();

        // Input stays off until the composite task completes with the ticket-viewed flag set.
        readyToPlay = false;

        // The card and the apply targets appear only after the ticket has been viewed elsewhere.
        if (GameState.Has(GS_TICKED_VIEWED))
        {
            m_zoneCard.Show();
            m_layerSolution.Show();
            m_zoneApplyTicket.Show();
            m_zoneApplyTokens.Show();
        }

        // The callbacks below run both when a tool is applied now and when a task is already
        // complete, which task.complete tells apart.
        CompositeTask ct = MakeCompositeTask("10_mg_composter_ct",
        AddApplyToolTask(T_TICKET, m_zoneApplyTicket, (task) =>
        {
            m_zoneApplyTicket.Hide();
            m_layerCard.Show();

            // A fresh application plays a sound and slides the grid layer into place over 0.5
            // seconds; an already complete task places it at the same position at once.
            if (!task.complete)
            {
                PlaySound("10/mg_punch/popup");
                m_layerGrid.RunAction(MGFramework.Actions.MoveTo.Create(0.5f, new Vector3(1313f, 539f, -102f)));
            }
            else
            {
                m_layerGrid.transform.position = new Vector3(1313f, 539f, -102f);
            }
        }, TIP_TICKET),
        AddApplyToolTask(T_TOKENS, m_zoneApplyTokens, (task) =>
        {
            // Applying the tokens reveals the three hidden items, but they stay disabled until the
            // composite task's onComplete enables them.
            m_zoneApplyTokens.Hide();
            m_items[5].Show();
            m_items[7].Show();
            m_items[9].Show();

            DeactivateTokens();

            if (!task.complete)
            {
                PlaySound("10/mg_punch/insert");
            }
        }, TIP_TOKENS));

        // Runs once both the ticket and token tasks are done; it swaps the inventory panel for the
        // minigame panel and enables the tokens only if the ticket was viewed.
        ct.onComplete = (task) =>
          {
              if (GameState.Has(GS_TICKED_VIEWED))
              {
                  ActiveteTokens();
                  m_zoneReset.Show();
                  m_zonePunch.Show();

                  InventoryPanel.Hide();
                  MinigamePanel.Show();

                  readyToPlay = true;
              }
              else
              {
                  ShowTip(TIP_TICKET_NV);
              }
          };

        // Each cell gets four Beside flags and a " x:y " label; listed row by row, so list index =
        // y * 10 + x, for example " 3:2 " is entry 23.
        List<Cell> cells = new List<Cell>
        {
            new Cell
            {
                Beside = new bool[4] {false, false, true, false},
                m_userInfo = " 0:0 "
            },
            new Cell
            {
                Beside = new bool[4] {true, false, true, true},
                m_userInfo = " 1:0 "

            },
            new Cell
            {
                Beside = new bool[4] {true, false, true, false},
                m_userInfo = " 2:0 "
            },
            new Cell
            {
                Beside = new bool[4] {true, false, true, true},
                m_userInfo = " 3:0 "
            },
            new Cell
            {
                Beside = new bool[4] {true, false, true, true},
                m_userInfo = " 4:0 "
            },
            new Cell
            {
                Beside = new bool[4] {true, false, true, false},
                m_userInfo = " 5:0 "
            },
            new Cell
            {
                Beside = new bool[4] {true, false, true, false},
                m_userInfo =  " 6:0 "
            },
            new Cell
            {
                Beside = new bool[4] {true, false, true, false},
                m_userInfo = " 7:0 "
            },
            new Cell
            {
                Beside = new bool[4] {true, false, true, false},
                m_userInfo = " 8:0 "
            },
            new Cell
            {
                Beside = new bool[4] {true, false, false, true},
                m_userInfo = " 9:0 "
            },
            new Cell
            {
                Beside = new bool[4] {false, false, true, false},
                m_userInfo = " 0:1 "
            },
            new Cell
            {
                Beside = new bool[4] {true, true, false, false},
                m_userInfo = " 1:1 "
            },

            new Cell
            {
                Beside = new bool[4] {false, false, false, true},
                m_userInfo = " 2:1 "
            },
            new Cell
            {
                Beside = new bool[4] {false, true, false, true},
                m_userInfo = " 3:1 "
            },
            new Cell
            {
                Beside = new bool[4] {false, true, true, false},
                m_userInfo = " 4:1 "
            },
            new Cell
            {
                Beside = new bool[4] {true, false, true, false},
                m_userInfo = " 5:1 "
            },
            new Cell
            {
                Beside = new bool[4] {true, false, false, true},
                m_userInfo = " 6:1 "
            },
            new Cell
            {
                Beside = new bool[4] {false, false, true, true},
                m_userInfo = " 7:1 "
            },
            new Cell
            {
                Beside = new bool[4] {true, false, false, false},
                m_userInfo = " 8:1 "
            },
            new Cell
            {
                Beside = new bool[4] {false, true, false, true},
                m_userInfo = " 9:1 "
            },
            new Cell
            {
                Beside = new bool[4] {false, false, true, true},
                m_userInfo = " 0:2 "
            },
            new Cell
            {
                Beside = new bool[4] {true, false, true, false},
                m_userInfo = " 1:2 "
            },
            new Cell
            {
                Beside = new bool[4] {true, true, false, true},
                m_userInfo = " 2:2 "
            },
            new Cell
            {
                Beside = new bool[4] {false, true, true, true},
                m_userInfo = " 3:2 "
            },
            new Cell
            {
                Beside = new bool[4] {true, false, true, false},
                m_userInfo = " 4:2 "
            },
            new Cell
            {
                Beside = new bool[4] {true, false, false, true},
                m_userInfo = " 5:2 "
            },
            new Cell
            {
                Beside = new bool[4] {false, true, false, true},
                m_userInfo = " 6:2 "
            },
            new Cell
            {
                Beside = new bool[4] {false, true, true, false},
                m_userInfo = " 7:2 "
            },
            new Cell
            {
                Beside = new bool[4] {true, false, true, false},
                m_userInfo = " 8:2 "
            },
            new Cell
            {
                Beside = new bool[4] {true, true, false, false},
                m_userInfo = " 9:2 "
            },
            new Cell
            {
                Beside = new bool[4] {false, true, false, true},
                m_userInfo = " 0:3 "
            },
            new Cell
            {
                Beside = new bool[4] {false, false, false, true},
                m_userInfo = " 1:3 "
            },
            new Cell
            {
                Beside = new bool[4] {false, true, false, true},
                m_userInfo = " 2:3 "
            },
            new Cell
            {
                Beside = new bool[4] {false, true, false, true},
                m_userInfo = " 3:3 "
            },
            new Cell
            {
                Beside = new bool[4] {false, false, false, true},
                m_userInfo = " 4:3 "
            },
            new Cell
            {
                Beside = new bool[4] {false, true, false, true},
                m_userInfo = " 5:3 "
            },
            new Cell
            {
                Beside = new bool[4] {false, true, true, false},
                m_userInfo = " 6:3 "
            },
            new Cell
            {
                Beside = new bool[4] {true, false, true, false},
                m_userInfo = " 7:3 "
            },
            new Cell
            {
                Beside = new bool[4] {true, false, false, true},
                m_userInfo = " 8:3 "
            },
            new Cell
            {
                Beside = new bool[4] {false, false, false, true},
                m_userInfo = " 9:3 "
            },
            new Cell
            {
                Beside = new bool[4] {false, true, false, true},
                m_userInfo = " 0:4 "
            },
            new Cell
            {
                Beside = new bool[4] {false, true, false, true},
                m_userInfo = " 1:4 "
            },
            new Cell
            {
                Beside = new bool[4] {false, true, false, true},
                m_userInfo = " 2:4 "
            },
            new Cell
            {
                Beside = new bool[4] {false, true, false, true},
                m_userInfo = " 3:4 "
            },
            new Cell
            {
                Beside = new bool[4] {false, true, false, true},
                m_userInfo = " 4:4 "
            },
            new Cell
            {
                Beside = new bool[4] {false, true, true, false},
                m_userInfo = " 5:4 "
            },
            new Cell
            {
                Beside = new bool[4] {true, false, true, false},
                m_userInfo = " 6:4 "
            },
            new Cell
            {
                Beside = new bool[4] {true, false, false, true},
                m_userInfo = " 7:4 "
            },
            new Cell
            {
                Beside = new bool[4] {false, true, false, true},
                m_userInfo = " 8:4 "
            },
            new Cell
            {
                Beside = new bool[4] {false, true, false, true},
                m_userInfo = " 9:4 "
            },
            new Cell
            {
                Beside = new bool[4] {false, true, true, false},
                m_userInfo = " 0:5 "
            },
            new Cell
            {
                Beside = new bool[4] {true, true, false, false},
                m_userInfo = " 1:5 "
            },
            new Cell
            {
                Beside = new bool[4] {false, true, true, false},
                m_userInfo = " 2:5 "
            },
            new Cell
            {
                Beside = new bool[4] {true, true, false, false},
                m_userInfo = " 3:5 "
            },
            new Cell
            {
                Beside = new bool[4] {false, true, true, false},
                m_userInfo = " 4:5 "
            },
            new Cell
            {
                Beside = new bool[4] {true, false, true, false},
                m_userInfo = " 5:5 "
            },
            new Cell
            {
                Beside = new bool[4] {true, false, true, false},
                m_userInfo = " 6:5 "

            },
            new Cell
            {
                Beside = new bool[4] {true, true, false, false},
                m_userInfo = " 7:5 "
            },
            new Cell
            {
                Beside = new bool[4] {false, true, true, false},
                m_userInfo = " 8:5 "
            },
            new Cell
            {
                Beside = new bool[4] {true, true, false, false},
                m_userInfo = " 9:5 "
            }
        };
        // Side board cells, unlabelled; StartGame overwrites the fifth entry's flags at Array[1,
        // 2] anyway when it bridges the boards.
        List<Cell> cells2 = new List<Cell>
        {
            new Cell
            {
                Beside = new bool[4] {false, false, false, true},
            },
            new Cell
            {
                Beside = new bool[4] {false, false, false, true},
            },
            new Cell
            {
                Beside = new bool[4] {false, true, false, true},
            },
            new Cell
            {
                Beside = new bool[4] {false, true, false, true},
            },
            new Cell
            {
                Beside = new bool[4] {false, true, true, true},
            },
            new Cell
            {
                Beside = new bool[4] {true, true, true, true},
            },
            new Cell
            {
                Beside = new bool[4] {false, true, false, true},
            },
            new Cell
            {
                Beside = new bool[4] {false, true, false, true},
            },
            new Cell
            {
                Beside = new bool[4] {false, true, false, true},
            },
            new Cell
            {
                Beside = new bool[4] {false, true, false, true},
            }
        };

        // The punch zone below rebuilds the board from these same two lists.
        StartGame(cells, cells2);

        // Each click undoes the most recently recorded token; with an empty history it does
        // nothing.
        m_zoneReset.onMouseClick = (responder) =>
        {
            RevertStep();
        };

        m_zonePunch.onMouseClick = (responder) =>
        {
            StartGame(cells, cells2);
        };

        // Added with += while the other zones use =, so this handler adds to any handler already
        // set on the card zone.
        m_zoneCard.onMouseClick += (responder) =>
        {
            PlaySound("10/mg_punch/view");

            ShowPostCard(m_layerSolutionCard);
        };
    }

    /// <summary>
    /// Skipping grants the same flag and tool as winning but without the flashing tokens or the
    /// 2-second delay.
    /// </summary>
    public override void OnSkip()
    {
        ShowTip("10_mg_punch_complete");
        GameState.Set(GS_MG_PUNCH_COMPLETE, true);

        ToolFoundScreen.Show(Tools.Add(T_USED_TICKET), (screen) => { Invoke("OnComplete", 1.0f); });
    }
    #endregion

    void ResetTokens()
    {
        foreach (Item i in m_items)
        {
            i.Reset();
        }
    }

    /// <summary>
    /// Restores the board: resets and re-places every token on its side-board start cell, clears
    /// both grids, refills them, and then rebuilds the link between the boards.
    /// </summary>
    void StartGame(List<Cell> cells, List<Cell> cells2)
    {
        PlaySound("10/mg_punch/reset");

        ResetTokens();

        m_leftGrid.ClearItemsInCells();
        m_grid.ClearItemsInCells();

        // Cells are laid out from a screen origin with a 105 by 105 step; the side board starts
        // left of and above the main board.
        m_grid.FillGrid(cells, new Vector2(650, 860), new Vector2(105, 105));
        m_leftGrid.FillGrid(cells2, new Vector2(330, 965), new Vector2(105, 105));

        foreach (Item i in m_items)
        {
            // startPosition indexes the side board, so it must lie within 2 by 5.
            i.Cell = m_leftGrid.Array[i.startPosition.x, i.startPosition.y];
            i.layer.material.SetFloat("_Shininess", 0);
            // Handlers are added on every call, including each punch-zone restart.
            i.onChangeCell += OnChangeCell;
            // On release, the token shines if it sits on the win position for its name, then the
            // board is checked for a full win.
            i.onMouseUp += (item1) =>
            {
                // The loop ends with shininess 1 on the first matching entry and breaks; every
                // non-matching entry resets it to 0. For example, a token on the right cell ends
                // at 1 even if earlier entries set 0, and a token matching no entry ends at 0.
                foreach (TokenInfo info in m_winInfo)
                {
                    if (m_grid.Array[info.XPosition, info.YPosition] == item1.Cell
                     && info.Name == item1.UserInfo)
                    {
                        item1.layer.material.SetFloat("_Shininess", 1);
                        break;
                    }
                    else
                    {
                        item1.layer.material.SetFloat("_Shininess", 0);
                    }
                }

                // The flag check stops a second win from replaying the reward after the puzzle is
                // already complete.
                if (IsWin() && !GameState.Has(GS_MG_PUNCH_COMPLETE))
                {
                    ShowTip("10_mg_punch_complete");
                    GameState.Set(GS_MG_PUNCH_COMPLETE, true);

                    // The input blocker, disabled return button and hidden portal keep the player
                    // from leaving or moving tokens during the celebration.
                    m_inputBlocker.Show();
                    IngamePanel.instance.returnButton.Disable();
                    m_returnPortal.Hide();

                    foreach (Item i1 in m_items)
                    {
                        // Each token fades between illumination 0 and 1 in 0.5-second halves,
                        // three times, about 3 seconds in all.
                        i1.layer.RunAction(Repeat.Create(Sequence.Create(IlluminateTo.Create(0.5f, 0.0f), IlluminateTo.Create(0.5f, 1.0f)), 3));
                    }

                    // After 2 seconds input is released and the used-ticket tool is shown;
                    // OnComplete is invoked 1 second after that screen's callback.
                    AddTimer(2.0f, (timer) =>
                    {
                        m_inputBlocker.Hide();

                        MinigamePanel.Hide();
                        InventoryPanel.Show();

                        ToolFoundScreen.Show(Tools.Add(T_USED_TICKET), (screen) => { Invoke("OnComplete", 1.0f); });
                    });
                }
            };
        }

        // These lines connect side cell (1, 2) and main cell (0, 1) both ways, the only path
        // between the boards. They run after FillGrid on each start, so the link is applied to the
        // grids as just filled.
        m_leftGrid.Array[1, 2].Beside = new bool[] { true, true, true, true };
        m_leftGrid.Array[1, 2].Right = m_grid.Array[0, 1];
        m_grid.Array[0, 1].Beside = new bool[] { true, false, true, false };
        m_grid.Array[0, 1].Left = m_leftGrid.Array[1, 2];
    }

    /// <summary>
    /// Records only a token's first move since it was last popped, so undo returns tokens in
    /// reverse order of their first move. For example, moving A, then B, then A again leaves the
    /// stack as A, B, and the first undo returns B.
    /// </summary>
    void OnChangeCell(Item item)
    {
        if (!m_movedItems.Contains(item))
        {
            m_movedItems.Push(item);
        }
    }

    void RevertStep()
    {
        if (m_movedItems.Count > 0)
        {
            Item i = m_movedItems.Pop();

            // The old cell's Item is cleared before the token is reassigned, so that cell does not
            // keep pointing at the token.
            i.Cell.Item = null;
            i.Reset();
            i.Cell = m_leftGrid.Array[i.startPosition.x, i.startPosition.y];
            // A returned token is no longer on a win cell, so its highlight is cleared.
            i.layer.material.SetFloat("_Shininess", 0);
        }
    }

    /// <summary>
    /// Every win entry must be satisfied; with an empty m_winInfo the result is true.
    /// </summary>
    bool IsWin()
    {
        foreach (TokenInfo info in m_winInfo)
        {
            if (!IsValidToken(info.Name, info.XPosition, info.YPosition))
            {
                return false;
            }
        }

        return true;
    }

    void ActiveteTokens()
    {
        foreach (Item i in m_items)
        {
            i.Enabled = true;
        }
    }

    void DeactivateTokens()
    {
        foreach (Item i in m_items)
        {
            i.Enabled = false;
        }
    }

    /// <summary>
    /// True only when the main-board cell holds an Item whose UserInfo equals tokenName; an empty
    /// cell or an occupant that is not an Item gives false.
    /// </summary>
    bool IsValidToken(string tokenName, int xPosition, int yPosition)
    {
        if (m_grid.Array[xPosition, yPosition].Item == null)
        {
            return false;
        }
        if (m_grid.Array[xPosition, yPosition].Item as Item != null)
        {
            return (m_grid.Array[xPosition, yPosition].Item as Item).UserInfo == tokenName;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Adds no behaviour of its own beyond the base class.
    /// </summary>
    public override void OnLeave()
    {
        base.OnLeave();
    }
}
