/// <summary>
/// The main menu's windows; the value is the index into MainMenuController.menuWindows.
/// </summary>
public enum MenuWindows
{
    Basic,
    Play,
    Character,
    Upgrade,
    Market,
    Achievements,
    Level,
    Help,
    Top
}
