// Options that belong to a profile.
public class ProfileOptions
{
    public enum GameType
    {
        Normal = 0,
        Wings = 1,
        Hardcore = 2
    }

    // -1 until the player has chosen a GameType
    public int gameType = -1;
    public float musicVolume = 1f;
    public float soundVolume = 1f;
    public float interNoiseVolume = 1f;
    public float voiceVolume = 1f;
    public bool fullScreen = true;
    public bool customCursor = true;
}
