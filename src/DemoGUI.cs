/*
 * Draws a single draggable-free IMGUI window that exercises a CBManager backend client: accounts,
 * custom user data, leaderboards, achievements, contacts, inventory, user files, news and mail,
 * each on its own tab. Each button press sets busy, clears the result log and starts a CBManager
 * request; the reply comes back through the handlers that OnEnable subscribes, which store the
 * returned data, write textLog and clear busy. While busy is set, DoWindow draws only a wait
 * label, so a second request cannot be started from the window until a handler clears it. Several
 * handlers do not clear busy themselves but start a reload, and they leave busy to the reload's
 * handler. OnEnable must run before any request, and OnDisable removes the same subscriptions.
 */
using System;
using System.Collections;
using UnityEngine;

public class DemoGUI : MonoBehaviour
{    
    #region Variables
    /// <summary>
    /// Sized and centred once in Start, then replaced every frame by the rect that GUI.Window
    /// returns in OnGUI, so the same rect is handed back on the next frame.
    /// </summary>
    private Rect window;
    
    // Active Tab
    private eTabView currentView = eTabView.News;
    /// <summary>
    /// Picks which Display method the switch in DoWindow draws. UserLogin also serves the "User"
    /// tab shown to a signed-in user. The field starts at News, which is why the first OnEnable
    /// requests news.
    /// </summary>
    private enum eTabView
    {
        UserCreate,
        UserLogin,
        CustomData,
        Leaderboard,
        Achievements,
        Friends,
        Inventory,
        UserFiles,
        News,
        Mail
    }
    
    // Log variable
    private string textLog = string.Empty;

    // Create User
    private string createUsername = string.Empty;
    private string createPassword = string.Empty;
    private string createEmail = string.Empty;
    private string createFirstName = string.Empty;
    private string createLastName = string.Empty;
    /// <summary>
    /// Every form keeps an error string like this one. It is shown as a red label beside that
    /// form's button and is set by the form's own input checks or, for contacts, inventory, files
    /// and mail, by a failing result handler.
    /// </summary>
    private string createError = string.Empty;
    
    // Login User
    private string loginUsername = string.Empty;
    private string loginPassword = string.Empty;
    private string loginError = string.Empty;
    
    // Exists User
    private string existUsernameEmail = string.Empty;
    private string existError = string.Empty;

    // Delete User
    private string deleteUserUsername = string.Empty;
    private string deleteUserPassword = string.Empty;
    private string deleteUserError = string.Empty;
    
    // User Custom Data
    private string customDataKey = string.Empty;
    private string customDataValue = string.Empty;
    private string customDataError = string.Empty;

    // Leaderboard
    private CBUser user;
    /// <summary>
    /// The board currently chosen. While it is null, the Leaderboard tab shows the id form; once
    /// set, it shows the score form. OnLeaderboardLoaded sets it, and both "Change Leaderboard" and
    /// OnUserLogout set it back to null.
    /// </summary>
    private CBLeaderboard leaderboard;
    private CBLeaderboardScore leaderboardMyScore;
    private int leaderboardMyPage;  
    
    /// <summary>
    /// Raw text from the id field. It is parsed as a long only when Load is pressed.
    /// </summary>
    private string leaderboardId = string.Empty;
    /// <summary>
    /// Raw text from the score field. It is passed to Score unparsed.
    /// </summary>
    private string leaderboardScore = string.Empty;
    private string leaderboardError = string.Empty;
    
    // Achievements
    private CBAchievement[] achievements;
    
    private string achievementId = string.Empty;
    private string achievementProgress = string.Empty;
    private string achievementError = string.Empty;
    
    // Friends
    private CBUser[] friends;
    /// <summary>
    /// Selects which contact list is loaded and titled. It also decides whether the action button
    /// is Accept or Add, and which type Add saves.
    /// </summary>
    private CBManager.eContactType contactType;
    private string friendName = string.Empty;
    private string friendError = string.Empty;

    // Inventory
    private CBInventory[] inventoryItems;
    
    private string inventoryName = string.Empty;
    private string inventoryQuantity = string.Empty;
    private string inventoryCustomKey = string.Empty;
    private string inventoryCustomValue = string.Empty;
    private string inventoryError = string.Empty;

    // User Files
    private CBUserFile[] userFiles;
    
    private string userFilesError = string.Empty;
    
    // News
    private CBNews[] news;
    
    // Mail
    private CBMail[] mails;
    
    private string mailTo = string.Empty;
    private string mailSubject = string.Empty;
    private string mailMessage = string.Empty;
    private string mailError = string.Empty;

    // Busy flag
    private bool busy = false;
    #endregion
    
    #region Main functions
    void Start()
    {
        // Integer centring of a 700 by 400 window. For example, a 1280 by 720 screen gives x = 580
        // / 2 = 290 and y = 320 / 2 = 160. A screen narrower than 700 gives a negative x, for
        // example 640 gives -30.
        this.window = new Rect((Screen.width - 700) / 2, (Screen.height - 400) / 2, 700, 400);
    }
    
    /// <summary>
    /// Finds the manager with FindObjectOfType and uses the result without a null check, so a
    /// CBManager must exist in the scene when this component is enabled. Each handler is added once
    /// here and removed once in OnDisable.
    /// </summary>
    void OnEnable()
    {
        // Attach events
        CBManager manager = (CBManager)FindObjectOfType(typeof(CBManager));
        
        // Users
        manager.OnCreateUser += OnUserCreate;
        manager.OnLogin += OnUserLogin;
        manager.OnLogout += OnUserLogout;
        manager.OnUpdateUser += OnUserUpdate;
        manager.OnDeleteUser += OnUserDelete;
        manager.OnUserExists += OnUserExists;
        
        // Leaderboard
        manager.OnLeaderboardLoaded += OnLeaderboardLoaded;
        manager.OnLeaderboardHighscore += OnLeaderboardHighscore;
        manager.OnLeaderboardScore += OnLeaderboardScore;
        manager.OnLeaderboardHighscoreForAccount += OnLeaderboardHighscoreForAccount;
        
        // Achievements
        manager.OnAchievementsLoaded += OnAchievementsLoaded;
        manager.OnAchievementProgress += OnAchievementProgress;
        
        // Contacts
        manager.OnContactsLoaded += OnFriendsLoaded;
        manager.OnContactAdded += OnFriendAdded;
        manager.OnContactRemoved += OnFriendRemoved;
        
        // Inventory
        manager.OnInventoryLoaded += OnInventoryLoaded;
        manager.OnInventoryUpdated += OnInventoryUpdated;
        manager.OnInventoryRemoved += OnInventoryRemoved;
        
        // User Files
        manager.OnUserFilesLoaded += OnUserFilesLoaded;
        manager.OnUserFileUpdated += OnUserFileUpdated;
        manager.OnUserFileRemoved += OnUserFileRemoved;
        
        // News
        manager.OnNewsLoaded += OnNewsLoaded;
        
        // Mail
        manager.OnMailLoaded += OnMailLoaded;
        manager.OnMailSend += OnMailSend;
        manager.OnMailRemoved += OnMailRemoved;
        
        // Only the News tab loads data on enable. busy is set before the call so the window shows
        // the wait label until OnNewsLoaded clears it. The arguments match the ones the News tab
        // button sends.
        if (currentView == eTabView.News)
        {
            busy = true;
            manager.LoadNews(1, 3);
        }
    }
    
