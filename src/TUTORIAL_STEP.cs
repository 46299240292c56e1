/// <summary>
/// Tutorial steps compared with TutorialManager.pasoTuto.
/// </summary>
public static class TUTORIAL_STEP
{
    public const int PUNCH_HEADING = 2;
    public const int FIGHT_BOSS = 3;
    public const int BOSS_DEFEAT = 4;
}
