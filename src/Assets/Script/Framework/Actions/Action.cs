using System;
using UnityEngine;

namespace Actions
{
/// <summary>
/// Signature used for callbacks that receive the action they concern.
/// </summary>
public delegate void ActionHandler(Action action);

/**
@brief       Base class for Action objects.
*/
public class Action
{
    /** The "target" object that runs the action. Will be set with 'startWithTarget' method.
    This can be the "visitor" object that by which this action should be run. Action will no set the target in the constructor.
    */
    protected GameObject m_target;

    public Action()
    { }

    /** Get the target.
     @return A Node object that is running the action.
    */
    public GameObject target
    {
        get { return m_target; }
        set { m_target = value; }
    }

    public virtual void Stop()
    {
        m_target = null;
    }

    /** Called before the action start. It will also set the target. */
    public virtual void StartWithTarget(GameObject aTarget)
    {
        m_target = aTarget;
    }

    /// <summary>
    /// The base action counts as finished at once. Subclasses that last longer must override this.
    /// </summary>
    public virtual bool isDone
    {
        get { return true; }
    }

    public virtual void Update(float time)
    {}
    public virtual void Step(float dt)
    { }

    /// <summary>
    /// Copies the target reference, not the object, so a clone drives the same GameObject until it
    /// is started on another.
    /// </summary>
    protected void Copy(Action action)
    {
        action.target = target;
    }

    /// <summary>
    /// Needs a public parameterless constructor on the runtime type, because
    /// Activator.CreateInstance uses it.
    /// </summary>
    public Action Clone()
    {
        System.Type t = this.GetType();
        var copy = Activator.CreateInstance(t);

        // Copy is looked up by name against the runtime type. Each level's Copy must call
        // base.Copy and then copy its own fields, or the clone keeps default values for them.
        var method = t.GetMethod("Copy", 
                System.Reflection.BindingFlags.Instance | 
                System.Reflection.BindingFlags.NonPublic,
                null, new Type[] { t }, null);

        method.Invoke(this, new object[] { copy });

        return (Action)copy;
    }
}

/**
 @brief Base class for actions that have a duration.
 @ingroup Actions
 */
public class SingleAction : Action
{

    protected float m_duration;

    /** duration in seconds of the action */
    public float duration
    {
        get { return m_duration; }
        set { m_duration = value; }
    }

    /** returns a reversed action. */
    virtual public SingleAction Reverse()
    {
        Debug.Log("implement me.");
        return null;
    }

    /// <summary>
    /// Clones carry the duration over. Any other state must be set again through the subclass's
    /// Init method.
    /// </summary>
    protected void Copy(SingleAction action)
    {
        base.Copy(action);
        action.duration = duration;
    }
};

/** @brief Changes the speed of an action, making it take longer (speed>1)
or less (speed<1) time.
Useful to simulate 'slow motion' or 'fast forward' effect.
@warning This action can't be Sequenceable because it is not an IntervalAction
@ingroup Actions
*/
public class Speed : Action
{
    /** get speed of the inner function.
    @return The inner function's speed.
    */
    public float speed { get; set; }

    protected ActionInterval m_innerAction;

    public override bool isDone
    {
        get { return m_innerAction.isDone ; }
    }

    //
    // Action Virtual Functions
    //
    public bool InitWithAction(ActionInterval action, float rate)
    {
        m_innerAction = action;
        speed = rate;

        return true;
    }

    public override void StartWithTarget(GameObject aTarget)
    {
        base.StartWithTarget(aTarget);
        m_innerAction.StartWithTarget(aTarget);
    }

    public override void Stop()
    {
        // The inner action is stopped while this action still holds its target, and the target is
        // cleared after.
        m_innerAction.Stop();
        base.Stop();
    }

    /// <summary>
    /// Only the elapsed time is scaled. For example, with speed 2, a 0.1 s frame advances the inner
    /// action by 0.2 s.
    /// </summary>
    public override void Step(float dt)
    {
        m_innerAction.Step(dt * speed);
    }

    virtual public Speed Reverse()
    {
        return Create((m_innerAction.Reverse())as ActionInterval, speed);
    }

    protected void Copy(Speed action)
    {
        base.Copy(action);
        
        // The inner action is cloned, so the copy and the original never share progress.
        action.InitWithAction((m_innerAction.Clone() as ActionInterval), speed);
    }

    /** Create the action  with the inner action and the rate to execute the action*/
    static public Speed Create(ActionInterval action, float rate)
    {
        Speed speed = new Speed();
        speed.InitWithAction(action, rate);
        return speed;
    }
}

/** @brief Base class for Easing actions */
public class ActionEase : ActionInterval
{
    protected ActionInterval m_other;

    public ActionEase()
    { }

    //
    // Action Overrides
    //
    public bool InitWithAction(ActionInterval action)
    {
        // Takes its duration from the wrapped action. If InitWithDuration fails, m_other stays
        // unset.
        if (InitWithDuration(action.duration))
        {
            m_other = action;
            return true;
        }

        return false;
    }