    /// <summary>
    /// Mirrors every subscription made in OnEnable, pair by pair, so that a disabled component
    /// stops receiving results. This method reaches the manager through the static instance rather
    /// than a scene search.
    /// </summary>
    void OnDisable()
    {
        // Deattach events
        
        // Users
        CBManager.instance.OnCreateUser -= OnUserCreate;
        CBManager.instance.OnLogin -= OnUserLogin;
        CBManager.instance.OnLogout -= OnUserLogout;
        CBManager.instance.OnUpdateUser -= OnUserUpdate;
        CBManager.instance.OnDeleteUser -= OnUserDelete;
        CBManager.instance.OnUserExists -= OnUserExists;
        
        // Leaderboard
        CBManager.instance.OnLeaderboardLoaded -= OnLeaderboardLoaded;
        CBManager.instance.OnLeaderboardHighscore -= OnLeaderboardHighscore;
        CBManager.instance.OnLeaderboardScore -= OnLeaderboardScore;
        CBManager.instance.OnLeaderboardHighscoreForAccount -= OnLeaderboardHighscoreForAccount;
        
        // Achievements
        CBManager.instance.OnAchievementsLoaded -= OnAchievementsLoaded;
        CBManager.instance.OnAchievementProgress -= OnAchievementProgress;
        
        // Contacts
        CBManager.instance.OnContactsLoaded -= OnFriendsLoaded;
        CBManager.instance.OnContactAdded -= OnFriendAdded;
        CBManager.instance.OnContactRemoved -= OnFriendRemoved;
        
        // Inventory
        CBManager.instance.OnInventoryLoaded -= OnInventoryLoaded;
        CBManager.instance.OnInventoryUpdated -= OnInventoryUpdated;
        CBManager.instance.OnInventoryRemoved -= OnInventoryRemoved;
        
        // User Files
        CBManager.instance.OnUserFilesLoaded -= OnUserFilesLoaded;
        CBManager.instance.OnUserFileUpdated -= OnUserFileUpdated;
        CBManager.instance.OnUserFileRemoved -= OnUserFileRemoved;
        
        // News
        CBManager.instance.OnNewsLoaded -= OnNewsLoaded;
        
        // Mail
        CBManager.instance.OnMailLoaded -= OnMailLoaded;
        CBManager.instance.OnMailSend -= OnMailSend;
        CBManager.instance.OnMailRemoved -= OnMailRemoved;
    }

    #endregion
    
    #region Events
    // User logic
    void OnUserCreate(CBUser user, string error)
    {
        Debug.LogWarning("*** User created ***");
        // A non-null user marks success. The log then lists the new account's id, username and
        // custom fields through DisplayLogUser. On failure, the "ERROR: " prefix is what makes
        // DisplayLog draw the text in red.
        if (user != null)
        {
            this.textLog = "User created" + DisplayLogUser(user);
        }
        else
        {
            this.textLog = "ERROR: " + error;
        }
        this.busy = false;
    }
    
    void OnUserLogin(CBUser user, string error)
    {
        Debug.LogWarning("*** User logged in ***");
        // Same shape as OnUserCreate. A non-null user is a successful sign-in, and busy is cleared
        // in both cases.
        if (user != null)
        {
            this.textLog = "User logged in" + DisplayLogUser(user);
        }
        else
        {
            this.textLog = "ERROR: " + error;            
        }
        this.busy = false;
    }
    
    void OnUserLogout()
    {
        // Drops every per-user cache. The Achievements, Contacts, Inventory and Files tab buttons
        // fetch data only while their cache is null, so the next account to sign in gets fresh
        // data instead of the previous account's. busy is left alone because Logout is called
        // without setting it.
        this.leaderboard = null;
        this.achievements = null;
        this.friends = null;
        this.inventoryItems = null;
        this.userFiles = null;
        this.user = null;
    }
    
    void OnUserUpdate(CBUser user, string error)
    {
        Debug.LogWarning("*** User updated ***");
        if (user != null)
        {
            this.textLog = "User updated" + DisplayLogUser(user);
        }
        else
        {
            this.textLog = "ERROR: " + error;
        }
        this.busy = false;
    }
    
    void OnUserDelete(bool success, string error)
    {
        Debug.LogWarning("*** User deleted ***");
        // Only a success flag comes back, so the log cannot show which account was removed.
        if (success)
        {
            this.textLog = "User deleted";
        }
        else
        {
            this.textLog = "ERROR: " + error;
        }
        this.busy = false;
    }
    
    void OnUserExists(bool success, string error, bool userExists)
    {
        Debug.LogWarning("*** User exists ***");
        // success says whether the check itself completed, while userExists is the answer.
        // Concatenating the bool prints "True" or "False".
        if (success)
        {
            this.textLog = "User exists: " + userExists;
        }
        else
        {
            this.textLog = "ERROR: " + error;
        }
        this.busy = false;
    }
        
    // Leaderboard
    void OnLeaderboardLoaded(CBLeaderboard leaderboard, string error)
    {
        // Produces "Leaderboard loaded" or "Leaderboard not loaded", depending on whether a board
        // came back.
        Debug.LogWarning("*** Leaderboard " + (leaderboard == null ? "not " : string.Empty) + "loaded ***");
        // Stored even when null, so a failed load leaves the tab on the id form.
        this.leaderboard = leaderboard;
        if (leaderboard != null)
        {
            // First link of a chain: this request's reply arrives in OnLeaderboardHighscore, which
            // asks for the account's own score, and that handler clears busy. busy therefore stays
            // set here. Only the failure branch below clears it.
            leaderboard.Highscore(CBLeaderboardInterval.Total);
        }
        else
        {
            this.textLog = "Leaderboard has not been found";
            this.busy = false;            
        }
    }
    
    void OnLeaderboardHighscore(CBLeaderboardScore[] scores, int count, int pagesCount, string error)
    {
        // count and pagesCount are only written to the console. The log lists just the entries in
        // this page of scores.
        Debug.LogWarning("*** Leaderboard Highscore: " + scores.Length + "/" + count + " ***");
        this.textLog = string.Empty;
        foreach (CBLeaderboardScore score in scores)
        {
            // A newline goes only between entries, never before the first. Two scores give, for
            // example, "1) a = 900\n2) b = 750".
            this.textLog += (textLog == string.Empty ? string.Empty : "\n") + score.rank + ") " + score.user.username + " = " + score.score;
        }
        // Busy stays set for the follow-up request. That request's handler appends to the log
        // built above rather than replacing it, and clears busy.
        // Second step of the chain: fetches the signed-in account's own score so it can be shown
        // under the list.
        this.leaderboard.HighscoreForAccount(CBManager.instance.loggedUser);
    }
    
