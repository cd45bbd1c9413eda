/*
 * Spawns bubble sprites at random intervals, spread sideways around the emitter, and sends each
 * one along a straight path toward a point offset by m_moved_by. DoUpdate counts up to a randomly
 * drawn interval, creates a particle, draws the next interval, and on every frame removes
 * particles that have set need_delete. The pause flag is copied into every live particle and into
 * each new one. ChangeMaxPos moves the target height of both future and live particles.
 */
using UnityEngine;
using System.Collections.Generic;

public class mg08_partical_system : GameElement
{
    /// <summary>
    /// Setting pause copies the value into every particle now in m_particles; particles created
    /// later get it in CreateParticle.
    /// </summary>
    public bool pause { get { return m_pause; } set { m_pause = value; foreach (mg08_particle part in m_particles) { part.pause = m_pause; } } }
    public bool is_playing { get; private set; }
    /// <summary>
    /// Recomputed from the emitter's current position on each read, so moving the emitter moves the
    /// target of particles spawned afterwards.
    /// </summary>
    Vector3 m_deth_point { get { return this.transform.position + m_moved_by; } }
    [SerializeField]
    Vector3 m_moved_by = Vector3.zero;
    [SerializeField]
    float m_spawn_frequency = 1.0f;
    [SerializeField]
    float m_speed = 1.0f;
    [SerializeField]
    Vector2 m_dispersion_x = Vector2.zero;
    [SerializeField]
    Vector2 m_dispertion_creation = Vector2.zero;
    float m_timer_for_creating;
    /// <summary>
    /// Backing value for pause; Start reads it through the property, so a value set in the
    /// inspector takes effect.
    /// </summary>
    public bool m_pause;
    List<mg08_particle> m_particles = new List<mg08_particle>();
    [SerializeField]
    Texture2D m_texture;
    [SerializeField]
    Vector2 m_size_dispertion = Vector2.zero;
    [SerializeField]
    Vector2 m_angle_dipertion = Vector2.zero;
    public override void Awake()
    {
        base.Awake();
    }

    public void Start()
    {
        is_playing = false;
        pause = m_pause;
        m_spawn_frequency = Randomizer.Float(m_dispertion_creation.x, m_dispertion_creation.y);
    }

    public mg08_particle CreateParticle()
    {
        // The same sideways offset is added to both the start and the end, so every path is
        // parallel to m_moved_by: an offset of 20 with m_moved_by (0,500,0) runs from (x+20, y) to
        // (x+20, y+500).
        Vector3 start_pos = new Vector3(Randomizer.Float(m_dispersion_x.x, m_dispersion_x.y), 0, 0);
        mg08_particle bubble = mg08_particle.Create("bubble", Shader.Find("evnodor/Sprites/Normal"), m_texture, this.transform.position + start_pos, m_deth_point + start_pos, m_speed);
        // Reparenting keeps the world position set by SetPoints, but the stored end point stays in
        // world space.
        bubble.transform.parent = this.transform;
        bubble.angle            = Randomizer.Float(m_angle_dipertion.x, m_angle_dipertion.y);
        float scale             = Randomizer.Float(m_size_dispertion.x, m_size_dispertion.y);
        bubble.transform.localScale = new Vector3(scale, scale, 1);
        bubble.pause = m_pause;
        m_particles.Add(bubble);
        return bubble;
    }

    public void Cleaning()
    {
        // Walks backward so that RemoveAt does not shift entries that are still to be visited.
        for (int i = m_particles.Count - 1; i >= 0; i--)
        {
            if (m_particles[i].need_delete)
            {
                Destroy(m_particles[i].gameObject);
                m_particles.RemoveAt(i);
            }
        }
    }

    public void Clear()
    {
        for (int i = m_particles.Count - 1; i >= 0; i--)
        {
            Destroy(m_particles[i].gameObject);
        }
        m_particles.Clear();
    }

    public void ChangeMaxPos(float t_newY)
    {
        // Only y of the offset changes; each live particle gets the absolute height emitter y +
        // t_newY.
        m_moved_by = new Vector3(m_moved_by.x, t_newY, m_moved_by.z);
        foreach (mg08_particle part in m_particles)
        {
            part.ChangeMaxPos(this.transform.position.y+t_newY);
        }        
    }

    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);
        if (!pause)
        {
            // At most one particle is spawned per frame; the spawning frame adds no time, and the
            // reset to 0 drops any overshoot.
            if (m_timer_for_creating >= m_spawn_frequency)
            {
                CreateParticle();
                m_timer_for_creating = 0;
                m_spawn_frequency = Randomizer.Float(m_dispertion_creation.x, m_dispertion_creation.y);
            }
            else
                m_timer_for_creating += timeDelta;
        }
        // Runs even while paused, so particles flagged before the pause are still destroyed.
        Cleaning();
    }
    
}
