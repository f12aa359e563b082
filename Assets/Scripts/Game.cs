/// <summary>
/// Two plain enums: the games, with Nothing at zero as the default, and three desktop platforms.
/// </summary>
public enum Game
{
    Nothing,
    IFSCL,
    LyokoConquerors
}

public enum Platform
{
    Win,
    Linux,
    Mac
}
