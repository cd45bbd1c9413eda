namespace Actions
{
/** @brief Does nothing for its duration (a pause in a sequence). */
public class Nop : ActionInterval
{
    public static Nop Create(float duration)
    {
        Nop nop = new Nop();
        nop.InitWithDuration(duration);
        return nop;
    }
}
}
