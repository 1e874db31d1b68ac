/// <summary>
/// Holds only an enum with two values, onWin and onLoss.
/// </summary>
public static class SC_DailyMission
{
    public enum e_statecalled
    {
        onWin,
        onLoss
    }
}
