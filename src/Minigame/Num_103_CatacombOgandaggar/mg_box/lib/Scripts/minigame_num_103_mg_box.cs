/*
 * Runs a two-disc box puzzle. After an item is applied on the star zone, clicking a part zone
 * sends the left or right handle to take or return that part. Clicking a sector drops the held
 * part into the active disc's current left or right slot, and the red button rotates that disc.
 * m_usingCircles selects the active disc in m_circles. When disc 0 fills, WinAnim drops it,
 * activates disc 1 and saves a GameState flag that Start and OnSkip read to resume at disc 1; the
 * scene completes when disc 1 is full.
 */
using UnityEngine;
using System.Collections.Generic;
using MG_Tools;
using Actions;

public class minigame_num_103_mg_box : MinigameScene {

    [SerializeField]
    private ActiveRegion       m_redButton;
    [SerializeField]
    private List<num_mg103_parts>
                               m_parts;

    [SerializeField]
    private ActiveRegion       m_regionSectorLeft;
    [SerializeField]
    private ActiveRegion       m_regionSectorRight;

    [SerializeField]
    private List<ActiveZone>   m_partsZones;
    [SerializeField]
    private num_mg103_handle   m_handleLeft;
    [SerializeField]
    private num_mg103_handle   m_handleRight;
    [SerializeField]
    private num_mg103_circle[] m_circles;



    [SerializeField]
    private CompositionSequence m_animation;

    [SerializeField]
    private ActiveZone         m_zoneBlocker;
    [SerializeField]
    private ActiveZone         m_zoneApplyStar;

    [SerializeField]
    private num_mg103_parts[]  m_hidengParts;

    [SerializeField]
    private ActiveZone[]       m_hidengZones;
    

	public override void Awake()
	{
		base.Awake();

        m_returnLocationID = "103_catacomb";

        // Both handles share the same sound handlers, and OnDropAnim and OnDropBackAnim both play
        // the set-puzzle sound.
        m_handleLeft.OnMove         += OnHandMove;

        m_handleLeft.OnDropBackAnim += OnDropBackHandler;
        m_handleLeft.OnDropAnim     += OnDropBackHandler;
        m_handleLeft.OnTakeAnim     += OnTakeHandler;

        m_handleRight.OnMove        += OnHandMove;

        m_handleRight.OnDropBackAnim  += OnDropBackHandler;
        m_handleRight.OnDropAnim      += OnDropBackHandler;
        m_handleRight.OnTakeAnim      += OnTakeHandler;


        
	}

    void OnHandMove()
    {
        // The movement sound is cut after 0.3 seconds, the same length as a handle's move to a
        // zone.
        PlaySound("103/103_mg_box_metal_hand_moving", false);

        AddTimer(0.3f, t => StopSound("103/103_mg_box_metal_hand_moving"));
    }

    void OnDropBackHandler()
    {
        StopSound("103/103_mg_box_get_puzzle");
        PlaySound("103/103_mg_box_set_puzzle", false);
    }

    void OnTakeHandler()
    {
        StopSound("103/103_mg_box_set_puzzle");
        PlaySound("103/103_mg_box_get_puzzle", false);
    }



    // находит временную зону по индексу part.
    public num_mg103_zone FindeZoneByPartIndex(int tPartSelfIndex)
    {
        // m_partsZones is typed as ActiveZone but iterated as num_mg103_zone, so every entry must
        // be a num_mg103_zone or the loop throws an invalid cast. Returns the first zone whose
        // part has the given selfIndex, or null.
        foreach(num_mg103_zone zone in m_partsZones)
        {
            if(zone.part.selfIndex == tPartSelfIndex)
            {
                return zone;
            }
        }
        return null;
    }

    // анимация для  выигрыша
    bool m_justPlayed = false;
    /// <summary>
    /// Index into m_circles of the disc that the sectors and red button act on: 0 at start, 1 once
    /// the first disc is done or was saved as done.
    /// </summary>
    public int m_usingCircles = 0;
    /// <summary>
    /// Called two seconds after each sector drop. The first time disc 0 is full it saves the flag,
    /// switches to disc 1 and drops disc 0. m_justPlayed keeps this switch from running a second
    /// time.
    /// </summary>
    public void WinAnim()
    {
        

        if(m_circles[0].IsComplete() && !m_justPlayed)
        {
            m_justPlayed =true;
            GameState.Set("103_mg_box_first_circle_complete", true);

            m_circles[1].gameObject.SetActive(true);
            m_usingCircles = 1;
            m_circles[0].FallDownAnim();
            // Part zones stay hidden for two seconds, longer than disc 0's 1.2-second fall (0.7 s
            // spin plus 0.5 s drop).
            foreach (ActiveZone zone in m_partsZones)
            {
                zone.Hide();
            }
            AddTimer(2.0f, timer2 =>
            {
                foreach (ActiveZone zone in m_partsZones)
                {
                    zone.Show();
                }
            });
        }



        // Completes the scene once disc 1 reports every slot filled.
        if(m_circles[1].IsComplete() && m_circles[1].IsComplete())
        {
            OnComplete();
        }
    }