    void OnLeaderboardHighscoreForAccount(CBLeaderboardScore score, int page, string error)
    {
        Debug.LogWarning("*** Leaderboard Highscore for Account: #" + score.rank + " - " + score.score + " ***");
        // A blank line separates the own score from a non-empty ranking. With no ranking, the log
        // starts directly with text such as "My score: 3) 120". This is the end of the highscore
        // chain, so busy is cleared here.
        this.textLog += (textLog == string.Empty ? string.Empty : "\n\n") + "My score: " + score.rank + ") " + score.score;
        this.busy = false;
    }
    
    void OnLeaderboardScore(bool success, string error)
    {
        Debug.LogWarning("*** Leaderboard score saved: " + success + " ***");
        // The board is refreshed with Highscore() whatever the outcome. That runs the same
        // two-step chain as a load and clears busy at its end.
        this.leaderboard.Highscore();
    }
    
    // Achievements logic
    void OnAchievementsLoaded(CBAchievement[] achievements, string error)
    {
        Debug.LogWarning("*** Achievements loaded: " + achievements.Length + " ***");
        this.achievements = achievements;
        this.textLog = string.Empty;
        foreach (CBAchievement achievement in achievements)
        {
            // One line per achievement in the form "id - title: progress/finished". The array is
            // also kept, because the Save button in DisplayAchievements searches it by id.
            this.textLog += (textLog == string.Empty ? string.Empty : "\n") + achievement.id + " - " + achievement.title + ": " + achievement.progress + "/" + achievement.finished;
        }
        this.busy = false;
    }
    
    void OnAchievementProgress(bool success, string error)
    {
        Debug.LogWarning("*** Achievement progress saved: " + success + " ***");
        // Reloads the whole list after a progress save. OnAchievementsLoaded then rebuilds the log
        // and clears busy.
        CBManager.instance.LoadAchievements();
    }
    
    // Friends logic
    void OnFriendsLoaded(CBUser[] users, string error)
    {
        Debug.LogWarning("*** Friends loaded: " + users.Length + " ***");
        this.friends = users;
        this.textLog = string.Empty;
        // Lists one username per line for whichever contact type was requested. The array replaces
        // the cache that the Contacts tab checks.
        foreach (CBUser friend in this.friends)
        {
            this.textLog += (textLog == string.Empty ? string.Empty : "\n") + friend.username;
        }
        this.busy = false;
    }
    
    void OnFriendAdded(bool success, string error)
    {
        Debug.LogWarning("*** Friend added: " + success + " ***");
        // The error is recorded only when the call failed and gave a message. Either way, the list
        // of the current contact type is reloaded, and its handler clears busy.
        if (!success && !string.IsNullOrEmpty(error))
        {
            this.friendError = error;
            Debug.LogError(error);
        }
        // Reloads with the stored contactType, so the view the user was looking at is refreshed
        // rather than the friend list.
        CBManager.instance.loggedUser.LoadContacts(this.contactType);
    }
    
    void OnFriendRemoved(bool success, string error)
    {
        Debug.LogWarning("*** Friend removed: " + success + " ***");
        if (!success && !string.IsNullOrEmpty(error))
        {
            // Same rule as OnFriendAdded: a failure with text is shown in red, and the reload
            // still runs and clears busy.
            this.friendError = error;
            Debug.LogError(error);
        }
        CBManager.instance.loggedUser.LoadContacts(this.contactType);
    }

    // Inventory logic
    void OnInventoryLoaded(CBInventory[] items, string error)
    {
        Debug.LogWarning("*** Inventory items loaded: " + items.Length + " ***");
        // Only the array is stored. The rows are drawn by DisplayInventory from it, and textLog is
        // not touched.
        this.inventoryItems = items;
        this.busy = false;
    }
    
    void OnInventoryUpdated(bool success, string error)
    {
        Debug.LogWarning("*** Inventory item updated: " + success + " ***");
        // A failed add or save with a message is shown in red. The inventory is reloaded in every
        // case, and OnInventoryLoaded clears busy.
        if (!success && !string.IsNullOrEmpty(error))
        {
            this.inventoryError = error;
            Debug.LogError(error);
        }
        CBManager.instance.loggedUser.LoadInventory();
    }
    
    void OnInventoryRemoved(bool success, string error)
    {
        Debug.LogWarning("*** Inventory item removed: " + success + " ***");
        // Same flow as an update: record any failure text, then reload, which clears busy.
        if (!success && !string.IsNullOrEmpty(error))
        {
            this.inventoryError = error;
            Debug.LogError(error);
        }
        CBManager.instance.loggedUser.LoadInventory();
    }
    
    // User Files logic
    void OnUserFilesLoaded(CBUserFile[] files, string error)
    {
        Debug.LogWarning("*** User files loaded: " + files.Length + " ***");
        // Replaces the cached file list that the Files tab and DisplayUserFiles read.
        this.userFiles = files;
        this.busy = false;
    }
    
    void OnUserFileUpdated(bool success, string error)
    {
        Debug.LogWarning("*** User file updated: " + success + " ***");
        // Upload and removal results both end in a reload of the file list, whose handler clears
        // busy.
        if (!success && !string.IsNullOrEmpty(error))
        {
            this.userFilesError = error;
            Debug.LogError(error);
        }
        CBManager.instance.loggedUser.LoadFiles();
    }
    
    void OnUserFileRemoved(bool success, string error)
    {
        Debug.LogWarning("*** User file removed: " + success + " ***");
        if (!success && !string.IsNullOrEmpty(error))
        {
            this.userFilesError = error;
            Debug.LogError(error);
        }
        CBManager.instance.loggedUser.LoadFiles();
    }
    
    // News logic
    void OnNewsLoaded(CBNews[] news, int recordsCount, int pagesCount, string error)
    {
        Debug.LogWarning("*** News loaded: " + news.Length + " ***");
        // Only the array is kept. recordsCount, pagesCount and error are not used.
        this.news = news;
        this.busy = false;
    }
    
    // Mail logic
    void OnMailLoaded(CBMail[] mails, int recordsCount, int pagesCount, string error)
    {
        Debug.LogWarning("*** Mails loaded: " + mails.Length + " ***");
        // Replaces the received list drawn under the mail form. This handler is also the end point
        // of the send and delete chains.
        this.mails = mails;
        this.busy = false;
    }
    
    /// <summary>
    /// On success the form is emptied and mailError is reused to show a confirmation line. The mail
    /// reload then clears busy; a failure clears it at once.
    /// </summary>
    void OnMailSend(bool success, string error)
    {
        Debug.LogWarning("*** Mail sent: " + success + " ***");
        // The failure text is stored first. The success branch below then overwrites mailError
        // with the confirmation, so only one of the two ever shows.
        if (!success && !string.IsNullOrEmpty(error))
        {
            this.mailError = error;
            Debug.LogError(error);
        }
        if (success)
        {
            this.mailError = "The message was sent";
            this.mailTo = string.Empty;
            this.mailSubject = string.Empty;
            this.mailMessage = string.Empty;
            CBManager.instance.LoadMails(false);
        }
        else
        {
            this.busy = false;
        }
    }
    
