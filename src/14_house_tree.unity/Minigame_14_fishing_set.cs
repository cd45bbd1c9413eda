using UnityEngine;
using System;

/// <summary>
/// Fishing minigame. Cast, wait a random time, the float goes under, then click in time to catch,
/// or pull out empty. Outcomes are reported through OnCatch, OnLoose and OnTryToCatchFish.
/// </summary>
public class Minigame_14_fishing_set : GameContainer
{
    // GameStates

    private const string GS_FISHES_IN_BAG = "14_zoom_fishing_fishes_in_bag";

    /// <summary>
    /// Bounds for Randomizer.Float. They set the wait before a bite and the bite length.
    /// </summary>
    const float MIN_TIME = 2;
    const float MAX_TIME = 4;

    //----------------------------------------------------------------------

    /// <summary>
    /// анимация для состояния начального состояния(лески нет)
    /// </summary>
    [SerializeField]
    CompositionSequence m_animRodIdle;

    /// <summary>
    /// анимация для состояния когда лящет леску в воду
    /// </summary>
    [SerializeField]
    CompositionSequence m_animApplyRod;

    /// <summary>
    /// анимация для состояния когда хватают рыбу за хвост и вытаскивают из воды
    /// </summary>
    [SerializeField]
    CompositionSequence m_animCatch;

    /// <summary>
    /// анимация при состоянии где рыба съедает поплавок и двигает его у под воду
    /// </summary>
    [SerializeField]
    CompositionSequence m_animFloatMoveUnderWater;

    /// <summary>
    /// анимация для состояния когда леска на воде(хватания рыбы за хвост)
    /// </summary>
    [SerializeField]
    CompositionSequence m_animFloatOnWaterIdle;

    /// <summary>
    /// анимация для состояния когда поплавок по под водой возвращается на повехност воды(когда рыба отпустила поплавок)
    /// </summary>
    [SerializeField]
    CompositionSequence m_animFloatReturnOnWater;

    /// <summary>
    /// анимация для состояния когда на поверхности воды лежит дергающейся поплавок
    /// </summary>
    [SerializeField]
    CompositionSequence m_animFloatUnderWaterIdle;

    /// <summary>
    /// рыба которая схватила крючек
    /// </summary>
    [SerializeField]
    CompositionElement m_layerFish;

    //----------------------------------------------------------------------

    /// <summary>
    /// зона-область мыши, которая зарогистрирует действие закидывания удочки
    /// </summary>
    [SerializeField]
    ActiveZone m_zoneApplyRod;

    /// <summary>
    /// зона-область мыши, которая зарогистрирует действие поймания рыбы
    /// </summary>
    [SerializeField]
    ActiveZone m_zoneFishing;

    /// <summary>
    /// зона-область мыши, которая зарогистрирует действие вытаскивания лески из воды без рыбы
    /// </summary>
    [SerializeField]
    ActiveZone m_zoneLoose;

    /// <summary>
    /// OnCatch passes this instance. On an empty pull, OnLoose and then OnTryToCatchFish are both
    /// raised.
    /// </summary>
    public System.Action<Minigame_14_fishing_set> OnCatch;
    public Action OnLoose;

    public Action OnApplyRod;
    public Action OnTryToCatchFish;

    /// <summary>
    /// таймер-ожидания, рыба поймала крючек
    /// </summary>
    Timer m_timerForWaiting;

    /// <summary>
    /// таймер-ожидания, если не вытащить леску рыба отпускает поплавок 
    /// </summary>
    Timer m_timerForFishing;

    /// <summary>
    /// первое срабатывания таймера в котором стартует движение поплавка
    /// </summary>
    bool m_timerWaitingEnabled = false;

    /// <summary>
    /// первое срабатывания таймера в котором поплавок отпускают
    /// </summary>
    bool m_timerFishingEnabled = false;
    
    //----------------------------------------------------------------------

