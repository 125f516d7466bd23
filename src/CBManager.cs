/*
 * Client for a game-services server. Each public call builds a form of name and value pairs,
 * always led by IdAccount, and posts it to url plus a route in a coroutine. The parsed answer goes
 * to a callback that raises exactly one event. No call returns data, so listeners must subscribe
 * to the matching event before calling. Login sets the logged user whose id every later form
 * carries. On failure the event gets a null, empty or default result together with the error text.
 */
using System;
using System.Collections;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The client's entry point: each call posts a form to the server at url, waits for the JSON
/// answer in a coroutine and raises its event with the objects read from it, or with the server's
/// error text.
/// </summary>
public class CBManager : MonoBehaviour
{
    public enum eContactType
    {
        Friend,
        Request,
        Ignore
    }

    /// <summary>
    /// Set in Awake, so the Update, Remove and Load methods of the data classes need a CBManager
    /// that has already woken; a second manager replaces the first.
    /// </summary>
    public static CBManager instance;

    /// <summary>
    /// The server's address, ending with a slash.
    /// </summary>
    public string url = "http://127.0.0.1:8080/";

    /// <summary>
    /// Null until a login succeeds; isAuthenticated and the IdAccount field of every form follow
    /// it.
    /// </summary>
    private CBUser _loggedUser;

    public CBUser loggedUser { get{return _loggedUser;} }
    public bool isAuthenticated { get{return _loggedUser != null;} }

    public event Action<CBUser, string> OnCreateUser, OnLogin, OnUpdateUser;
    public event Action OnLogout;
    public event Action<bool, string> OnDeleteUser;
    public event Action<bool, string, bool> OnUserExists;
    public event Action<CBLeaderboard, string> OnLeaderboardLoaded;
    public event Action<CBLeaderboardScore[], int, int, string> OnLeaderboardHighscore;
    public event Action<bool, string> OnLeaderboardScore;
    public event Action<CBLeaderboardScore, int, string> OnLeaderboardHighscoreForAccount;
    public event Action<CBAchievement[], string> OnAchievementsLoaded;
    public event Action<bool, string> OnAchievementProgress;
    public event Action<CBUser[], string> OnContactsLoaded;
    public event Action<bool, string> OnContactAdded, OnContactRemoved;
    public event Action<CBInventory[], string> OnInventoryLoaded;
    public event Action<bool, string> OnInventoryUpdated, OnInventoryRemoved;
    public event Action<CBUserFile[], string> OnUserFilesLoaded;
    public event Action<bool, string> OnUserFileUpdated, OnUserFileRemoved;
    public event Action<CBNews[], int, int, string> OnNewsLoaded;
    public event Action<CBMail[], int, int, string> OnMailLoaded;
    public event Action<bool, string> OnMailSend, OnMailRemoved;

    void Awake()
    {
        instance = this;
    }

    #region Users
    /// <summary>
    /// Creating an account does not log it in: _loggedUser is left as it was.
    /// </summary>
    public void CreateUser<T>(string username, string password, string email, Hashtable customData) where T : CBUser, new()
    {
        Send("users/create", Form("Username", username, "Password", password, "Email", email, "CustomData", customData.toJson()),
            (result, error) => OnCreateUser?.Invoke(ToUser<T>(result, "user"), error));
    }

    public void Login<T>(string username, string password) where T : CBUser, new()
    {
        Send("users/login", Form("Username", username, "Password", password), (result, error) =>
        {
            // Set on every answer, to null when the login fails, so a failed login also drops the
            // user who was logged in before.
            _loggedUser = ToUser<T>(result, "user");
            OnLogin?.Invoke(_loggedUser, error);
        });
    }

    public void Logout()
    {
        // Purely local: no request is sent, and OnLogout is raised at once, during this call.
        _loggedUser = null;
        OnLogout?.Invoke();
    }

