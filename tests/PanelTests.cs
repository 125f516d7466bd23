/*
 * Exercises the demo panel scene against a local server that Play starts once and shares across
 * the run, covering accounts, news, custom data, leaderboards, achievements, contacts, inventory,
 * files and mail through the on-screen controls. xUnit builds a new instance per test, so the
 * constructor reloads the scene every time, but the server stays the same, which is why NewName
 * makes each account name unique. Create, Login and DeleteElsewhere are internal so ShopTests can
 * reuse them. Outcomes are read from the text after the RESULT LOG label through Play.Log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using Xunit;

public class PanelTests
{
    public PanelTests()
    {
        Play.Load("demo");
    }

    static string NewName(string name)
    {
        // The "N" format gives 32 hex digits without hyphens; the first 8 are appended, so
        // NewName("nobody") yields "nobody" followed by eight hex digits.
        return name + Guid.NewGuid().ToString("N").Substring(0, 8);
    }

    /// <summary>
    /// Username and Password labels also appear in other sections, so they are searched after the
    /// CREATE NEW USER heading; the password is "secret", the email is built from the generated
    /// name, and that name is returned.
    /// </summary>
    internal static string Create(string name, string firstName = "", string lastName = "")
    {
        string username = NewName(name);
        Play.Press("Create User");
        Play.Type(username, "CREATE NEW USER", "Username:");
        Play.Type("secret", "CREATE NEW USER", "Password:");
        Play.Type(username + "@example.com", "CREATE NEW USER", "Email:");
        Play.Type(firstName, "First Name:");
        Play.Type(lastName, "Last Name:");
        Play.Press("Create");
        return username;
    }

    /// <summary>
    /// Fields and the Login button are searched after the LOGIN EXISTING USER heading; the default
    /// password matches the one Create sets.
    /// </summary>
    internal static void Login(string username, string password = "secret")
    {
        Play.Press("Login User");
        Play.Type(username, "LOGIN EXISTING USER", "Username:");
        Play.Type(password, "LOGIN EXISTING USER", "Password:");
        Play.Press("LOGIN EXISTING USER", "Login");
    }

    /// <summary>Deletes the account as another client of the server would.</summary>
    internal static void DeleteElsewhere(string username)
    {
        // Sends the credentials form-encoded to users/delete under CBManager's url, using the
        // fixed password Create sets.
        var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["Username"] = username, ["Password"] = "secret" });
        // .Result blocks until the reply arrives, and EnsureSuccessStatusCode throws on a
        // non-success status, so the calling test fails at this point.
        new HttpClient().PostAsync(CBManager.instance.url + "users/delete", form).Result.EnsureSuccessStatusCode();
    }

    static void Logout()
    {
        Play.Press("User");
        Play.Press("Logout");
    }

    [Fact]
    public void NewsLoadsOnOpeningAndOnTheNewsTabThreeAPage()
    {
        // Two news items show on opening while a third does not; the News tab then lists three,
        // counted by the suffix of their labels.
        Assert.True(Play.Shows("label", "Welcome (01 12 2026): "));
        Assert.True(Play.Shows("label", "Leaderboards (10 11 2026): "));
        Assert.False(Play.Shows("label", "Maintenance (30 10 2026): "));
        Play.Press("Create User");
        Play.Press("News");
        Assert.Equal(3, Engine.lastControls.Count(c => c[1].EndsWith(" 2026): ")));
    }

    [Fact]
    public void CreateUserWithEmailAndNames()
    {
        string username = Create("ann", "Ann", "Lee");
        // The log starts with the confirmation and lists the username and both names as custom
        // fields.
        Assert.StartsWith("User created", Play.Log);
        Assert.Contains("- Username: " + username, Play.Log);
        Assert.Contains("- [CUSTOM] FirstName: Ann", Play.Log);
        Assert.Contains("- [CUSTOM] LastName: Lee", Play.Log);
    }

    [Fact]
    public void CreateRefusesEmptyFieldsAndATakenName()
    {
        Play.Press("Create User");
        // An empty form is refused with a prompt; reusing a taken name returns the server's error.
        Play.Press("Create");
        Assert.True(Play.Shows("label", "Enter Username and Password"));
        string username = Create("bob");
        Play.Type(username, "CREATE NEW USER", "Username:");
        Play.Type("secret", "CREATE NEW USER", "Password:");
        Play.Press("Create");
        Assert.Equal("ERROR: Username or e-mail is already in use", Play.Log);
    }

    [Fact]
    public void VerifyAUserByUsernameOrEmail()
    {
        string username = Create("cid");
        Play.Press("Verify");
        Assert.True(Play.Shows("label", "Enter Username/Email"));
        // Both the username and the email derived from it identify the account; a fresh random
        // name does not.
        foreach (string known in new[] { username, username + "@example.com" })
        {
            Play.Type(known, "Username or Email:");
            Play.Press("Verify");
            Assert.Equal("User exists: True", Play.Log);
        }
        Play.Type(NewName("nobody"), "Username or Email:");
        Play.Press("Verify");
        Assert.Equal("User exists: False", Play.Log);
    }

    [Fact]
    public void LoginShowsTheNameAndLogoutEndsIt()
    {
        string username = Create("dan", "Dan", "Moe");
        Play.Press("Login User");
        // An empty login gets the same prompt as an empty create.
        Play.Press("LOGIN EXISTING USER", "Login");
        Assert.True(Play.Shows("label", "Enter Username and Password"));
        Login(username, "wrong");
        Assert.Equal("ERROR: Wrong username or password", Play.Log);
        Login(username);
        Assert.StartsWith("User logged in", Play.Log);
        Play.Press("User");
        // The User tab shows the username with the first and last names in parentheses.
        Assert.True(Play.Shows("label", username + " (Dan Moe)"));
        Play.Press("Logout");
        Assert.True(Play.Shows("button", "Login User"));
        Assert.False(CBManager.instance.isAuthenticated);
    }

    [Fact]
    public void DeleteAnAccountAfterWhichLoginFails()
    {
        string username = Create("eve");
        Play.Press("Login User");
        // The delete form sits in the Login User tab under its own heading, so its fields are
        // found after DELETE EXISTING USER.
        Play.Type(username, "DELETE EXISTING USER", "Username:");
        Play.Type("secret", "DELETE EXISTING USER", "Password:");
        Play.Press("Delete account");
        Assert.Equal("User deleted", Play.Log);
        Login(username);
        Assert.Equal("ERROR: Wrong username or password", Play.Log);
    }

    [Fact]
    public void CustomDataIsSavedOnTheLoggedUser()
    {
        Login(Create("fay"));
        Play.Press("Custom");
        // Saving without a key gives a prompt; a key and value are then stored on the logged user,
        // echoed in the log and placed in loggedUser.customData.
        Play.Press("Save");
        Assert.True(Play.Shows("label", "Enter the Data Key"));
        Play.Type("Level", "Data Key:");
        Play.Type("7", "Data Value:");
        Play.Press("Save");
        Assert.StartsWith("User updated", Play.Log);
        Assert.Contains("- [CUSTOM] Level: 7", Play.Log);
        Assert.Equal("7", CBManager.instance.loggedUser.customData["Level"]);
    }

    /// <summary>
    /// Logs in, loads leaderboard 1 and saves score; callers log out between users.
    /// </summary>
    static void SaveScore(string username, string score)
    {
        Login(username);
        Play.Press("Leaderboard");
        Play.Type("1", "Id Leaderboard:");
        Play.Press("Load");
        Play.Type(score, "Score Value:");
        Play.Press("Save");
    }

    [Fact]
    public void LeaderboardHighscoresBestFirstWithMyScoreUnder()
    {
        string first = Create("gus"), second = Create("hal");
        SaveScore(first, "50");
        // The log ranks entries as "rank) name = score" and, after a blank line, ends with the
        // user's own rank and score.
        Assert.Contains("1) " + first + " = 50\n\nMy score: 1) 50", Play.Log);
        Logout();
        SaveScore(second, "80");
        // After the second user's 80, that user ranks first and the earlier 50 second.
        Assert.True(Play.Shows("label", "Leaderboard: Highscore"));
        Assert.Contains("1) " + second + " = 80", Play.Log);
        Assert.Contains("2) " + first + " = 50", Play.Log);
        Assert.EndsWith("\n\nMy score: 1) 80", Play.Log);
    }

    [Fact]
    public void LeaderboardRefusesABadOrUnknownId()
    {
        Login(Create("ian"));
        Play.Press("Leaderboard");
        // A non-numeric id is refused in the panel; the unknown id 99 gets the server's not-found
        // message.
        Play.Type("one", "Id Leaderboard:");
        Play.Press("Load");
        Assert.True(Play.Shows("label", "Leaderboard Id is not valid"));
        Play.Type("99", "Id Leaderboard:");
        Play.Press("Load");
        Assert.Equal("Leaderboard has not been found", Play.Log);
    }

    [Fact]
    public void AchievementProgressAddsUpToFinished()
    {
        Login(Create("joe"));
        Play.Press("Achievements");
        // Each achievement reads "id - name: progress/finished"; both start at 0/0.
        Assert.Equal("1 - First blood: 0/0\n2 - Sharpshooter: 0/0", Play.Log);
        Play.Type("1", "Id Achievement:");
        Play.Type("60", "Add Progress %:");
        Play.Press("Save");
        Assert.StartsWith("1 - First blood: 60/0", Play.Log);
        // The typed fields keep their values, so a second Save adds 60 again; progress is shown as
        // 100 and finished turns 1.
        Play.Press("Save");
        Assert.StartsWith("1 - First blood: 100/1", Play.Log);
        Play.Type("x", "Id Achievement:");
        Play.Press("Save");
        Assert.True(Play.Shows("label", "Invalid Achievement Id"));
    }

    static void Contact(string username, string button)
    {
        Play.Type(username, "Username:");
        Play.Press(button);
    }

    [Fact]
    public void ContactsRequestAcceptIgnoreAndRemove()
    {
        string kim = Create("kim"), lee = Create("lee"), max = Create("max");
        Login(kim);
        Play.Press("Contacts");
        // An empty name is refused; an unknown one puts User not found in the control two after
        // the Username: label, just past its field.
        Contact("", "Add");
        Assert.True(Play.Shows("label", "Enter the Username of the contact"));
        Contact(NewName("nobody"), "Add");
        Assert.StartsWith("User not found", Engine.lastControls[Play.At("Username:") + 2][1]);
        Contact(lee, "Add");
        // Sending the request leaves the log empty.
        Assert.Equal("", Play.Log);
        Logout();

        Login(lee);
        Play.Press("Contacts");
        // The invited user sees the request, accepts it, and afterwards each lists the other as a
        // friend.
        Play.Press("Show Requests");
        Assert.Equal(kim, Play.Log);
        Contact(kim, "Accept");
        Play.Press("Show Friends");
        Assert.Equal(kim, Play.Log);
        Play.Press("Show Ignored");
        // Adding a user to the ignored list and removing them again leaves it empty.
        Contact(max, "Add");
        Assert.Equal(max, Play.Log);
        Contact(max, "Remove");
        Assert.Equal("", Play.Log);
        Logout();

        Login(kim);
        Play.Press("Contacts");
        Play.Press("Show Friends");
        Assert.Equal(lee, Play.Log);
    }

    [Fact]
    public void InventoryAddEditAndRemove()
    {
        Login(Create("ned"));
        Play.Press("Inventory");
        // A nameless item is refused; an item with custom key 1 and value gold shows as 1=gold,
        // and a second item is added with an empty custom key.
        Play.Press("ADD NEW ITEM", "Add");
        Assert.True(Play.Shows("label", "Enter the item Name"));
        Play.Type("Bow", "Name:");
        Play.Type("2", "Quantity:");
        Play.Type("1", "Custom key (1 as example):");
        Play.Type("gold", "Custom value:");
        Play.Press("ADD NEW ITEM", "Add");
        Play.Type("Arrow", "Name:");
        Play.Type("5", "Quantity:");
        Play.Type("", "Custom key (1 as example):");
        Play.Press("ADD NEW ITEM", "Add");
        Assert.True(Play.Shows("label", "1=gold"));
        // Paths start at EDIT ITEMS and the item name, so Save and Remove reach that item's row
        // rather than the first such button.
        Play.Type("3", "EDIT ITEMS", "Bow");
        Play.Press("EDIT ITEMS", "Bow", "Save");
        Play.Press("EDIT ITEMS", "Arrow", "Remove");
        Assert.Equal("3", Engine.lastControls[Play.At("EDIT ITEMS", "Bow") + 1][1]);
        Assert.Equal(-1, Play.At("EDIT ITEMS", "Arrow"));
    }

    [Fact]
    public async System.Threading.Tasks.Task ScreenshotSentListedAndRemoved()
    {
        Login(Create("oli"));
        Play.Press("Files");
        Play.Press("Take Screenshot and Send");
        // The file URL is the text right after the ATTACHED FILES heading.
        string url = Engine.lastControls[Play.At("ATTACHED FILES") + 1][1];
        Assert.Contains("/files/", url);
        byte[] png = await new HttpClient().GetByteArrayAsync(url);
        // The downloaded file must begin with the four expected header bytes.
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4));
        Play.Press("ATTACHED FILES", "Remove");
        Assert.Equal(-1, Play.At("ATTACHED FILES", "Remove"));
    }

    [Fact]
    public void MailSentReadByTheOtherUserAndDeleted()
    {
        string pam = Create("pam"), quinn = Create("quinn");
        Login(pam);
        Play.Press("Mail");
        Play.Press("Send");
        // Empty fields are refused, an unknown recipient reports User not found, and a known one
        // is confirmed as sent.
        Assert.True(Play.Shows("label", "Enter To, Subject and Message"));
        Play.Type(NewName("nobody"), "To Username:");
        Play.Type("Hello", "Subject:");
        Play.Type("See you", "Message:");
        Play.Press("Send");
        Assert.Contains(Engine.lastControls, c => c[1].StartsWith("User not found"));
        Play.Type(quinn, "To Username:");
        Play.Press("Send");
        Assert.True(Play.Shows("label", "The message was sent"));
        Logout();

        Login(quinn);
        Play.Press("Mail");
        // The mail is labelled with the sender and today's date as dd MM yyyy, so the check
        // assumes the date stays the same between sending and reading.
        Assert.True(Play.Shows("label", pam + " (" + DateTime.Now.ToString("dd MM yyyy") + "): "));
        Assert.True(Play.Shows("label", "See you"));
        Play.Press("RECEIVED MAILS", "Delete");
        Assert.Equal(-1, Play.At("RECEIVED MAILS", "Delete"));

        // A note to oneself is sent and then the account is deleted on the server; deleting the
        // mail afterwards must report that the user is not logged in.
        Play.Type(quinn, "To Username:");
        Play.Type("Note", "Subject:");
        Play.Type("To self", "Message:");
        Play.Press("Send");
        DeleteElsewhere(quinn);
        Play.Press("RECEIVED MAILS", "Delete");
        Assert.True(Play.Shows("label", "You must be logged in"));
    }
}
