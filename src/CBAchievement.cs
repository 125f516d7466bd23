/*
 * Holds one achievement read from a JSON string and forwards progress updates for it to the shared
 * CBManager instance. fromJson fills the private fields, which the read-only properties expose,
 * and Progress sends only the stored id with the amount.
 */
using SimpleJSON;

[System.Serializable]
public class CBAchievement 
{
    private long _id;
    private string _title = string.Empty;
    private string _description = string.Empty;
    private int _progress;
    private int _finished;
	
    public CBAchievement(){}
	public CBAchievement(string jsonString)
	{
        this.fromJson(jsonString);
	}
	
    public long id { get{return _id;} }
    public string title { get{ return _title; } }
    public string description { get{return _description;} }
    public int progress { get{return _progress;} }
    public int finished { get{return _finished;} }

    /// <summary>
    /// A key that is absent or null leaves its field at its current value, so a fresh object keeps
    /// 0 or the empty string.
    /// </summary>
    public virtual void fromJson(string jsonString)
    {
        var hashtable = MiniJsonExtensions.hashtableFromJson(jsonString);

        if (hashtable != null)
        {
            // An Id that fails to parse still resets _id to 0, since TryParse always writes its
            // out argument.
            if (hashtable.ContainsKey("Id") && hashtable["Id"] != null)
                long.TryParse(hashtable["Id"].ToString(), out _id);

            if (hashtable.ContainsKey("Title") && hashtable["Title"] != null)
                _title = hashtable["Title"].ToString();

            if (hashtable.ContainsKey("Description") && hashtable["Description"] != null)
                _description = hashtable["Description"].ToString();

            if (hashtable.ContainsKey("Progress") && hashtable["Progress"] != null)
                if (!int.TryParse(hashtable["Progress"].ToString(), out _progress))
                    _progress = 0;

            if (hashtable.ContainsKey("Finished") && hashtable["Finished"] != null)
                if (!int.TryParse(hashtable["Finished"].ToString(), out _finished))
                    _finished = 0;
        }
    }
        
    public virtual void Progress(int addProgress)
    {        
        CBManager.instance.AchievementProgress(_id, addProgress);
    }
}
