/*
 * Read-only news entry that CBManager.LoadNews builds from each table in the answer's results.
 * Keys that are missing or null keep empty strings. date stays DateTime.MinValue when the Date
 * text is missing or cannot be read by DateTime.TryParse under the current culture.
 */
using System;
using System.Collections;

[System.Serializable]
public class CBNews 
{
    private string _subject = string.Empty;
    private DateTime _date;
    private string _message = string.Empty;
    private string _url = string.Empty;

    public CBNews(Hashtable hashtable)
    {
        if (hashtable.ContainsKey("Subject") && hashtable["Subject"] != null)
            _subject = hashtable["Subject"].ToString();

        if (hashtable.ContainsKey("Date") && hashtable["Date"] != null)
            DateTime.TryParse(hashtable["Date"].ToString(), out _date);

        if (hashtable.ContainsKey("Message") && hashtable["Message"] != null)
            _message = hashtable["Message"].ToString();

        if (hashtable.ContainsKey("Url") && hashtable["Url"] != null)
            _url = hashtable["Url"].ToString();
    }

    public string subject { get{return _subject;} }
    public DateTime date { get{return _date;} }
    public string message { get{return _message;} }
    public string url { get{return _url;} }
}
