/*
 * Runs the clock zoom puzzle. Applying the clock key starts the clock; after that the player drags
 * the minute hand around its centre and the hour hand follows. GetAngle turns the mouse position
 * into an angle about m_centerPos, and GetClockAngle snaps that angle to 6-degree steps. Each full
 * turn of the minute hand moves m_hour by one. On release, three minute/hour angle pairs are
 * accepted, each only if its meal scene has been viewed; a match stores the time in
 * GS_CURRENT_TIME, updates the hint flags and closes the zoom. DoUpdate ticks the second hand once
 * GS_CLOCK_RUNED is set.
 */
using System;
using UnityEngine;

public class Scene_31_zoom_clock : ZoomSceneTall
{
    const string GS_SUPPER_VIEWED = "31_supper_viewed";
    const string GS_BREKKER_VIEWED = "31_brekker_viewed";
    const string GS_LUNCH_VIEWED = "31_lunch_viewed";
    const string GS_CLOCK_RUNED = "31_clock_runed";
    const string GS_CURRENT_TIME = "31_current_time";
    const string GS_CLOCK_IN_SUPPER = "31_clock_in_supper";
    const string GS_CLOCK_IN_BREKKER = "31_clock_in_brekker";
    const string GS_CLOCK_IN_LUNCH = "31_clock_in_lunch";
    
    const string T_BANANA = "31_banana";
    const string T_PENNANT = "31_pennant";
    const string T_CHAMPAGNE = "31_champagne";
    const string T_KEYS = "31_key_to_the_clock";
    [SerializeField]
    ActiveZone m_zoneApplyKeys;
    [SerializeField]
    Sprite m_layerArrowMinutes;
    [SerializeField]
    Sprite m_layerArrowHours;
    [SerializeField]
    Sprite m_layerArrowSceond;
    [SerializeField]
    CompositionSequence m_animationInsert;

    /// <summary>
    /// Minimum change in degrees of the minute hand between the last two drag frames before the
    /// rotation sound may start.
    /// </summary>
    const float m_interval = 1;
    float m_oldAngle;
    float m_curentAngle;
    float m_a;
    float m_time;
    /// <summary>
    /// Count of minute-hand turns. It changes only when a drag wraps past the 0/360 boundary, and
    /// it can go negative when the hand is turned backwards.
    /// </summary>
    int m_hour;
    [SerializeField]
    Vector2 m_centerPos = Vector2.zero;

     public override void Awake()
    {
        base.Awake();
        m_animationInsert.StopAndHide();
        
    }
     public override void Start()
     {
         base.Start();
         GlobalHint.RegisterMiniQuestInfo(name, m_layerArrowMinutes.name, "31_clock_brekker_ready_to_hint", true);
         GlobalHint.RegisterMiniQuestInfo(name, m_layerArrowMinutes.name, "31_clock_lunch_ready_to_hint", true);
         GlobalHint.RegisterMiniQuestInfo(name, m_layerArrowMinutes.name, "31_clock_supper_ready_to_hint", true);
         // The callback branches on task.complete. The first branch plays the key insertion; the
         // other branch reaches the same running state without the animation.
         AddApplyToolTask(T_KEYS, m_zoneApplyKeys,task =>
             {
                 m_zoneApplyKeys.Hide();
                 if(!task.complete)
                 {
                     PlaySound(S_KEY_INSERTING);
                     m_animationInsert.ShowAndPlay();
                     // Dragging and the second-hand tick both wait for the insertion animation to
                     // finish, because GS_CLOCK_RUNED is set only when it ends.
                     m_animationInsert.onFinish = sequence =>
                         {
                             PlaySound(S_CLOCK_IDLE, true);
                             PlayGame();
                             GameState.Set(GS_CLOCK_RUNED, true);
                         };
                 }
                 else
                 {
                     PlaySound(S_CLOCK_IDLE, true);
                     if(!GameState.Has(GS_CLOCK_RUNED))
                         GameState.Set(GS_CLOCK_RUNED, true);
                     m_animationInsert.Show();
                     m_animationInsert.Rewind();
                     PlayGame();
                 }
                 
             }, "31_clock_key");
    }
    void PlayGame()
    {
        // Enables dragging of the minute hand. The handler stays attached until a correct time is
        // set, at which point onMouseDown is cleared.
        m_layerArrowMinutes.cursor = Cursor.Type.HandAnimated;
        m_layerArrowMinutes.onMouseDown += OnArrowMinutesClick;
    }

