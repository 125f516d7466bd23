/*
 * An account as read from a server answer, passed back to CBManager.instance to load its
 * inventory, contacts or files, or to save its customData. The results of those calls arrive
 * through CBManager's events, not as return values.
 */
using System.Collections;

[System.Serializable]
public class CBUser 
{
    private long _id;
    private string _username = string.Empty;
    public Hashtable customData = new Hashtable();

    public CBUser(){}

    public long id { get{return _id;} }
    public string username { get{return _username;} }

    /// <summary>
    /// CBManager.ToUser calls this on a new T, and UpdateUser calls it on an existing user; keys
    /// that are absent keep the values the user already has.
    /// </summary>
    public virtual void fromHashtable(Hashtable hashtable)
    {
        if (hashtable.ContainsKey("Id") && hashtable["Id"] != null)
            long.TryParse(hashtable["Id"].ToString(), out _id);

        if (hashtable.ContainsKey("Username") && hashtable["Username"] != null)
            _username = hashtable["Username"].ToString();

        if (hashtable.ContainsKey("CustomData") && hashtable["CustomData"] is Hashtable)
            customData = (Hashtable)hashtable["CustomData"];
    }

    public virtual void LoadInventory()
    {
        CBManager.instance.LoadInventory(this);
    }

    public virtual void LoadContacts(CBManager.eContactType contactType)
    {
        CBManager.instance.LoadContacts(this, contactType);
    }

    public virtual void LoadFiles()
    {
        CBManager.instance.LoadUserFiles(this);
    }

    public virtual void Update()
    {
        CBManager.instance.UpdateUser(this);
    }
}