    public void UpdateUser(CBUser user)
    {
        // Only the id and customData are sent. On success the same user object is refilled from
        // the answer's user table and passed to the event, so anyone holding that object sees the
        // server's values.
        Send("users/update", Form("Id", user.id, "CustomData", user.customData.toJson()), (result, error) =>
        {
            if (result != null)
                user.fromHashtable((Hashtable)result["user"]);
            OnUpdateUser?.Invoke(result != null ? user : null, error);
        });
    }

    public void DeleteUser(string username, string password)
    {
        Send("users/delete", Form("Username", username, "Password", password),
            (result, error) => OnDeleteUser?.Invoke(result != null, error));
    }

    public void UserExists(string username, string email)
    {
        // exists is read only on success, and it must then be a boolean, because the cast unboxes
        // it.
        Send("users/exists", Form("Username", username, "Email", email),
            (result, error) => OnUserExists?.Invoke(result != null, error, result != null && (bool)result["exists"]));
    }

    public void LoadContacts(CBUser user, eContactType contactType)
    {
        Send("contacts/list", Form("IdUser", user.id, "Type", contactType),
            (result, error) => OnContactsLoaded?.Invoke(Results(result, item => ToUser<CBUser>(item)), error));
    }

    public void SaveContact(string username, eContactType contactType)
    {
        Send("contacts/save", Form("Username", username, "Type", contactType),
            (result, error) => OnContactAdded?.Invoke(result != null, error));
    }

    public void RemoveContact(string username)
    {
        Send("contacts/remove", Form("Username", username),
            (result, error) => OnContactRemoved?.Invoke(result != null, error));
    }
    #endregion

    #region News and Mail
    public void LoadNews(int pageNumber, int limit)
    {
        // After the items the event gets count and pagesCount from the answer; both are 0 on
        // failure.
        Send("news/list", Form("Page", pageNumber, "Limit", limit),
            (result, error) => OnNewsLoaded?.Invoke(Results(result, item => new CBNews(item)), Count(result, "count"), Count(result, "pagesCount"), error));
    }

    public void LoadMails(bool sent)
    {
        Send("mail/list", Form("Sent", sent),
            (result, error) => OnMailLoaded?.Invoke(Results(result, item => new CBMail(item)), Count(result, "count"), Count(result, "pagesCount"), error));
    }

    /// <summary>
    /// With isGroup, toUsername is a comma-separated list of usernames.
    /// </summary>
    public void SendMail(string toUsername, string subject, string message, bool isGroup)
    {
        Send("mail/send", Form("To", toUsername, "Subject", subject, "Message", message, "IsGroup", isGroup),
            (result, error) => OnMailSend?.Invoke(result != null, error));
    }

    public void RemoveMail(long idMail)
    {
        Send("mail/remove", Form("Id", idMail), (result, error) => OnMailRemoved?.Invoke(result != null, error));
    }
    #endregion

    #region Leaderboards and Achievements
    public void LoadLeaderboard(long idLeaderboard)
    {
        // The leaderboard table is written back to JSON text for CBLeaderboard's constructor.
        Send("leaderboards/load", Form("Id", idLeaderboard),
            (result, error) => OnLeaderboardLoaded?.Invoke(result != null ? new CBLeaderboard(((Hashtable)result["leaderboard"]).toJson()) : null, error));
    }

    public void LeaderboardHighscore(long idLeaderboard, CBLeaderboardInterval timeInterval, int pageNumber)
    {
        // The short overloads ask for scores with neither the highest nor the sum per player.
        LeaderboardHighscore(idLeaderboard, timeInterval, false, false, pageNumber);
    }

    public void LeaderboardHighscore(long idLeaderboard, CBLeaderboardInterval timeInterval, bool highestScorePerPlayer, bool sumScoresPerPlayer, int pageNumber)
    {
        Send("leaderboards/highscore", Form("IdLeaderboard", idLeaderboard, "Interval", timeInterval, "Highest", highestScorePerPlayer, "Sum", sumScoresPerPlayer, "Page", pageNumber),
            (result, error) => OnLeaderboardHighscore?.Invoke(Results(result, ToScore), Count(result, "count"), Count(result, "pagesCount"), error));
    }