    /// <summary>
    /// The base call sets m_target first, and the inner action is then started with that same
    /// target.
    /// </summary>
    public override void StartWithTarget(GameObject aTarget)
    {
        base.StartWithTarget(aTarget);
        m_other.StartWithTarget(m_target);
    }

    public override void Stop()
    {
        m_other.Stop();
        base.Stop();
    }

    public override void Update(float time)
    {
        m_other.Update(time);
    }

    public override SingleAction Reverse()
    {
        return Create((ActionInterval)m_other.Reverse());
    }

    static public ActionEase Create(ActionInterval action)
    {
        ActionEase ease = new ActionEase();
        ease.InitWithAction(action);

        return ease;
    }

    protected void Copy(ActionEase action)
    {
        base.Copy(action);
        action.InitWithAction(m_other.Clone() as ActionInterval);
    }
};

/** @brief Base class for Easing actions with rate parameters 
 @ingroup Actions
 */ 
public class EaseRateAction : ActionEase
{
    /** Get rate parameter. 
    @return The value of parameter rate
    */
    public float rate { get; set; }

    //
    // Action Overrides
    //
    public bool InitWithAction(ActionInterval action, float aRate)
    {
        if (InitWithAction(action))
        {
            rate = aRate;

            return true;
        }

        return false;
    }

    public override SingleAction Reverse()
    {
        // Reversing inverts the rate. For example, rate 4 becomes 0.25, and a rate of 0 gives an
        // infinite rate.
        return Create((ActionInterval)m_other.Reverse(), 1.0f / rate);
    }

    public new static EaseRateAction Create(ActionInterval action, float aRate)
    {
        EaseRateAction rateAction = new EaseRateAction();
        rateAction.InitWithAction(action, aRate);

        return rateAction;
    }

    protected void Copy(EaseRateAction action)
    {
        base.Copy(action);
        action.InitWithAction((m_other.Clone()) as ActionInterval, rate);
    }
}

/** @brief Ease In Action
 @ingroup Actions
 */
public class EaseIn : EaseRateAction
{
    //
    // Action Overrides
    //
    public override void Update(float time)
    {
        // Example: rate 2 at time 0.5 passes 0.25 to the inner action, so it starts slow.
        m_other.Update(Mathf.Pow(time, rate));
    }

    new public static EaseIn Create(ActionInterval action, float aRate)
    {
        EaseIn easeIn = new EaseIn();

        if (!easeIn.InitWithAction(action, aRate))
        {
            return null;
        }

        return easeIn;
    }
}

/** @brief Ease Out Action
 @ingroup Actions
 */
public class EaseOut : EaseRateAction
{
    //
    // Action Overrides
    //
    public override void Update(float time)
    {
        // Example: rate 2 at time 0.5 passes 0.5^0.5 ≈ 0.707, so it starts fast.
        m_other.Update(Mathf.Pow(time, 1 / rate));
    }

    new public static EaseOut Create(ActionInterval action, float aRate)
    {
        EaseOut easeOut = new EaseOut();

        if (!easeOut.InitWithAction(action, aRate))
        {
            return null;
        }

        return easeOut;
    }
}

/** @brief Ease In Out Action
 @ingroup Actions
 */
public class EaseInOut : EaseRateAction
{
    //
    // Overrides
    //
    public override void Update(float time)
    {
        // For an even rate, (time - 2)^rate is positive in the second half, and sign -1 flips it
        // so both halves rise to 1. Only whole rates give a defined second half, because Pow of a
        // negative base with a fractional exponent is NaN.
        int sign = 1;
        int r = (int)rate;

        if (r % 2 == 0)
        {
            sign = -1;
        }
        // Time is mapped to 0..2 so that each half uses its own curve. Example with rate 2: time
        // 0.25 gives 0.125, time 0.75 gives -0.5 * (0.25 - 2) = 0.875, and time 1 gives 1.
        time *= 2;
        if (time < 1)
        {
            m_other.Update(0.5f * Mathf.Pow(time, rate));
        }
        else
        {
            m_other.Update(sign * 0.5f * (Mathf.Pow(time - 2, rate) + sign * 2));
        }
    }

    public override SingleAction Reverse()
    {
        return Create(m_other.Reverse() as ActionInterval, rate);
    }

    static public new EaseInOut Create(ActionInterval action, float aRate)
    {
        EaseInOut easeInOut = new EaseInOut();

        if (!easeInOut.InitWithAction(action, aRate))
        {
            return null;
        }

        return easeInOut;
    }
}

/** @brief Instant actions are immediate actions. They don't have a duration like
 the IntervalActions.
@ingroup Actions
*/
public class ActionInstant : SingleAction
{
    public override bool isDone
    {
        get { return true; }
    }

    //
    // Action Overrides
    //
    public override void Step(float dt)
    {
        // Any step completes an instant action in one call, whatever dt is.
        Update(1);
    }

    public override void Update(float time)
    {
        // nothing
    }

    /// <summary>
    /// An instant action has no direction, so its reverse is a plain clone.
    /// </summary>
    public override SingleAction Reverse()
    {
        return Clone() as SingleAction;
    }

    public ActionInstant()
    { }
}
}
