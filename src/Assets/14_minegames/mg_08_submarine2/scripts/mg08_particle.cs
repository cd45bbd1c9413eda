/*
 * Moves a sprite in a straight line toward an end point and sets need_delete once it comes near
 * that point, leaving destruction to its owner. Create builds the GameObject, initializes
 * rendering and sets the path through SetPoints. Each unpaused frame moves the sprite a fixed
 * m_speed along the unit direction, without scaling by frame time.
 */
using UnityEngine;

public class mg08_particle : Sprite {

    public bool pause { get; set; }
    public bool need_delete { get; private set; }
    /// <summary>
    /// After the timer reaches this value it stops counting, so Moving then runs on every unpaused
    /// frame.
    /// </summary>
    const float m_time_to_move = 0.01f;
    float m_speed;
    float m_moving_timer;
    Vector3 m_spawn_point                   = Vector3.zero;
    Vector3 m_end_point                     = Vector3.zero;
    Vector3 m_moving_vector                 = Vector3.zero;

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
        pause = false;
        need_delete = false;
    }

    public void SetPoints(Vector3 t_spawn_point, Vector3 t_end_point, float t_speed)
    {
        m_spawn_point       = t_spawn_point;
        m_end_point         = t_end_point;
        // Normalized, so m_speed is the distance per step; identical points give a zero vector.
        m_moving_vector     = (m_end_point - m_spawn_point).normalized;
        this.transform.position = t_spawn_point;
        m_speed = t_speed;
    }

    public void ChangeMaxPos(float t_newY)
    {
        m_end_point.y       = t_newY;
        m_moving_vector     = (m_end_point - m_spawn_point).normalized;
        // Flags removal when the sprite is already at or above the new end height; this assumes
        // upward travel.
        if (this.transform.position.y >= m_end_point.y)
            need_delete = true;
    }

    public static mg08_particle Create(string name, Shader shader, Texture texture, Vector3 t_spawn_point, Vector3 t_end_point, float m_speed)
    {
        GameObject obj              = new GameObject(name);
        mg08_particle result        = obj.AddComponent<mg08_particle>();
        result.Init(shader, texture);
        result.SetPoints(t_spawn_point, t_end_point, m_speed);
        result.HotSpotToCenter();
        return result;
    }

    public void Moving()
    {
        // Motion continues only while both x and y are more than 5 units from the target. If
        // either axis comes within range, motion stops and the sprite is flagged: y 96 against an
        // end y of 100 ends it.
        if (!IsSame(this.transform.position.x, m_end_point.x) && !IsSame(this.transform.position.y, m_end_point.y))
        {
            this.transform.position += m_moving_vector * m_speed;
        }
        else
            need_delete = true;
    }

    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);
        if (!pause)
        {
            if (m_moving_timer >= m_time_to_move)
                Moving();
            else
                m_moving_timer += timeDelta;
        }
    }

    public static bool IsSame(float val1, float val2, float range = 5)
    {
        // Inclusive band: with range 5 and val2 100, any value from 95 to 100 to 105 counts as the
        // same.
        return (val1 >= val2 - range && val1 <= val2 + range);
    }
}