    public void LeaderboardHighscoreForAccount(long idLeaderboard, CBLeaderboardInterval timeInterval, CBUser user)
    {
        LeaderboardHighscoreForAccount(idLeaderboard, timeInterval, false, false, user);
    }

    public void LeaderboardHighscoreForAccount(long idLeaderboard, CBLeaderboardInterval timeInterval, bool highestScorePerPlayer, bool sumScoresPerPlayer, CBUser user)
    {
        // On failure the event gets a new, empty CBLeaderboardScore and page 0; on success the
        // page comes from the answer's page key.
        Send("leaderboards/account", Form("IdLeaderboard", idLeaderboard, "Interval", timeInterval, "Highest", highestScorePerPlayer, "Sum", sumScoresPerPlayer, "IdUser", user.id),
            (result, error) => OnLeaderboardHighscoreForAccount?.Invoke(result != null ? ToScore((Hashtable)result["score"]) : new CBLeaderboardScore(), Count(result, "page"), error));
    }

    public void LeaderboardScore(CBLeaderboard leaderboard, string score)
    {
        Send("leaderboards/score", Form("IdLeaderboard", leaderboard.id, "Score", score),
            (result, error) => OnLeaderboardScore?.Invoke(result != null, error));
    }

    public void LoadAchievements()
    {
        Send("achievements/list", Form(),
            (result, error) => OnAchievementsLoaded?.Invoke(Results(result, item => new CBAchievement(item.toJson())), error));
    }

    public void AchievementProgress(long idAchievement, int addProgress)
    {
        Send("achievements/progress", Form("IdAchievement", idAchievement, "Progress", addProgress),
            (result, error) => OnAchievementProgress?.Invoke(result != null, error));
    }

    public void AchievementProgress(CBAchievement achievement, int addProgress)
    {
        AchievementProgress(achievement.id, addProgress);
    }
    #endregion

    #region Inventory and Files
    public void LoadInventory(CBUser user)
    {
        Send("inventory/list", Form("IdUser", user.id),
            (result, error) => OnInventoryLoaded?.Invoke(Results(result, item => new CBInventory(item)), error));
    }

    public void UpdateInventory(CBInventory item)
    {
        // An item made with the empty constructor sends Id 0.
        Send("inventory/save", Form("Id", item.id, "Name", item.name, "Quantity", item.quantity, "CustomData", item.customData.toJson()),
            (result, error) => OnInventoryUpdated?.Invoke(result != null, error));
    }

    public void RemoveInventory(CBInventory item)
    {
        Send("inventory/remove", Form("Id", item.id), (result, error) => OnInventoryRemoved?.Invoke(result != null, error));
    }

    public void LoadUserFiles(CBUser user)
    {
        Send("files/list", Form("IdUser", user.id),
            (result, error) => OnUserFilesLoaded?.Invoke(Results(result, item => new CBUserFile(item)), error));
    }

    public void UpdateUserFile(CBUserFile file, byte[] fileData)
    {
        WWWForm form = Form("Id", file.id);
        // The bytes are always labelled screenshot.png and image/png, whatever they hold.
        form.AddBinaryData("File", fileData, "screenshot.png", "image/png");
        Send("files/save", form, (result, error) => OnUserFileUpdated?.Invoke(result != null, error));
    }

    public void RemoveUserFile(CBUserFile file)
    {
        Send("files/remove", Form("Id", file.id), (result, error) => OnUserFileRemoved?.Invoke(result != null, error));
    }

