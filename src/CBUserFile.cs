/*
 * A stored file as listed by CBManager.LoadUserFiles, holding its id and the address it can be
 * fetched from. Remove deletes it by id through CBManager.instance, and the outcome is raised as
 * OnUserFileRemoved.
 */
using System.Collections;

[System.Serializable]
public class CBUserFile 
{
    private long _id;
    private string _url = string.Empty;

    public CBUserFile(){}
    public CBUserFile(Hashtable hashtable)
    {
        if (hashtable.ContainsKey("Id") && hashtable["Id"] != null)
            long.TryParse(hashtable["Id"].ToString(), out _id);

        if (hashtable.ContainsKey("Url") && hashtable["Url"] != null)
            _url = hashtable["Url"].ToString();
    }

    public long id { get{return _id;} }
    public string url { get{return _url;} }

    public virtual void Remove()
    {
        CBManager.instance.RemoveUserFile(this);
    }
}
