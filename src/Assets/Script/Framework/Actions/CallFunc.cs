namespace Actions
{
/** @brief Calls a function when it runs (at its place in a sequence). */
public class CallFunc : ActionInstant
{
    protected System.Action m_func;

    public override void Update(float time)
    {
        if (m_func != null)
        {
            m_func();
        }
    }

    protected void Copy(CallFunc action)
    {
        base.Copy(action);
        action.m_func = m_func;
    }

    public static CallFunc Create(System.Action func)
    {
        CallFunc callFunc = new CallFunc();
        callFunc.m_func = func;
        return callFunc;
    }
}
}
