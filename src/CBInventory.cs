/*
 * Holds one inventory item read from a server answer's Hashtable and hands it back to
 * CBManager.instance to be saved or removed, with each outcome raised as a CBManager event.
 * fromHashtable fills only keys that are present and not null, so the other fields keep their
 * values.
 */
using System.Collections;

[System.Serializable]
public class CBInventory 
{
    private long _id;
    public string name = string.Empty;
    public int quantity;
    public Hashtable customData = new Hashtable();

    public CBInventory(){}
    public CBInventory(Hashtable hashtable)
    {
        this.fromHashtable(hashtable);
    }

    public long id { get{return _id;} }

    public virtual void fromHashtable(Hashtable hashtable)
    {
        // Text that is not a number, such as "12x", sets id to 0, since TryParse writes 0 on
        // failure; Quantity below works the same way.
        if (hashtable.ContainsKey("Id") && hashtable["Id"] != null)
            long.TryParse(hashtable["Id"].ToString(), out _id);

        if (hashtable.ContainsKey("Name") && hashtable["Name"] != null)
            name = hashtable["Name"].ToString();

        if (hashtable.ContainsKey("Quantity") && hashtable["Quantity"] != null)
            int.TryParse(hashtable["Quantity"].ToString(), out quantity);

        // The answer's own table is kept, not copied.
        if (hashtable.ContainsKey("CustomData") && hashtable["CustomData"] is Hashtable)
            customData = (Hashtable)hashtable["CustomData"];
    }

    /// <summary>
    /// Saves the item for the logged user: a new one is added, a listed one changed.
    /// </summary>
    public virtual void Update()
    {
        CBManager.instance.UpdateInventory(this);
    }

    public virtual void Remove()
    {
        CBManager.instance.RemoveInventory(this);
    }
}
