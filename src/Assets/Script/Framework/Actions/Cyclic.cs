namespace Actions
{
/** @brief Repeats an action for ever (until it is removed). */
public class Cyclic : Repeat
{
    public static Cyclic Create(SingleAction action)
    {
        Cyclic cyclic = new Cyclic();
        cyclic.InitWithAction(action, -1);
        return cyclic;
    }
}
}
