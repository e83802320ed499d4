/// <summary>
/// Where the player is: the main menu (the Bridge scene) or a battle.
/// </summary>
public enum GameState
{
    Bridge,
    Battle
}
