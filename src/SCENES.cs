/// <summary>
/// Keys of Settings.listLevels. NONE means no scene chosen and has no entry in the map.
/// </summary>
public enum SCENES
{
    NONE = 0,
    MAIN,
    GAMEPLAYINFINITO,
    LOGIN,
    FEED,
    CONFIG,
    RANKING,
    CHALLENGE,
    ABOUT,
    PROFILE,
    STORE,
    WORLDCUP,
    EMPTY,
    LOGOLOADING,
    NOOPTIMIZADO
}
