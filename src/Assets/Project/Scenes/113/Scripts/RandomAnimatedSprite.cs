/*
 * Shows a sprite and plays its animation once at random intervals, hiding it again afterwards.
 * Start adds a Timer and fetches the Sprite, and ShowAndPlayAnimation arms the timer with a delay
 * drawn between m_minInterval and m_maxInterval. Each Play call shows and animates the sprite and
 * optionally plays a sound. When the animation finishes, the sprite is hidden and the timer gets a
 * fresh random delay.
 */
using UnityEngine;

public class RandomAnimatedSprite:MonoBehaviour
{
    [SerializeField]
    private bool m_ignoreSpriteManualUpdate=true;
    
    [SerializeField]
    private bool m_autoPlay=true;
    
    [SerializeField]
    private float m_minInterval=3;

    [SerializeField]
    private float m_maxInterval=8;

    [SerializeField]
    private string m_sound=string.Empty;

    [SerializeField]
    private bool m_hideSpriteOnStart;

    private Sprite m_sprite;

    private Timer t;

    private bool m_started;

    public virtual void Awake()
    {
        
    }

    public virtual void Start()
    {
        t=gameObject.AddComponent<Timer>();
        m_sprite=gameObject.GetComponent<Sprite>();
        m_sprite.visible=!m_hideSpriteOnStart;

        if(m_autoPlay)
        {
            ShowAndPlayAnimation();
        }
    }

    public virtual void Update()
    {
        // Start already runs ShowAndPlayAnimation when m_autoPlay is true, so this branch only
        // fires if m_autoPlay becomes true after Start.
        if(m_autoPlay && !m_started)
        {
            ShowAndPlayAnimation();
        }
    }

    private void ShowAndPlayAnimation()
    {
        m_started=true;
        m_sprite.autoPlayType=ChangeType.None;
        m_sprite.manualUpdate=!m_ignoreSpriteManualUpdate;
        t.Init(Randomizer.Float(m_minInterval,m_maxInterval),Play,-1);
    }

    private void Play(Timer t)
    {
        m_sprite.Show();
        m_sprite.PlayAnimation(ChangeType.StartToEnd).onFinish=()=>
        {
            m_sprite.Hide();
            // Here t is the Timer handed to Play, not the field. Setting timeToFire draws a new
            // delay, for example between 3 and 8 seconds with the defaults.
            t.timeToFire=Randomizer.Float(m_minInterval,m_maxInterval);
        };

        // An empty m_sound turns the sound off.
        if(m_sound!=string.Empty)
        {
            AudioSystem.PlaySound(m_sound,false);
        }
    }
}
