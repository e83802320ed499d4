/// <summary>
/// Result types WebManager.PostResults sends: 0 as "survival", 2 as "stars".
/// </summary>
public enum ResultType
{
    Survival = 0,
    AllLevels = 2
}
