/*
 * Extends CBUser with typed first name, last name, position and coin properties that read and
 * write string entries in customData. The constructor and fromHashtable both make sure the four
 * keys exist, and private helpers convert Vector3 and int values to and from their stored text.
 */
using UnityEngine;
using System.Collections;

public class MyUser : CBUser 
{
    public MyUser() : base()
    {
        customData.Add("FirstName", string.Empty);
        customData.Add("LastName", string.Empty);
        customData.Add("Position", string.Empty);
        customData.Add("Coins", "0");
    }
         
    public string FirstName
    {
        get
        {
            return customData["FirstName"].ToString();
        }
        
        set
        {
            customData["FirstName"] = value;
        }
    }
    
    public string LastName
    {
        get
        {
            return customData["LastName"].ToString();
        }
        
        set
        {
            customData["LastName"] = value;
        }
    }
    
    /// <summary>
    /// Stored as "x|y|z", so (1, 2.5, 0) becomes "1|2.5|0"; an empty entry reads back as
    /// Vector3.zero.
    /// </summary>
    public Vector3 Position
    {
        get
        {                
            return toVector3(customData["Position"].ToString());
        }
        
        set
        {
            customData["Position"] = fromVector3(value);
        }
    } 

    public int Coins
    {
        get
        {
            // Stored as text; a value that is not an integer reads as 0.
            return toInt(customData["Coins"].ToString());
            
        }

        set
        {
            customData["Coins"] = value.ToString();
        }
    }
    
    /// <summary>
    /// Loaded data may lack these keys, so after base loading they are refilled with the same
    /// defaults the constructor uses.
    /// </summary>
    public override void fromHashtable(Hashtable hash)
    {
        base.fromHashtable(hash);

        if (!customData.ContainsKey("FirstName"))
            customData.Add("FirstName", string.Empty);
        if (!customData.ContainsKey("LastName"))
            customData.Add("LastName", string.Empty);
        if (!customData.ContainsKey("Position"))
            customData.Add("Position", string.Empty);
        if (!customData.ContainsKey("Coins"))
            customData.Add("Coins", "0");
    }
    
    private string fromVector3(Vector3 vec)
    {
        return string.Format("{0}|{1}|{2}", vec.x, vec.y, vec.z);
    }
    
    private Vector3 toVector3(string text)
    {            
        if(string.IsNullOrEmpty(text))
            return Vector3.zero;
        
        // Expects exactly the three parts written by fromVector3.
        string[] arr = text.Split('|');            
        return new Vector3(float.Parse(arr[0]), float.Parse(arr[1]), float.Parse(arr[2]));
    }

    private int toInt(string value)
    {
        int iValue;
        if (int.TryParse(value, out iValue))
        {
            return iValue;
        }
        return 0;
    }
}