    void OnArrowMinutesClick(MouseResponder m)
    {
        // Shared by both drag callbacks of this one press. It is non-null while the rotation sound
        // plays, so only one copy plays at a time.
        AudioItem sound = null;
        App.TrackMouse(v1=>                
        {
            // The sound starts only when the previous frame moved the hand by more than m_interval
            // degrees, so a hand held still stays silent.
            if(sound == null && Mathf.Abs(m_oldAngle - m_curentAngle) > m_interval)
            {
                sound = PlaySound("31/rotate_arow", false);
                sound.onFinish += item => sound = null;
            }
            // The angle is snapped and then truncated to whole degrees. The release checks compare
            // these values exactly.
            float a = GetClockAngle(GetAngle(v1));
            m_layerArrowMinutes.transform.eulerAngles = new Vector3(0, 0, (int)a);
            m_oldAngle = m_curentAngle;
            m_curentAngle = m_layerArrowMinutes.transform.eulerAngles.z;

            // A jump of more than 300 degrees between frames means the hand crossed the 0/360
            // boundary. Going from 354 to 0 counts one turn forward; going from 0 to 354 counts
            // one turn back.
            if (Mathf.Abs(m_oldAngle - m_curentAngle) > 300 &&  m_oldAngle> m_curentAngle)
            {
                m_hour += 1;
            }
            else if(Mathf.Abs(m_oldAngle - m_curentAngle) > 300 && m_oldAngle < m_curentAngle)
            {
                m_hour -= 1;
            }
            // The hour hand moves 30 degrees per counted turn plus one twelfth of the minute
            // angle. With m_hour 2 and the minute hand at 120, it sits at 60 + 10 = 70.
            m_layerArrowHours.transform.eulerAngles = new Vector3(0, 0, m_hour*30 + m_layerArrowMinutes.transform.eulerAngles.z*30/360);            

        }, a=>
              {
                  StopSound("31/rotate_arow");
                  // Clearing the shared reference lets the next press start its sound again.
                  sound = null; 
                  // Each accepted time needs an exact minute angle, an exact truncated hour angle
                  // and the matching viewed flag. Any other combination leaves the puzzle active.
                  if((int)m_layerArrowMinutes.transform.eulerAngles.z ==120)
                  {
                      // 160 is reached with m_hour 5: 150 + 120*30/360 = 160.
                      if ((int)m_layerArrowHours.transform.eulerAngles.z == 160 && GameState.Has(GS_SUPPER_VIEWED))
                      {
                          // The stored value is the flag name itself, which the lift zoom switches
                          // on to decide which item to reveal.
                          GameState.Set(GS_CURRENT_TIME, GS_CLOCK_IN_SUPPER);
                          m_layerArrowMinutes.cursor = Cursor.Type.Default;
                          // Clearing the handler ends the puzzle, so the hand can no longer be
                          // dragged.
                          m_layerArrowMinutes.onMouseDown = null;
                          GameState.Set("31_clock_supper_ready_to_hint", false);
                          GameState.Set(GS_CLOCK_IN_SUPPER, true);
                          // After a correct time, hints for the other times are turned back on
                          // only for items not yet held whose part of the lift has been viewed.
                          if(!Tools.Have(T_CHAMPAGNE))
                            GameState.Set("31_champage_ready_to_hint", true);
                          if (!Tools.Have(T_PENNANT) && GameState.Has(GS_LUNCH_VIEWED))
                              GameState.Set("31_clock_lunch_ready_to_hint",true);
                          if (!Tools.Have(T_BANANA) && GameState.Has(GS_BREKKER_VIEWED))
                              GameState.Set("31_clock_brekker_ready_to_hint",true);
                          CloseAt(.5f);
                      }
                      
                  }
                  if ((int)m_layerArrowMinutes.transform.eulerAngles.z == 90)
                  {
                      // 97 comes from m_hour 3: 90 + 90*30/360 = 97.5, truncated to 97.
                      if ((int)m_layerArrowHours.transform.eulerAngles.z == 97 && GameState.Has(GS_BREKKER_VIEWED))
                      {
                          m_layerArrowMinutes.cursor = Cursor.Type.Default;
                          m_layerArrowMinutes.onMouseDown = null;
                          GameState.Set(GS_CURRENT_TIME, GS_CLOCK_IN_BREKKER);
                          GameState.Set("31_clock_brekker_ready_to_hint", false);
                          if(!Tools.Have(T_BANANA))
                          GameState.Set("31_banana_ready_to_hint", true);
                          GameState.Set("31_banana_ready_to_hint", true);
                          GameState.Set(GS_CLOCK_IN_BREKKER, true);
                          if (!Tools.Have(T_PENNANT) && GameState.Has(GS_LUNCH_VIEWED))
                              GameState.Set("31_clock_lunch_ready_to_hint", true);
                          if (!Tools.Have(T_CHAMPAGNE) && GameState.Has(GS_SUPPER_VIEWED))
                              GameState.Set("31_clock_supper_ready_to_hint", true);
                          CloseAt(.5f);
                      }
                      
                  }
                  if ((int)m_layerArrowMinutes.transform.eulerAngles.z == 210)
                  {
                      // 317 comes from m_hour 10: 300 + 210*30/360 = 317.5, truncated to 317.
                      if ((int)m_layerArrowHours.transform.eulerAngles.z == 317 && GameState.Has(GS_LUNCH_VIEWED))
                      {
                          m_layerArrowMinutes.cursor = Cursor.Type.Default;
                          m_layerArrowMinutes.onMouseDown = null;
                          GameState.Set(GS_CURRENT_TIME, GS_CLOCK_IN_LUNCH);
                          GameState.Set("31_clock_lunch_ready_to_hint", false);
                          GameState.Set(GS_CLOCK_IN_LUNCH, true);
                          if(!Tools.Have(T_PENNANT))
                          GameState.Set("31_penant_ready_to_hint", true);
                          if (!Tools.Have(T_CHAMPAGNE) && GameState.Has(GS_SUPPER_VIEWED))
                              GameState.Set("31_clock_supper_ready_to_hint", true);
                          if (!Tools.Have(T_BANANA) && GameState.Has(GS_BREKKER_VIEWED))
                              GameState.Set("31_clock_brekker_ready_to_hint",true);
                          CloseAt(.5f);
                      }
                      
                  }
              });
    }
    const string S_CLOCK_IDLE = "31/clock_idle";
    const string S_KEY_INSERTING = "31/key_inserting";
    /// <summary>
    /// Returns the angle of position about m_centerPos in a y-up space: 0 directly above, 90 to the
    /// left, 180 below and 270 to the right. A point level with the centre gives an infinite ratio,
    /// so Atan returns 90 before the quadrant adjustment.
    /// </summary>
    float GetAngle(Vector2 position)
    {
        float a = Mathf.Atan(Mathf.Abs((position.x - m_centerPos.x)/(position.y - m_centerPos.y))) * 180f/Mathf.PI;
        if(position.x <= m_centerPos.x )
        {           
            if(position.y <= m_centerPos.y)               
                a = 180 - a;            
        }
        else
        {
            if(position.y <= m_centerPos.y)
             a = 180 + a; 
            else
             a = 360 - a;             
        }
        return a;
    }

    float GetClockAngle(float angl)
    {
        // Rounds to the nearest multiple of 6, with a remainder of exactly 3 rounding down. For
        // example, 44 gives 42, 46 gives 48 and 357 gives 354.
        float a = angl - angl % 6;
        a += ((angl % 6) <= 3) ? 0 : 6;
        return a;
    }

    
    public override void DoUpdate(float timeDelta)
    {
        if(GameState.Has(GS_CLOCK_RUNED))
        {
            if(m_time < 1)
            {
                m_time += timeDelta;
            }
            else
            {
                // Resetting to this frame's delta rather than zero counts the frame toward the
                // next one-second step.
                m_time = timeDelta;
                m_layerArrowSceond.transform.Rotate(0,0, m_layerArrowSceond.transform.rotation.z - 6);
            }
        }

        base.DoUpdate(timeDelta);
    }
}