    /// <summary>
    /// A removed mail is confirmed by reloading the received list, whose handler clears busy; a
    /// failure clears it at once.
    /// </summary>
    void OnMailRemoved(bool success, string error)
    {
        Debug.LogWarning("*** Mail removed: " + success + " ***");
        if (!success && !string.IsNullOrEmpty(error))
        {
            this.mailError = error;
            Debug.LogError(error);
        }
        if (success)
        {
            CBManager.instance.LoadMails(false);
        }
        else
        {
            this.busy = false;
        }
    }
    #endregion
    
    #region GUI
    void OnGUI()
    {
        // Window id 0 with the title shown in its header. The returned rect is written back so the
        // next frame draws at the same place.
        this.window = GUI.Window(0, this.window, this.DoWindow, "COMBU DEMO");
    }
    
    void DoWindow(int windowId)
    {                    
        GUILayout.BeginVertical();
        
        // Hides every form while a request is pending or before the manager's static instance
        // exists. Each Display method below reaches CBManager.instance without its own check.
        if (this.busy || CBManager.instance == null)
        {
            GUILayout.Space(10);
            GUILayout.Label("Please wait...");
        }
        else
        {
            // Tabs
            GUILayout.BeginHorizontal();
    
                // The only tab offered in both states. It always sends a new request instead of
                // reusing the news already held.
                if (GUILayout.Button("News"))
                {
                    this.currentView = eTabView.News;
                    this.textLog = string.Empty;
                    this.busy = true;
                    CBManager.instance.LoadNews(1, 3);
                }
    
                // Signed-out users get only the Create and Login tabs. All data tabs are drawn
                // only once isAuthenticated is true.
                if (!CBManager.instance.isAuthenticated)
                {
                    if (GUILayout.Button("Create User"))
                    {
                        this.currentView = eTabView.UserCreate;
                        this.textLog = string.Empty;
                    }

                    if (GUILayout.Button("Login User"))
                    {
                        this.currentView = eTabView.UserLogin;
                        this.textLog = string.Empty;
                    }
                }
                else
                {
                    if (GUILayout.Button("User"))
                    {
                        // "User" reuses the UserLogin view. For a signed-in account, that view
                        // shows the name, a Logout button, the verify form and the delete form.
                        this.currentView = eTabView.UserLogin;
                        this.textLog = string.Empty;
                    }
                
                    if (GUILayout.Button("Custom"))
                    {
                        this.currentView = eTabView.CustomData;
                        // Opens the custom-data tab with the signed-in user's id, username and
                        // custom fields already in the log.
                        this.textLog = CBManager.instance.isAuthenticated ? this.DisplayLogUser(CBManager.instance.loggedUser) : string.Empty;
                    }
                
                    if (GUILayout.Button("Leaderboard"))
                    {
                        this.currentView = eTabView.Leaderboard;
                        this.textLog = string.Empty;
                        // With a board already chosen, the tab refreshes its ranking right away.
                        // Without one, the id form is shown and nothing is requested.
                        if (this.leaderboard != null)
                        {
                            this.busy = true;
                            this.leaderboard.Highscore();
                        }
                    }
                
                    if (GUILayout.Button("Achievements"))
                    {
                        this.currentView = eTabView.Achievements;
                        this.textLog = string.Empty;
                        // Cached: achievements are fetched only on the first visit after sign-in,
                        // because OnUserLogout sets the array back to null.
                        if (this.achievements == null)
                        {
                            this.busy = true;
                            CBManager.instance.LoadAchievements();
                        }
                    }
                    
                    if (GUILayout.Button("Contacts"))
                    {
                        this.currentView = eTabView.Friends;
                        this.textLog = string.Empty;
                        // Fetches the list for the stored contactType only when no contact list is
                        // cached.
                        if (this.friends == null)
                        {
                            this.busy = true;
                            CBManager.instance.loggedUser.LoadContacts(this.contactType);
                        }
                    }
                    
                    if (GUILayout.Button("Inventory"))
                    {
                        this.currentView = eTabView.Inventory;
                        this.textLog = string.Empty;
                        // The inventory is fetched once per sign-in. Later changes refresh it
                        // through the add, update and remove handlers.
                        if (this.inventoryItems == null)
                        {
                            this.busy = true;
                            CBManager.instance.loggedUser.LoadInventory();
                        }
                    }
                    
                    if (GUILayout.Button("Files"))
                    {
                        this.currentView = eTabView.UserFiles;
                        this.textLog = string.Empty;
                        // The file list is fetched once per sign-in. Uploads and removals refresh
                        // it through their handlers.
                        if (this.userFiles == null)
                        {
                            this.busy = true;
                            CBManager.instance.loggedUser.LoadFiles();
                        }
                    }
                    
                    if (GUILayout.Button("Mail"))
                    {
                        this.currentView = eTabView.Mail;
                        this.textLog = string.Empty;
                        // Unlike the other data tabs, Mail reloads the received list on every
                        // visit.
                        this.busy = true;
                        CBManager.instance.LoadMails(false);
                    }
                }

                GUILayout.FlexibleSpace();
                
            GUILayout.EndHorizontal();
            
            GUILayout.Space(10);
            
            // Tab content
            switch (this.currentView)
            {
                case eTabView.UserCreate:
                    DisplayCreateUser();
                    DisplayExistsUser();
                    break;
                case eTabView.UserLogin:
                    DisplayLoginUser();
                    // DisplayLoginUser, drawn just before, sets this.user while signed in, and
                    // OnUserLogout clears it. In the usual flow, the verify form therefore appears
                    // on this tab only for a signed-in user.
                    if (this.user != null)
                    {
                        DisplayExistsUser();
                    }
                    DisplayDeleteUser();
                    break;
                case eTabView.CustomData:
                    DisplayCustomData();
                    break;
                case eTabView.Leaderboard:
                    DisplayLeaderboard();
                    break;
                case eTabView.Achievements:
                    DisplayAchievements();
                    break;
                case eTabView.Friends:
                    DisplayFriends();
                    break;
                case eTabView.Inventory:
                    DisplayInventory();
                    break;
                case eTabView.UserFiles:
                    DisplayUserFiles();
                    break;
                case eTabView.News:
                    DisplayNews();
                    break;
                case eTabView.Mail:
                    DisplayMail();
                    break;
            }
            
            GUILayout.Space(10);

            // Display Log
            DisplayLog();
        }
        
        GUILayout.EndVertical();
    }
    
