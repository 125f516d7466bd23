/*
 * Describes a leaderboard parsed from JSON and forwards score queries and submissions for it to
 * CBManager.instance, plus a plain holder for one returned score row. The leaderboard's query
 * methods pass its id with the chosen interval and options, while Score passes the whole object.
 * CBLeaderboardScore only stores rank, user and score as set through its constructor or
 * Initialize.
 */
using SimpleJSON;

/// <summary>
/// Time window selector passed through with each highscore query.
/// </summary>
public enum CBLeaderboardInterval
{
    Total,
    Month,
    Week,
    Today
}

[System.Serializable]
public class CBLeaderboard 
{
    private long _id;
    private string _title = string.Empty;
    private string _description = string.Empty;
    
    public CBLeaderboard(){}
	public CBLeaderboard(string jsonString)
	{
        this.fromJson(jsonString);
	}

    public long id { get{return _id;} }
    public string title { get{return _title;} }
    public string description { get{return _description;} }

    /// <summary>
    /// Same rule as the other readers: a missing or null key keeps the current field value, and a
    /// non-numeric Id becomes 0.
    /// </summary>
    public virtual void fromJson(string jsonString)
    {     
        var hashtable = MiniJsonExtensions.hashtableFromJson(jsonString);

        if (hashtable != null)
        {
            if (hashtable.ContainsKey("Id") && hashtable["Id"] != null)
                long.TryParse(hashtable["Id"].ToString(), out _id);

            if (hashtable.ContainsKey("Title") && hashtable["Title"] != null)
                _title = hashtable["Title"].ToString();

            if (hashtable.ContainsKey("Description") && hashtable["Description"] != null)
                _description = hashtable["Description"].ToString();
        }
    }

    /// <summary>
    /// With no arguments this asks for the Total interval and page 1.
    /// </summary>
    public virtual void Highscore(CBLeaderboardInterval timeInterval = CBLeaderboardInterval.Total, int pageNumber = 1)
    {
        CBManager.instance.LeaderboardHighscore(_id, timeInterval, pageNumber);
    }
    
    public virtual void Highscore(CBLeaderboardInterval timeInterval, bool highestScorePerPlayer, bool sumScoresPerPlayer, int pageNumber)
    {        
        CBManager.instance.LeaderboardHighscore(_id, timeInterval, highestScorePerPlayer, sumScoresPerPlayer, pageNumber);
    }
    
    public virtual void HighscoreForAccount(CBUser user, CBLeaderboardInterval timeInterval = CBLeaderboardInterval.Total)
    {        
        CBManager.instance.LeaderboardHighscoreForAccount(_id, timeInterval, user);
    }
    
    public virtual void HighscoreForAccount(CBUser user, CBLeaderboardInterval timeInterval, bool highestScorePerPlayer, bool sumScoresPerPlayer)
    {        
        CBManager.instance.LeaderboardHighscoreForAccount(_id, timeInterval, highestScorePerPlayer, sumScoresPerPlayer, user);
    }
    
    /// <summary>
    /// The score travels as a string, unchanged, and the whole leaderboard rather than its id is
    /// handed on.
    /// </summary>
    public virtual void Score(string score)
    {        
        CBManager.instance.LeaderboardScore(this, score);
    }
}

/// <summary>
/// CB leaderboard score.
/// </summary>
public class CBLeaderboardScore
{
    private string _rank;
    private CBUser _user;
    private string _score;

    public CBLeaderboardScore(){}
    public CBLeaderboardScore(string rank, CBUser user, string score)
    {
        Initialize(rank, user, score);
    }

    public string rank
    {
        get { return _rank; }
    }

    public CBUser user
    {
        get { return _user; }
    }

    public string score
    {
        get { return _score; }
    }

    /// <summary>
    /// Overwrites all three values at once; rank and score stay strings, so no numeric check
    /// happens here.
    /// </summary>
    public void Initialize(string rank, CBUser user, string score)
    {
        _rank = rank;
        _user = user;
        _score = score;
    }
}