    /// <summary>
    /// Called only when resuming at disc 1. Hides the parts and zones assigned in m_hidengParts and
    /// m_hidengZones.
    /// </summary>
    public void HideCompletedParts()
    {
        foreach(num_mg103_parts part in m_hidengParts)
        {
            part.Hide();
        }
        
        foreach(ActiveZone zone in m_hidengZones)
        {
            zone.Hide();
        }

    }

    


	public override void Start()
	{
		base.Start();

        // Disc 1 starts inactive and the star animation starts stopped, until the apply-tool task
        // callback runs.
        readyToPlay = false;
        m_circles[1].gameObject.SetActive(false);
        m_animation.Stop();
        
        GenericPanel<MinigamePanel>.Hide();
        GenericPanel<InventoryPanel>.Show();
        AddApplyToolTask("101_piece_of_chest", m_zoneApplyStar,  task => {

            readyToPlay = true;
           
            m_zoneApplyStar.Hide();
            m_zoneBlocker.Hide();
            GenericPanel<MinigamePanel>.Show();
            GenericPanel<InventoryPanel>.Hide();
            //если таск уже выполнен, то просто блокируем зону
            
            if(!task.complete)
            {
                m_animation.Play();
                PlaySound("103/103_mg_box_star", false);
            }
            else
            {
                m_animation.StopAndHide();
            }
        }, "103_mg_28_click_on_star_place");



        foreach (num_mg103_zone zone in m_partsZones)
        {
            // Clicks are routed by the zone's group: a left zone drives only the left handle, and
            // a right zone drives only the right one.
            zone.onMouseDown = mr => {

                num_mg103_zone tempPart = mr.GetComponent<num_mg103_zone>();
                //если блок левый
                if(tempPart.blockOrientation == num_mg103_parts.orientation.left)
                {
                    //если рука левая взяла блок
                    if(m_handleLeft.isEngaged)
                    {   
                        //если нажатый блок такой же, что и у руки, то пытаемся отменить взятие и вернуть обратно
                        if(m_handleLeft.takedPart.selfIndex == tempPart.part.selfIndex)
                        {
                            m_handleLeft.TryToDropBack(tempPart);
                        }
                        //если блоки разные, то отменяем взятие и вернуть родной блок.
                        else
                        {
                            // While a part is held, clicking a different zone returns the held
                            // part to its own zone, found by selfIndex; the clicked part is left
                            // alone.
                            m_handleLeft.TryToDropBack(FindeZoneByPartIndex(m_handleLeft.takedPart.selfIndex));
                        }
                    }
                    //если левая рука свободная
                    else
                    {
                        //если нажатый блок свободен и доступен пытаемся захватить
                        if(!tempPart.part.taked && !tempPart.part.used)
                        {
                            m_handleLeft.TryToTakePart(tempPart);
                        }
                        //если нажатый блок свободен но недоступен, то пытаемся вернуть
                        else if(tempPart.part.taked && !tempPart.part.used)
                        {
                            m_handleLeft.TryToDropBack(tempPart);
                        }
                        
                        
                    }
                       
                }
                //если блок правый
                else if(tempPart.blockOrientation == num_mg103_parts.orientation.right)
                {
                    //если правая рука взяла блок
                    if(m_handleRight.isEngaged)
                    {   
                        //если нажатый блок такой же, что и у руки, то пытаемся отменить взятие и вернуть обратно
                        if(m_handleRight.takedPart.selfIndex == tempPart.part.selfIndex)
                        {
                            m_handleRight.TryToDropBack(tempPart);
                        }
                        //если блоки разные, то отменяем взятие и вернуть родной блок.
                        else
                        {
                            
                            m_handleRight.TryToDropBack(FindeZoneByPartIndex(m_handleRight.takedPart.selfIndex));
                        }
                    }

                    //если правая рука свободная
                    else if(!tempPart.part.taked && !tempPart.part.used)
                        {
                            m_handleRight.TryToTakePart(tempPart);
                        }
                        //если нажатый блок свободен но недоступен, то пытаемся вернуть
                        else if(tempPart.part.taked && !tempPart.part.used)
                        {
                            m_handleRight.TryToDropBack(tempPart);
                        }

                    
                }
            };
        }



        // Drops the held part only if its selfIndex matches the active disc's current left slot.
        // WinAnim runs two seconds later. The slot's Show, which marks it complete, runs about 0.9
        // s into the handle's drop: 0.3 s move, 0.3 s turn, 0.3 s hook out.
        m_regionSectorLeft.onMouseDown = mr => {

            print("dfdfdf");
            if(m_handleLeft.isEngaged)
            {   
                if(m_handleLeft.takedPart.selfIndex == m_circles[m_usingCircles].GetLeftPart().selfIndex)
                {
                    m_handleLeft.TryToDropPart(m_circles[m_usingCircles].GetLeftPart());
                    

                    AddTimer(2.0f, timer =>
                    {
                        WinAnim();
                    });

                }
                else
                {
                    print(m_handleLeft.isEngaged + " "+ m_handleLeft.takedPart.selfIndex + " "+ m_circles[m_usingCircles].GetLeftPart().selfIndex);
                }

            }
        };

        // Mirrors the left sector, using the right handle and the disc's current right slot.
        m_regionSectorRight.onMouseDown = mr => {

            print("dfdfdf");
            if(m_handleRight.isEngaged)
            {   
                if(m_handleRight.takedPart.selfIndex == m_circles[m_usingCircles].GetRightPart().selfIndex)
                {
                    m_handleRight.TryToDropPart(m_circles[m_usingCircles].GetRightPart());
                    

                    AddTimer(2.0f, timer =>
                        {
                            WinAnim();
                        });

                }
                else
                {
                    print(m_handleRight.isEngaged + " "+ m_handleRight.takedPart.selfIndex + " "+ m_circles[m_usingCircles].GetRightPart().selfIndex);
                }

            }
        };

        // Rotating changes which slots GetLeftPart and GetRightPart return on the active disc.
        m_redButton.onMouseDown = a =>
        {
            m_circles[m_usingCircles].Rotate();
            PlaySound("103/103_mg_box_red_button_click", false);
        };

        //проверка на используемый диск и скрытые части из-за заполненного первого диска.

        if(GameState.Has("103_mg_box_first_circle_complete"))
        {
            // Resumes at disc 1: disc 0 is deactivated without its fall animation, and the
            // completed parts are hidden.
            m_circles[1].gameObject.SetActive(true);
            m_usingCircles = 1;
            m_circles[0].gameObject.SetActive(false);
            HideCompletedParts();
        }
	}


