/*
 * Read-only view of one mail, filled once by the constructor from the Hashtable of a mail/list
 * answer. Keys that are missing or null leave the defaults: id 0, empty subject and message, and
 * DateTime.MinValue.
 */
using System;
using System.Collections;

[System.Serializable]
public class CBMail 
{
    private long _id;
    private CBUser _fromUser = new CBUser();
    private DateTime _sendDate;
    private string _subject = string.Empty;
    private string _message = string.Empty;

    public CBMail(Hashtable hashtable)
    {
        if (hashtable.ContainsKey("Id") && hashtable["Id"] != null)
            long.TryParse(hashtable["Id"].ToString(), out _id);

        // The sender is read into the CBUser made with the field, so a missing or non-table
        // FromUser leaves a user with id 0 and an empty username.
        if (hashtable.ContainsKey("FromUser") && hashtable["FromUser"] is Hashtable)
            _fromUser.fromHashtable((Hashtable)hashtable["FromUser"]);

        // Uses the current culture's date formats; text it cannot read leaves DateTime.MinValue.
        if (hashtable.ContainsKey("SendDate") && hashtable["SendDate"] != null)
            DateTime.TryParse(hashtable["SendDate"].ToString(), out _sendDate);

        if (hashtable.ContainsKey("Subject") && hashtable["Subject"] != null)
            _subject = hashtable["Subject"].ToString();

        if (hashtable.ContainsKey("Message") && hashtable["Message"] != null)
            _message = hashtable["Message"].ToString();
    }

    public long id { get{return _id;} }
    public CBUser fromUser { get{return _fromUser;} }
    public DateTime sendDate { get{return _sendDate;} }
    public string subject { get{return _subject;} }
    public string message { get{return _message;} }
}