    /// <summary>
    /// The screen as PNG bytes.
    /// </summary>
    public byte[] CaptureScreenShot()
    {
        // The texture is screen-sized, for example 1920 by 1080. ReadPixels copies from the render
        // target active at the moment of the call, so what is captured depends on when in the
        // frame this runs.
        Texture2D texture = new Texture2D(Screen.width, Screen.height);
        texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        texture.Apply();
        return texture.EncodeToPNG();
    }
    #endregion

    #region Requests
    /// <summary>
    /// A form of name and value pairs; the logged account's id is added to each.
    /// </summary>
    WWWForm Form(params object[] fields)
    {
        WWWForm form = new WWWForm();
        // IdAccount always comes first, with "0" when nobody is logged in, so callers pass only
        // their own pairs.
        form.AddField("IdAccount", isAuthenticated ? _loggedUser.id.ToString() : "0");
        // fields alternate name and value: Form("Page", 2, "Limit", 10) adds Page=2 and Limit=10.
        // An odd count makes fields[i + 1] throw. Null values become empty text, enums are sent by
        // name and bools as True or False.
        for (int i = 0; i < fields.Length; i += 2)
            form.AddField(fields[i].ToString(), fields[i + 1] == null ? string.Empty : fields[i + 1].ToString());
        return form;
    }

    void Send(string action, WWWForm form, Action<Hashtable, string> onResult)
    {
        // Each call runs in its own coroutine, so several can be in flight at once and their
        // answers can come back in any order.
        StartCoroutine(Request(action, form, onResult));
    }

    /// <summary>
    /// Gives the answer when the server says success, else null and the error text.
    /// </summary>
    IEnumerator Request(string action, WWWForm form, Action<Hashtable, string> onResult)
    {
        WWW www = new WWW(url + action, form);
        yield return www;

        string error = www.error;
        Hashtable result = null;
        // A transport error skips parsing, so the callback gets null and that error.
        if (string.IsNullOrEmpty(error))
        {
            result = MiniJsonExtensions.hashtableFromJson(www.text);
            if (result == null)
                error = "Invalid answer from the server";
            else if (!true.Equals(result["success"]))
            {
                // A failure answer must carry message. result is cleared so that every event sees
                // a failure as a null result.
                error = result["message"].ToString();
                result = null;
            }
        }
        // Each path through the method ends here, so each request calls its callback once and
        // raises its event once.
        onResult(result, error);
    }

    static T ToUser<T>(Hashtable result, string key) where T : CBUser, new()
    {
        // key names the nested table, such as user in {"success":true,"user":{...}}.
        return result == null ? null : ToUser<T>((Hashtable)result[key]);
    }

    static T ToUser<T>(Hashtable hashtable) where T : CBUser, new()
    {
        // new T() lets a caller receive its own CBUser subclass, which can override fromHashtable
        // to read extra keys.
        T user = new T();
        user.fromHashtable(hashtable);
        return user;
    }

    static CBLeaderboardScore ToScore(Hashtable hashtable)
    {
        // Rank, User and Score must all be present, since neither the ToString calls nor the cast
        // are guarded; Rank and Score are passed on as text.
        return new CBLeaderboardScore(hashtable["Rank"].ToString(), ToUser<CBUser>((Hashtable)hashtable["User"]), hashtable["Score"].ToString());
    }

    static T[] Results<T>(Hashtable result, Func<Hashtable, T> read)
    {
        if (result == null)
            return new T[0];
        // results must be an ArrayList whose items are Hashtables; an empty list gives an empty
        // array.
        ArrayList list = (ArrayList)result["results"];
        T[] items = new T[list.Count];
        for (int i = 0; i < items.Length; i++)
            items[i] = read((Hashtable)list[i]);
        return items;
    }

    static int Count(Hashtable result, string key)
    {
        // A missing key gives 0, because Convert.ToInt32(null) is 0. A double is rounded, and a
        // value outside the int range throws OverflowException.
        return result == null ? 0 : Convert.ToInt32(result[key]);
    }
    #endregion
}
