namespace Actions
{
/** @brief Hides the target's game element at once. */
public class Hide : ActionInstant
{
    public override void Update(float time)
    {
        m_target.GetComponent<GameElement>().Hide();
    }

    public static Hide Create()
    {
        return new Hide();
    }
}
}