    public override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// инициализация игровой механики
    /// интерпритация простых состояний
    /// начальное состояние:
    ///     m_zoneApplyRod - на начальном состоянии видема, реагирует на mouse down, переходим к состоянию "2. Удочка в воде"
    /// 2. Удочка в воде: 
    ///     m_zoneLoose - видема, реагирует на mouse down, переходим к состоянию "3. Не поймали рыбу"
    /// 3. Не поймали рыбу:
    ///     m_zoneApplyRod - на начальном состоянии видема, реагирует на mouse down, переходим к состоянию "2. Удочка в воде"
    /// 2. Удочка в воде :
    ///     m_zoneFishing - видема, реагирует на mouse down, переходим к состоянию "4. Поймали рыбу"
    /// 4. Поймали рыбу:
    ///     m_zoneApplyRod - на начальном состоянии видема, реагирует на mouse down, переходим к состоянию "1. Начальное состояние"
    /// </summary>
    public virtual void Start()
    {
        // m_animRodIdle is not prepared here. Only the two float idle loops are cyclic.
        GetReadyAnimation(m_animApplyRod);
        GetReadyAnimation(m_animCatch);
        GetReadyAnimation(m_animFloatMoveUnderWater);

        GetReadyAnimation(m_animFloatOnWaterIdle, true);
        GetReadyAnimation(m_animFloatReturnOnWater);
        GetReadyAnimation(m_animFloatUnderWaterIdle, true);

        //инициализация зоны начального состояния
        m_zoneApplyRod.cursor = Cursor.Type.HandAnimated;
        // The handler for the idle rod's end is installed first, and cyclic is turned off after
        // it. The cast therefore begins when the current idle loop ends, not at the click.
        m_zoneApplyRod.onMouseClick = (responder) =>
        {
            ((ActiveZone)responder).Hide();

            // Raised at the click, before any cast animation plays.
            if (OnApplyRod != null)
                OnApplyRod();

            m_zoneApplyRod.Hide();
                m_animRodIdle.onFinish = (anim) =>
                {
                    AudioSystem.PlaySound("14/fishing");

                    m_animRodIdle.Hide();
                    m_animApplyRod.onFinish = (applyRod) =>
                    {
                        m_zoneLoose.Show();

                        m_animApplyRod.Hide();
                        m_animFloatOnWaterIdle.ShowAndPlay();

                        // The waiting timer is added once and reused on later casts by resetting
                        // timeToFire. The flag stops each cast from adding another Timer
                        // component.
                        if (m_timerWaitingEnabled)
                            m_timerForWaiting.timeToFire = Randomizer.Float(MIN_TIME, MAX_TIME);
                        else
                        {
                            m_timerWaitingEnabled = true;
                            m_timerForWaiting = gameObject.AddComponent<Timer>();
                            m_timerForWaiting.Init(Randomizer.Float(MIN_TIME, MAX_TIME), ShowThatFishEat);
                        }
                    };
                    m_animApplyRod.ShowAndPlay();
                };
            m_animRodIdle.cyclic = false;
        };

        //инициализация стадии с выловом самой рыбы
        m_zoneFishing.cursor = Cursor.Type.HandAnimated;
        m_zoneFishing.onMouseClick = CatchFish;

        //инициализация действия с вытаскиваением удочки без рыбы
        m_zoneLoose.cursor = Cursor.Type.HandAnimated;
        m_zoneLoose.onMouseClick = Loose;

        //инициализация состояний, прячем все слои
        m_zoneApplyRod.Hide();
        m_zoneFishing.Hide();
        m_zoneLoose.Hide();
    }

    /// <summary>
    /// подготавливает анимацию к работе
    /// </summary>
    /// <param name="anim">анимация</param>
    /// <param name="cyclic">циклическая анимация</param>
    void GetReadyAnimation(CompositionSequence anim, bool cyclic = false)
    {
        // Each prepared sequence starts stopped, hidden, with a paused animator and updates driven
        // automatically.
        anim.m_durationDefined = true;
        anim.cyclic = cyclic;
        anim.manualUpdate = false;
        anim.animator.m_lifeTimeDefined = false;
        anim.animator.paused = true;
        anim.StopAndHide();
    }

    /// <summary>
    /// включает рыбалку начальное состояние
    /// </summary>
    public void EnableFishing()
    {
        m_zoneApplyRod.Show();
    }

    /// <summary>
    /// выключает рыбалку;
    /// сбрасывает в самое начальное состояние
    /// </summary>
    public void DisableFishing()
    {
        // Hides every prepared layer and zone. m_animRodIdle is left as it is.
        m_animApplyRod.Hide();
        m_animCatch.Hide();
        m_animFloatMoveUnderWater.Hide();
        m_animFloatOnWaterIdle.Hide();
        m_animFloatReturnOnWater.Hide();
        m_animFloatUnderWaterIdle.Hide();
        m_layerFish.Hide();

        m_zoneApplyRod.Hide();
        m_zoneFishing.Hide();
        m_zoneLoose.Hide();
    }