    void DisplayCreateUser()
    {
        // GUI.color tints every control drawn after it, so each yellow header is followed by a
        // reset to white. The same set-and-reset pattern wraps every red error label.
        GUI.color = Color.yellow;
        GUILayout.Label("CREATE NEW USER");
        GUI.color = Color.white;
        
        if (CBManager.instance.isAuthenticated)
        {
            // Signed in: this also refreshes this.user from the manager, which the UserLogin tab
            // uses to decide whether to show the verify form.
            this.user = CBManager.instance.loggedUser;
            if (GUILayout.Button("Logout"))
            {
                this.textLog = string.Empty;
                CBManager.instance.Logout();
            }
        }
        else
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label("Username:", GUILayout.Width(80));
            this.createUsername = GUILayout.TextField(this.createUsername);
            GUILayout.EndHorizontal();
            
            GUILayout.BeginHorizontal();
            GUILayout.Label("Password:", GUILayout.Width(80));
            this.createPassword = GUILayout.PasswordField(this.createPassword, '*');
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Email:", GUILayout.Width(80));
            this.createEmail = GUILayout.TextField(this.createEmail);
            GUILayout.EndHorizontal();
            
            GUILayout.BeginHorizontal();
            GUILayout.Label("First Name:", GUILayout.Width(80));
            this.createFirstName = GUILayout.TextField(this.createFirstName);
            GUILayout.EndHorizontal();
            
            GUILayout.BeginHorizontal();
            GUILayout.Label("Last Name:", GUILayout.Width(80));
            this.createLastName = GUILayout.TextField(this.createLastName);
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            if (!string.IsNullOrEmpty(this.createError))
            {
                GUI.color = Color.red;
                GUILayout.Label(this.createError);
                GUI.color = Color.white;
            }
            if (GUILayout.Button("Create"))
            {
                // Only username and password are required. Email, first name and last name may be
                // empty and are sent as they are.
                if (string.IsNullOrEmpty(this.createUsername) || string.IsNullOrEmpty(this.createPassword))
                {
                    this.createError = "Enter Username and Password";
                }
                else
                {
                    this.busy = true;
                    this.textLog = string.Empty;
                    this.createError = string.Empty;
                    
                    // Create custom user with extra fields
                    Hashtable userData = new Hashtable();
                    userData["FirstName"] = this.createFirstName;
                    userData["LastName"] = this.createLastName;
                    // The generic argument makes the manager build a MyUser. FirstName and
                    // LastName travel in the extra-data table, and the reply lands in
                    // OnUserCreate.
                    CBManager.instance.CreateUser<MyUser>(this.createUsername, this.createPassword, this.createEmail, userData);
                }
            }
            GUILayout.EndHorizontal();
        }
    }
    
    void DisplayLoginUser()
    {
        GUI.color = Color.yellow;
        GUILayout.Label("LOGIN EXISTING USER");
        GUI.color = Color.white;
        
        if (CBManager.instance.isAuthenticated)
        {
            this.user = CBManager.instance.loggedUser;
            // The cast relies on the signed-in user being a MyUser, as Login<MyUser> and
            // CreateUser<MyUser> request.
            MyUser user = this.user as MyUser;

            GUILayout.BeginHorizontal();
            // The name part is added when either name is non-empty. Username "u1" with FirstName
            // "A" and an empty LastName shows "u1 (A )".
            GUILayout.Label(user.username + (!string.IsNullOrEmpty(user.FirstName) || !string.IsNullOrEmpty(user.LastName) ? " (" + user.FirstName + " " + user.LastName + ")" : string.Empty));
            GUILayout.FlexibleSpace();
            if (GUILayout.Button("Logout"))
            {
                // Logout sets no busy flag. OnUserLogout only clears the cached data.
                CBManager.instance.Logout();
            }
            GUILayout.EndHorizontal();
        }
        else
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label("Username:", GUILayout.Width(80));
            this.loginUsername = GUILayout.TextField(this.loginUsername);
            GUILayout.EndHorizontal();
            
            GUILayout.BeginHorizontal();
            GUILayout.Label("Password:", GUILayout.Width(80));
            this.loginPassword = GUILayout.PasswordField(this.loginPassword, '*');
            GUILayout.EndHorizontal();
            
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            if (!string.IsNullOrEmpty(this.loginError))
            {
                GUI.color = Color.red;
                GUILayout.Label(this.loginError);
                GUI.color = Color.white;
            }
            if (GUILayout.Button("Login"))
            {
                if (string.IsNullOrEmpty(this.loginUsername) || string.IsNullOrEmpty(this.loginPassword))
                {
                    this.loginError = "Enter Username and Password";
                }
                else
                {
                    this.busy = true;
                    this.textLog = string.Empty;
                    this.loginError = string.Empty;
                    
                    // Login current user and pass the instance of the user extended
                    CBManager.instance.Login<MyUser>(this.loginUsername, this.loginPassword);
                }
            }
            GUILayout.EndHorizontal();
        }
    }
    
    void DisplayExistsUser()
    {
        GUI.color = Color.yellow;
        GUILayout.Label("VERIFY EXISTING USER");
        GUI.color = Color.white;
        
        GUILayout.BeginHorizontal();
        // The label is fixed at 80 pixels, the same width as every other field label, so the text
        // fields line up.
        GUILayout.Label("Username or Email:", GUILayout.Width(80));
        this.existUsernameEmail = GUILayout.TextField(this.existUsernameEmail);
        GUILayout.EndHorizontal();
        
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        if (!string.IsNullOrEmpty(this.existError))
        {
            GUI.color = Color.red;
            GUILayout.Label(this.existError);
            GUI.color = Color.white;
        }
        if (GUILayout.Button("Verify"))
        {
            if (string.IsNullOrEmpty(this.existUsernameEmail))
            {
                this.existError = "Enter Username/Email";
            }
            else
            {
                this.busy = true;
                this.textLog = string.Empty;
                this.existError = string.Empty;
                // The single field's text is sent as both arguments, so one entry serves as
                // username and as email.
                CBManager.instance.UserExists(this.existUsernameEmail, this.existUsernameEmail);
            }
        }
        GUILayout.EndHorizontal();
    }
    
    void DisplayDeleteUser()
    {
        GUI.color = Color.yellow;
        GUILayout.Label("DELETE EXISTING USER");
        GUI.color = Color.white;
        
        GUILayout.BeginHorizontal();
        GUILayout.Label("Username:", GUILayout.Width(80));
        this.deleteUserUsername = GUILayout.TextField(this.deleteUserUsername);
        GUILayout.EndHorizontal();
        
        GUILayout.BeginHorizontal();
        GUILayout.Label("Password:", GUILayout.Width(80));
        this.deleteUserPassword = GUILayout.PasswordField(this.deleteUserPassword, '*');
        GUILayout.EndHorizontal();
        
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        if (!string.IsNullOrEmpty(this.deleteUserError))
        {
            GUI.color = Color.red;
            GUILayout.Label(this.deleteUserError);
            GUI.color = Color.white;
        }
        if (GUILayout.Button("Delete account"))
        {
            if (string.IsNullOrEmpty(this.deleteUserUsername) || string.IsNullOrEmpty(this.deleteUserPassword))
            {
                this.deleteUserError = "Enter Username and Password";
            }
            else
            {
                this.busy = true;
                this.textLog = string.Empty;
                this.deleteUserError = string.Empty;
                // Deletion uses the credentials typed here, not the current session, and its
                // result is reported by OnUserDelete.
                CBManager.instance.DeleteUser(this.deleteUserUsername, this.deleteUserPassword);
            }
        }
        GUILayout.EndHorizontal();        
    }
    
    void DisplayCustomData()
    {
        GUI.color = Color.yellow;
        GUILayout.Label("USER CUSTOM DATA");
        GUI.color = Color.white;
        
        if (CBManager.instance.isAuthenticated)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label("Data Key:", GUILayout.Width(80));
            this.customDataKey = GUILayout.TextField(this.customDataKey);
            GUILayout.EndHorizontal();
            
            GUILayout.BeginHorizontal();
            GUILayout.Label("Data Value:", GUILayout.Width(80));
            this.customDataValue = GUILayout.TextField(this.customDataValue);
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            if (!string.IsNullOrEmpty(this.customDataError))
            {
                GUI.color = Color.red;
                GUILayout.Label(this.customDataError);
                GUI.color = Color.white;
            }
            if (GUILayout.Button("Save"))
            {
                // Only the key is required, so an empty value is allowed and is stored as an empty
                // string.
                if (string.IsNullOrEmpty(this.customDataKey))
                {
                    this.customDataError = "Enter the Data Key";
                }
                else
                {
                    this.busy = true;
                    this.textLog = string.Empty;
                    this.customDataError = string.Empty;
                    // The pair is written into the signed-in user's local customData first, then
                    // the whole user is sent with Update.
                    CBManager.instance.loggedUser.customData[this.customDataKey] = this.customDataValue;
                    CBManager.instance.loggedUser.Update();
                }
            }
            GUILayout.EndHorizontal();
        }
        else
        {
            GUI.color = Color.red;
            GUILayout.Label("You must be authenticated to access data");
            GUI.color = Color.white;
        }
    }
    
    void DisplayLog()
    {
        GUI.color = Color.yellow;
        GUILayout.Label("RESULT LOG");
        GUI.color = Color.white;
        // Every failure the handlers write starts with "ERROR: ", so this prefix is the only thing
        // that decides the red colour. Other text, such as a successful result, stays white.
        bool isError = this.textLog.StartsWith("ERROR: ");
        if (isError)
        {
            GUI.color = Color.red;
        }
        GUILayout.Label(this.textLog);
        if (isError)
        {
            GUI.color = Color.white;
        }
    }
    
    string DisplayLogUser(CBUser user)
    {
       // Each part begins with a newline so the block can be appended straight after a heading.
       // For example, "User created" plus this gives "User created\n- Id: ...\n- Username: ...".
       string log = string.Empty;
       
       log += "\n- Id: " + user.id;
       log += "\n- Username: " + user.username;
       foreach (string key in user.customData.Keys)
       {
          // Every custom field gets its own "[CUSTOM]" line, with its value printed through
          // ToString.
          log += "\n- [CUSTOM] " + key + ": " + user.customData[key].ToString();
       }
       
       return log;
    }
    
    void DisplayLeaderboard()
    {
        GUI.color = Color.yellow;
        GUILayout.Label("LEADERBOARD");
        GUI.color = Color.white;

        if (CBManager.instance.isAuthenticated)
        {
            if (this.leaderboard == null)
            {
                GUILayout.BeginHorizontal();
                GUILayout.Label("Id Leaderboard:", GUILayout.Width(80));
                this.leaderboardId = GUILayout.TextField(this.leaderboardId);
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                if (!string.IsNullOrEmpty(this.leaderboardError))
                {
                    GUI.color = Color.red;
                    GUILayout.Label(this.leaderboardError);
                    GUI.color = Color.white;
                }
                if (GUILayout.Button("Load"))
                {
                    long leaderboardId = 0;
                    // The field must parse as a whole long. "12" loads board 12, while "abc" or an
                    // empty field only sets the error text and sends nothing.
                    if (!long.TryParse(this.leaderboardId, out leaderboardId))
                    {
                        this.leaderboardError = "Leaderboard Id is not valid";
                    }
                    else
                    {
                        this.busy = true;
                        this.textLog = string.Empty;
                        this.leaderboardError = string.Empty;
                        CBManager.instance.LoadLeaderboard(leaderboardId);
                    }
                }
                GUILayout.EndHorizontal();
            }
            else if (this.leaderboard != null)
            {
                GUILayout.BeginHorizontal();
                GUILayout.Label("Leaderboard: " + this.leaderboard.title);
                GUILayout.FlexibleSpace();
                if (GUILayout.Button("Change Leaderboard"))
                {
                    // Setting the board back to null makes the next frame draw the id form again.
                    // The ranking already in the log stays until another action clears it.
                    this.leaderboard = null;
                }
                GUILayout.EndHorizontal();
                
                GUILayout.BeginHorizontal();
                GUILayout.Label("Score Value:", GUILayout.Width(80));
                this.leaderboardScore = GUILayout.TextField(this.leaderboardScore);
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                if (!string.IsNullOrEmpty(this.leaderboardError))
                {
                    GUI.color = Color.red;
                    GUILayout.Label(this.leaderboardError);
                    GUI.color = Color.white;
                }
                if (GUILayout.Button("Save"))
                {
                    // Save user score
                    this.busy = true;
                    this.textLog = string.Empty;
                    // The score text goes out as typed. OnLeaderboardScore then refreshes the
                    // ranking.
                    this.leaderboard.Score(this.leaderboardScore);
                }
                GUILayout.EndHorizontal();
            }
        }
        else
        {
            GUI.color = Color.red;
            GUILayout.Label("You must be authenticated to access data");
            GUI.color = Color.white;
        }
    }
    
    void DisplayAchievements()
    {
        GUI.color = Color.yellow;
        GUILayout.Label("ACHIEVEMENTS");
        GUI.color = Color.white;
        
        if (CBManager.instance.isAuthenticated)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label("Id Achievement:", GUILayout.Width(80));
            this.achievementId = GUILayout.TextField(this.achievementId);
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Add Progress %:", GUILayout.Width(80));
            this.achievementProgress = GUILayout.TextField(this.achievementProgress);
            GUILayout.EndHorizontal();
            
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            if (!string.IsNullOrEmpty(this.achievementError))
            {
                GUI.color = Color.red;
                GUILayout.Label(this.achievementError);
                GUI.color = Color.white;
            }
            if (GUILayout.Button("Save"))
            {
                long achievementId = 0;
                // A failed parse leaves 0, so "abc", an empty field, "0" and negative ids are all
                // caught by the check below.
                long.TryParse(this.achievementId, out achievementId);
                if (achievementId < 1)
                {
                    this.achievementError = "Invalid Achievement Id";
                }
                else
                {
                    this.achievementError = string.Empty;
                    // Search the achievement in the array for get it
                    foreach (CBAchievement achievement in this.achievements)
                    {
                        // The request is sent only when the id matches an achievement in the
                        // loaded array. An unknown id sends nothing, sets no busy flag and shows
                        // no message.
                        if (achievement.id == achievementId)
                        {
                            this.busy = true;
                            this.textLog = string.Empty;
                            int progress = 0;
                            // Unparseable progress text becomes 0, so the request is still sent
                            // with no progress added.
                            int.TryParse(this.achievementProgress, out progress);
                            
                            CBManager.instance.AchievementProgress(achievement, progress);
                            
                            break;
                        }
                    }
                }
            }
            GUILayout.EndHorizontal();
        }
        else
        {
            GUI.color = Color.red;
            GUILayout.Label("You must be authenticated to access data");
            GUI.color = Color.white;
        }
    }
    
    void DisplayFriends()
    {
        GUI.color = Color.yellow;
        string title = string.Empty;
        // Sets the heading for the three handled types. Any other value leaves the heading empty.
        switch (this.contactType)
        {
            case CBManager.eContactType.Friend:
                title = "FRIENDS";
                break;
            case CBManager.eContactType.Request:
                title = "REQUESTS";
                break;
            case CBManager.eContactType.Ignore:
                title = "IGNORED";
                break;
        }
        GUILayout.Label(title);
        GUI.color = Color.white;
        
        if (CBManager.instance.isAuthenticated)
        {
            // Tab presses change only this copy. The stored type is swapped after the row below is
            // drawn, so the heading and the Accept/Add button stay consistent within the frame,
            // and the list reload happens once at the end.
            CBManager.eContactType contactType = this.contactType;
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("Show Friends"))
            {
                contactType = CBManager.eContactType.Friend;
            }
            if (GUILayout.Button("Show Requests"))
            {
                contactType = CBManager.eContactType.Request;
            }
            if (GUILayout.Button("Show Ignored"))
            {
                contactType = CBManager.eContactType.Ignore;
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Username:", GUILayout.Width(80));
            this.friendName = GUILayout.TextField(this.friendName);
            GUILayout.EndHorizontal();
            
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            if (!string.IsNullOrEmpty(this.friendError))
            {
                GUI.color = Color.red;
                GUILayout.Label(this.friendError);
                GUI.color = Color.white;
            }
            // In the request view, the action saves the named contact as a friend. In the other
            // views, Add is offered.
            if (this.contactType == CBManager.eContactType.Request)
            {
                if (GUILayout.Button("Accept"))
                {
                    this.friendError = string.Empty;
                    if (string.IsNullOrEmpty(this.friendName))
                    {
                        this.friendError = "Enter the Username of the contact";
                    }
                    else
                    {
                        this.busy = true;
                        CBManager.instance.SaveContact(this.friendName, CBManager.eContactType.Friend);
                    }
                }
            }
            else
            {
                if (GUILayout.Button("Add"))
                {
                    this.friendError = string.Empty;
                    if (string.IsNullOrEmpty(this.friendName))
                    {
                        this.friendError = "Enter the Username of the contact";
                    }
                    else
                    {
                        this.busy = true;
                        // In the friend view, Add saves the name as a request. In the ignore view,
                        // it saves the name as ignored. OnFriendAdded then reloads the current
                        // list.
                        CBManager.instance.SaveContact(this.friendName, this.contactType == CBManager.eContactType.Friend ? CBManager.eContactType.Request : CBManager.eContactType.Ignore);
                    }
                }
            }
            if (GUILayout.Button("Remove"))
            {
                this.friendError = string.Empty;
                if (string.IsNullOrEmpty(this.friendName))
                {
                    this.friendError = "Enter the Username of the contact";
                }
                else
                {
                    this.busy = true;
                    // Removal goes by username, whatever list is shown, and its result is handled
                    // by OnFriendRemoved.
                    CBManager.instance.RemoveContact(this.friendName);
                }
            }
            GUILayout.EndHorizontal();
            
            // Any Show button that picked a different type triggers one reload of that type, with
            // busy set until OnFriendsLoaded.
            if (contactType != this.contactType)
            {
                this.busy = true;
                this.contactType = contactType;
                CBManager.instance.loggedUser.LoadContacts(this.contactType);
            }
        }
        else
        {
            GUI.color = Color.red;
            GUILayout.Label("You must be authenticated to access data");
            GUI.color = Color.white;
        }
    }
    
    void DisplayInventory()
    {
        GUI.color = Color.yellow;
        GUILayout.Label("INVENTORY");
        GUI.color = Color.white;
        
        if (CBManager.instance.isAuthenticated)
        {
            GUILayout.Label("ADD NEW ITEM");
            GUILayout.BeginHorizontal();
            GUILayout.Label("Name:", GUILayout.Width(80));
            this.inventoryName = GUILayout.TextField(this.inventoryName);
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Quantity:", GUILayout.Width(80));
            this.inventoryQuantity = GUILayout.TextField(this.inventoryQuantity);
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Custom key (1 as example):", GUILayout.Width(80));
            this.inventoryCustomKey = GUILayout.TextField(this.inventoryCustomKey);
            GUILayout.EndHorizontal();
            
            GUILayout.BeginHorizontal();
            GUILayout.Label("Custom value:", GUILayout.Width(80));
            this.inventoryCustomValue = GUILayout.TextField(this.inventoryCustomValue);
            GUILayout.EndHorizontal();
            
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            if (!string.IsNullOrEmpty(this.inventoryError))
            {
                GUI.color = Color.red;
                GUILayout.Label(this.inventoryError);
                GUI.color = Color.white;
            }
            if (GUILayout.Button("Add"))
            {
                int quantity = 0;
                // Non-numeric or empty quantity text becomes 0, so an item can be added with
                // quantity 0.
                int.TryParse(this.inventoryQuantity, out quantity);
                
                if (string.IsNullOrEmpty(this.inventoryName))
                {
                    this.inventoryError = "Enter the item Name";
                }
                else
                {
                    this.busy = true;
                    this.inventoryError = string.Empty;
                    CBInventory item = new CBInventory();
                    item.name = this.inventoryName;
                    item.quantity = quantity;
                    if (!string.IsNullOrEmpty(this.inventoryCustomKey))
                    {
                        // A custom pair is attached only when a key was entered. The value may be
                        // empty.
                        item.customData[this.inventoryCustomKey] = this.inventoryCustomValue;
                    }
                    // A brand-new item is saved the same way as an existing one.
                    // OnInventoryUpdated then reloads the list, which clears busy.
                    item.Update();
                }
            }
            GUILayout.EndHorizontal();
            
            GUILayout.Label("EDIT ITEMS");
            if (this.inventoryItems != null)
            {
                foreach (CBInventory item in this.inventoryItems)
                {
                    GUILayout.BeginHorizontal();
                    GUILayout.Label(item.name, GUILayout.Width(100));
                    // The field always redraws from item.quantity. Text that fails to parse, for
                    // example "12a" or an empty field, is dropped and the old number returns on
                    // the next frame. A valid number changes only the local item until Save is
                    // pressed.
                    string quantityString = GUILayout.TextField(item.quantity.ToString());
                    int quantity = item.quantity;
                    if (int.TryParse(quantityString, out quantity))
                    {
                        item.quantity = quantity;
                    }
                    if (item.customData.Count > 0)
                    {
                        // Only the first custom pair is shown, because the loop breaks after one
                        // key.
                        foreach (string key in item.customData.Keys)
                        {
                            GUILayout.Label(key + "=" + item.customData[key].ToString());
                            break;
                        }
                    }
                    GUILayout.FlexibleSpace();

                    if (GUILayout.Button("Save"))
                    {
                        this.busy = true;
                        this.textLog = string.Empty;
                        // Sends the edited quantity. The reload started in OnInventoryUpdated
                        // clears busy.
                        item.Update();
                    }
                    if (GUILayout.Button("Remove"))
                    {
                        this.busy = true;
                        // Remove reports to OnInventoryRemoved, which also reloads the inventory.
                        item.Remove();
                    }
                    GUILayout.EndHorizontal();
                }
            }
        }
        else
        {
            GUI.color = Color.red;
            GUILayout.Label("You must be authenticated to access data");
            GUI.color = Color.white;
        }
    }
    
    void DisplayUserFiles()
    {
        GUI.color = Color.yellow;
        GUILayout.Label("USER FILES");
        GUI.color = Color.white;
        
        if (CBManager.instance.isAuthenticated)
        {
            GUILayout.Label("ADD NEW FILE");
            GUILayout.Label("Click on the button to take screenshot and send to server as file of the current user");
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            if (!string.IsNullOrEmpty(this.userFilesError))
            {
                GUI.color = Color.red;
                GUILayout.Label(this.userFilesError);
                GUI.color = Color.white;
            }
            if (GUILayout.Button("Take Screenshot and Send"))
            {
                // busy is set before the capture so the window shows the wait label while the new
                // file is sent. OnUserFileUpdated then reloads the list.
                this.busy = true;
                // Take screenshot and send to server
                byte[] screenshot = CBManager.instance.CaptureScreenShot();
                // A fresh CBUserFile is paired with the captured bytes, so each press uploads a
                // new file.
                CBManager.instance.UpdateUserFile(new CBUserFile(), screenshot);
            }
            GUILayout.EndHorizontal();
            
            GUILayout.Label("ATTACHED FILES");
            if (this.userFiles != null)
            {
                foreach (CBUserFile file in this.userFiles)
                {
                    GUILayout.BeginHorizontal();
                    // Each file is identified on screen only by its url.
                    GUILayout.Label(file.url);
                    GUILayout.FlexibleSpace();

                    if (GUILayout.Button("Remove"))
                    {
                        this.busy = true;
                        file.Remove();
                    }
                    GUILayout.EndHorizontal();
                }
            }
        }
        else
        {
            GUI.color = Color.red;
            GUILayout.Label("You must be authenticated to access data");
            GUI.color = Color.white;
        }
    }

    void DisplayNews()
    {
        GUI.color = Color.yellow;
        GUILayout.Label("NEWS");
        GUI.color = Color.white;
        
        if (this.news != null)
        {
            for (int i=0; i<this.news.Length; i++)
            {
                // Adds a 10-pixel gap between entries but not above the first.
                if (i != 0)
                {
                    GUILayout.Space(10);
                }
                
                GUILayout.BeginHorizontal();
                GUI.color = Color.green;
                // The date is written as two-digit day, two-digit month and four-digit year,
                // separated by spaces.
                GUILayout.Label(this.news[i].subject + " (" + this.news[i].date.ToString("dd MM yyyy") + "): ");
                GUI.color = Color.white;
                GUILayout.Label(this.news[i].message);
                GUI.color = Color.blue;
                GUILayout.Label(this.news[i].url);
                GUI.color = Color.white;
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
            }
        }
    }
    
    void DisplayMail()
    {
        GUI.color = Color.yellow;
        GUILayout.Label("MAIL");
        GUI.color = Color.white;
        
        GUILayout.BeginHorizontal();
        GUILayout.Label("To Username:", GUILayout.Width(80));
        this.mailTo = GUILayout.TextField(this.mailTo);
        GUILayout.EndHorizontal();
        
        GUILayout.BeginHorizontal();
        GUILayout.Label("Subject:", GUILayout.Width(80));
        this.mailSubject = GUILayout.TextField(this.mailSubject);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("Message:", GUILayout.Width(80));
        this.mailMessage = GUILayout.TextField(this.mailMessage);
        GUILayout.EndHorizontal();
        
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        if (!string.IsNullOrEmpty(this.mailError))
        {
            GUI.color = Color.red;
            GUILayout.Label(this.mailError);
            GUI.color = Color.white;
        }
        if (GUILayout.Button("Send"))
        {
            this.mailError = string.Empty;
            // All three fields must be filled. The recipient is a username.
            if (string.IsNullOrEmpty(this.mailTo) || string.IsNullOrEmpty(this.mailSubject) || string.IsNullOrEmpty(this.mailMessage))
            {
                this.mailError = "Enter To, Subject and Message";
            }
            else
            {
                this.busy = true;
                this.textLog = string.Empty;                
                // OnMailSend clears the form on success and then reloads the received list.
                CBManager.instance.SendMail(this.mailTo, this.mailSubject, this.mailMessage, false);
            }
        }
        GUILayout.EndHorizontal();
        
        GUILayout.Space(20);
        
        GUI.color = Color.yellow;
        GUILayout.Label("RECEIVED MAILS");
        GUI.color = Color.white;
        
        if (this.mails != null)
        {
            for (int i=0; i<this.mails.Length; i++)
            {
                if (i != 0)
                {
                    GUILayout.Space(10);
                }

                GUILayout.BeginHorizontal();

                // Deletion needs only the mail's id. The rows keep showing the old list until the
                // reload from OnMailRemoved arrives.
                if (GUILayout.Button("Delete"))
                {
                    this.busy = true;           
                    // The mail is removed by its id. OnMailRemoved reloads the list, and that
                    // reload clears busy; a failure clears it at once.
                    CBManager.instance.RemoveMail(this.mails[i].id);
                }
                
                GUI.color = Color.green;
                // Each row shows sender and date in green, the subject in cyan and the message in
                // white.
                GUILayout.Label(this.mails[i].fromUser.username + " (" + this.mails[i].sendDate.ToString("dd MM yyyy") + "): ");
                GUI.color = Color.cyan;
                GUILayout.Label(this.mails[i].subject);
                GUI.color = Color.white;
                GUILayout.Label(this.mails[i].message);
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
            }
        }
    }
    #endregion
}
