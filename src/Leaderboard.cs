/// <summary>
/// Immutable pair of a leaderboard name and its Android identifier, both set once by the
/// constructor.
/// </summary>
public class Leaderboard
{
    #region Constructors

    public Leaderboard(string name, string androidId)
    {
        this.name = name;
        this.androidId = androidId;
    }

    #endregion

    #region Properties

    public string name { get; private set; }
    public string androidId { get; private set; }

    #endregion
}