    /// <summary>
    /// Фаза в которой стоит ожидания между двумя состояниями:
    /// 1) поплавок есть рыба узнала про поплавок
    /// 2) поплавок лежит на воде в ожидании чтобы его съели
    /// </summary>
    /// <param name="timer">таймер</param>
    void ShowThatFishEat(Timer timer)
    {
        // The empty-pull zone hides at once, so it cannot be clicked while the float is going
        // under.
        m_zoneLoose.Hide();
        m_animFloatOnWaterIdle.onFinish = (anim) =>
        {
            m_animFloatOnWaterIdle.Hide();

            m_animFloatMoveUnderWater.onFinish = (moveUnderWater) =>
            {
                moveUnderWater.Hide();

                // The bite loop is cyclic so it keeps playing until the fishing timer or a catch
                // ends it.
                m_animFloatUnderWaterIdle.cyclic = true;
                m_animFloatUnderWaterIdle.ShowAndPlay();

                // Clicking is possible only while the float is under water.
                m_zoneFishing.Show();

                // Example: A = 3, T = 0.8 gives Floor(3.75) + 0.95 * 0.8 = 3 + 0.76 = 3.76.
                float b = 0.95f;
                float A = Randomizer.Float(MIN_TIME, MAX_TIME);
                float T = m_animFloatUnderWaterIdle.duration;
                float timeToFire = Mathf.Floor(A / T) + b * T;

                // Same reuse pattern as the waiting timer: one Timer component, rearmed each bite.
                if (m_timerFishingEnabled)
                    m_timerForFishing.timeToFire = timeToFire;
                else
                {
                    m_timerForFishing = gameObject.AddComponent<Timer>();
                    m_timerForFishing.Init(timeToFire, HideThatFishEat);
                    m_timerFishingEnabled = true;
                }
            };
            m_animFloatMoveUnderWater.ShowAndPlay();
        };
        m_animFloatOnWaterIdle.cyclic = false;
    }

    /// <summary>
    /// Фаза в которой стоит ожидания между двумя состояниями:
    /// 1) поплавок есть рыба про него знает
    /// 2) поплавок лежит на воде в ожидании чтобы его съели
    /// </summary>
    /// <param name="timer">таймер</param>
    void HideThatFishEat(Timer timer)
    {
        // The catch zone hides at once. After the float returns, the empty-pull zone comes back
        // and the waiting timer is rearmed, so bites repeat until the player acts.
        m_zoneFishing.Hide();
        m_animFloatUnderWaterIdle.onFinish = (animUnderWaterIdle) =>
        {
            m_animFloatUnderWaterIdle.Hide();

            m_animFloatReturnOnWater.onFinish = (animReturn) =>
            {
                m_zoneLoose.Show();

                m_animFloatReturnOnWater.Hide();

                // The waiting timer already exists here, because this path only follows its own
                // callback.
                m_timerForWaiting.timeToFire = Randomizer.Float(MIN_TIME, MAX_TIME);

                m_animFloatOnWaterIdle.cyclic = true;
                m_animFloatOnWaterIdle.ShowAndPlay();
            };
            m_animFloatReturnOnWater.ShowAndPlay();
        };
        m_animFloatUnderWaterIdle.cyclic = false;
    }

    /// <summary>
    /// зона в которой рыбка поймана;
    /// обьявляем о поимке рыбки
    /// </summary>
    /// <param name="responder">регистратор</param>
    void CatchFish(MouseResponder responder)
    {
       ((ActiveZone)responder).Hide();

        // The catch plays only after the current bite loop ends and the float has returned.
        m_animFloatUnderWaterIdle.onFinish = (animUnderWater) =>
        {
            animUnderWater.Hide();

            m_animFloatReturnOnWater.onFinish = (returnOnWater) =>
            {
                returnOnWater.Hide();

                m_animCatch.onFinish = (animCatch) =>
                {
                    animCatch.Hide();
                    if (OnCatch != null)
                        OnCatch(this);
                };

                // The catch animation is shared by both outcomes. The fish layer is active only on
                // a catch and inactive on an empty pull.
                m_layerFish.gameObject.SetActive(true);
                m_animCatch.ShowAndPlay();
            };
            m_animFloatReturnOnWater.ShowAndPlay();
        };
        m_animFloatUnderWaterIdle.cyclic = false;
    }

    /// <summary>
    /// зона в которой удочка была с не поймали;
    /// все прячем и объявляем об этом
    /// </summary>
    /// <param name="responder">регистратор</param>
    void Loose(MouseResponder responder)
    {
        ((ActiveZone)responder).Hide();

        // The pull-out waits for the current float idle loop to end.
        m_animFloatOnWaterIdle.onFinish = (animOnWater) =>
        {
            animOnWater.Hide();

            m_animCatch.onFinish = (animCatch) =>
            {
                animCatch.Hide();

                if (OnLoose != null)
                    OnLoose();

                if (OnTryToCatchFish != null)
                    OnTryToCatchFish();
            };
            m_layerFish.gameObject.SetActive(false);
            m_animCatch.ShowAndPlay();
        };
        m_animFloatOnWaterIdle.cyclic = false;
    }
}
