/// <summary>
/// What a daily task counts; TaskLine shows it with the localized "Task_" + action text.
/// </summary>
public enum TaskAction
{
    BuildTuret,
    Destroy,
    CollectEnergy,
    SpeedUp,
    WinBattles,
    WinStars,
    GetAchievement,
    BuyUpgrade,
    NewLevel,
    ReachLevel3,
    ChangeWear,
    BuyClothes
}
