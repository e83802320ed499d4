/// <summary>
/// The sounds SoundControl plays: UI sounds and battle sounds.
/// </summary>
public enum SoundsType
{
    BaseClick,
    MainButtonsClick,
    NewLevel,
    ShopBuy,
    TaskRefuse,
    TutorInfo,
    RocketExplodeSound,
    FirstEnemySound,
    WinSound,
    LooseSound,
    TurretDeathSound,
    GeneratorEnergyCollectSound,
    SetTurretOnFieldSound
}
