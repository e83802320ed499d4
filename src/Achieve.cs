/// <summary>
/// The achievements whose progress PlayerController.ReturnAchieveProgress reports.
/// </summary>
public enum Achieve
{
    /// <summary>
    /// Members take the default values 0 to 18 in this order, so inserting or reordering a member
    /// changes the number of each member after it.
    /// </summary>
    DestroyEnemies,
    TurretMaxUpgrade,
    SpeedUp,
    PlayerRank,
    LevelsBeaten,
    CollectedStars,
    CollectedEnergy,
    GunsBuilt,
    ClothesBought,
    PsychoBuilt,
    CollectedCrystals,
    TurretsDigged,
    RocketsBuilt,
    GetTop,
    SlowerBuilt,
    ElectroBuilt,
    PVOBuilt,
    GeneratorsBuilt,
    WavesSurvived
}
