// Game modes as the int of ProfileOptions.gameType (as Scene and MinigamePanel compare them).
public static class GameType
{
    public const int EASY = (int)ProfileOptions.GameType.Normal;
    public const int Expert = (int)ProfileOptions.GameType.Wings;
    // not one of the modes the player chooses
    public const int TouchScreen = 3;
}
