namespace Actions
{
/** @brief Fades the target's game element in: opacity 0 to 1. */
public class FadeIn : ActionInterval
{
    public override void Update(float time)
    {
        m_target.GetComponent<GameElement>().opacity = time;
    }

    public static FadeIn Create(float duration)
    {
        FadeIn fadeIn = new FadeIn();
        fadeIn.InitWithDuration(duration);
        return fadeIn;
    }
}
}