    /// <summary>
    /// Branches on the saved flag. From disc 0, parts fly into disc 0, and after 1 s the switch to
    /// disc 1 happens as in WinAnim, with only left-group zones hidden. After 1.5 s more, parts fly
    /// into disc 1, and base.OnSkip runs 1 s after that, 3.5 s in all. From disc 1, only the last
    /// two steps run.
    /// </summary>
    public override void OnSkip()
    {
        //если это был первый (нулевой) круг
        if(!GameState.Has("103_mg_box_first_circle_complete"))
        {
            foreach(num_mg103_parts part in m_parts)
            {
                // Each part moves in 0.6 s to the slot with the same selfIndex, so the 1-second
                // timer outlasts the move.
                part.SkipAnim(m_circles[0]);
            }
            AddTimer(1.0f, timer =>

            {
                GameState.Set("103_mg_box_first_circle_complete", true);

                m_circles[1].gameObject.SetActive(true);
                m_usingCircles = 1;
                m_circles[0].FallDownAnim();

                foreach(ActiveZone zone in m_partsZones)
                {
                    // The explicit cast also requires these entries to be num_mg103_zone.
                    if(((num_mg103_zone)(zone)).blockOrientation == num_mg103_parts.orientation.left)
                        zone.Hide();
                }
                AddTimer(1.5f, timer2 => {
                    foreach(num_mg103_parts part in m_parts)
                    {
                        part.SkipAnim(m_circles[1]);
                    }
                    AddTimer(1.0f, timer3 => {

                        base.OnSkip();
                    });
                });

            });
        }
        //если это был второй (первый) круг
        else
        {
            foreach(num_mg103_parts part in m_parts)
            {
                part.SkipAnim(m_circles[1]);
            }

            AddTimer(1.0f, timer => {
                base.OnSkip();
            });
        }
    }




}
