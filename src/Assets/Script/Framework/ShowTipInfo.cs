// Tips shown in turn, one per call, starting over after the last.
public class ShowTipInfo
{
    private string[] m_tips;
    private int m_next = 0;

    public ShowTipInfo(string[] tips)
    {
        m_tips = tips;
    }

    public string GetNext()
    {
        string tip = m_tips[m_next];
        m_next = (m_next + 1) % m_tips.Length;
        return tip;
    }
}
