namespace Actions
{
/** @brief Fades the target's game element out: opacity 1 to 0. */
public class FadeOut : ActionInterval
{
    public override void Update(float time)
    {
        m_target.GetComponent<GameElement>().opacity = 1 - time;
    }

    public static FadeOut Create(float duration)
    {
        FadeOut fadeOut = new FadeOut();
        fadeOut.InitWithDuration(duration);
        return fadeOut;
    }
}
}
