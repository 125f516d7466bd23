// Stand-in for the online-services server that CBManager talks to; a game's server is not rebuilt.
// It keeps users, custom data, contacts, inventory, files, mail, scores and achievement progress in
// memory, and reads its news, leaderboards and achievements from data.json beside it. Each call is
// a form posted to /area/action; the answer is JSON with "success", and "message" on a failure.
// Start: dotnet run --project stubs/Server -- PORT (it listens on 127.0.0.1 only).
using System.Text.Json;

public class CBServer
{
    class User { public long Id; public string Username, Password, Email; public Dictionary<string, JsonElement> CustomData; }
    class Score { public long Board, User, Value; public DateTime Date; }
    class Item { public long Id, Owner; public string Name; public int Quantity; public Dictionary<string, JsonElement> CustomData; }
    class UserFile { public long Id, Owner; public byte[] Bytes; }
    class Mail { public long Id, From, To; public DateTime Date; public string Subject, Message; }

    record Entry(long Rank, object User, long Score, long Id);

    class Failure : Exception { public Failure(string message) : base(message) { } }

    readonly JsonElement data = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"))).RootElement;
    readonly List<User> users = new();
    readonly List<Score> scores = new();
    readonly Dictionary<(long, long), long> progress = new();
    readonly Dictionary<(long Owner, long Other), string> contacts = new();
    readonly List<Item> items = new();
    readonly List<UserFile> files = new();
    readonly List<Mail> mails = new();
    long next;
    static readonly JsonSerializerOptions json = new() { IncludeFields = true };

    public static void Main(string[] args)
    {
        Start("http://127.0.0.1:" + (args.Length > 0 ? args[0] : "8080")).WaitForShutdown();
    }

    /// <summary>Starts a new server with empty stores; a port of 0 takes a free one (see Urls).</summary>
    public static WebApplication Start(string url)
    {
        var server = new CBServer();
        var builder = WebApplication.CreateBuilder();
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var app = builder.Build();
        app.Urls.Add(url);
        app.MapPost("/{area}/{action}", async (HttpContext context, string area, string action) =>
        {
            var form = await context.Request.ReadFormAsync();
            object answer;
            lock (server)
            {
                try { answer = server.Answer(area + "/" + action, form, context.Request); }
                catch (Failure e) { answer = new { success = false, message = e.Message }; }
            }
            return Results.Text(JsonSerializer.Serialize(answer, json), "application/json");
        });
        app.MapGet("/files/{id}", (long id) =>
        {
            lock (server)
            {
                var file = server.files.FirstOrDefault(f => f.Id == id);
                return file == null ? Results.NotFound() : Results.Bytes(file.Bytes, "image/png");
            }
        });
        app.Start();
        Console.WriteLine("Server stand-in listening on " + string.Join(", ", app.Urls));
        return app;
    }

    object Answer(string route, IFormCollection form, HttpRequest request)
    {
        string F(string name) => form[name].ToString();
        long N(string name) => long.TryParse(F(name), out long n) ? n : 0;
        bool B(string name) => bool.TryParse(F(name), out bool b) && b;
        User me = users.FirstOrDefault(u => u.Id == N("IdAccount"));
        User Account() => me ?? throw new Failure("You must be logged in");
        bool Taken(User u) => u.Username == F("Username") || F("Email") != "" && u.Email == F("Email");
        User Named(string name) => users.FirstOrDefault(u => u.Username == name) ?? throw new Failure("User not found: " + name);
        switch (route)
        {
            case "users/create":
                if (users.Any(Taken))
                    throw new Failure("Username or e-mail is already in use");
                var created = new User { Id = ++next, Username = F("Username"), Password = F("Password"), Email = F("Email"), CustomData = Data(F("CustomData")) };
                users.Add(created);
                return Ok("user", Show(created));
            case "users/login":
                return Ok("user", Show(Login(F("Username"), F("Password"))));
            case "users/update":
                var updated = users.FirstOrDefault(u => u.Id == N("Id")) ?? throw new Failure("User not found");
                updated.CustomData = Data(F("CustomData"));
                return Ok("user", Show(updated));
            case "users/delete":
                users.Remove(Login(F("Username"), F("Password")));
                return Ok();
            case "users/exists":
                return Ok("exists", users.Any(Taken));
            case "news/list":
                return Page(data.GetProperty("news").EnumerateArray().OrderByDescending(n => n.GetProperty("Date").GetString()).Cast<object>().ToList(), N("Page"), N("Limit"));
            case "leaderboards/load":
                return Ok("leaderboard", data.GetProperty("leaderboards").EnumerateArray().Cast<JsonElement?>()
                    .FirstOrDefault(l => l.Value.GetProperty("Id").GetInt64() == N("Id")) ?? throw new Failure("Leaderboard not found"));
            case "leaderboards/score":
                if (!long.TryParse(F("Score"), out long value)) throw new Failure("The score is not a number");
                scores.Add(new Score { Board = N("IdLeaderboard"), User = Account().Id, Value = value, Date = DateTime.Now });
                return Ok();
            case "leaderboards/highscore":
                return Page(Ranking(F("Interval"), N("IdLeaderboard"), B("Highest"), B("Sum")).Cast<object>().ToList(), N("Page"), 10);
            case "leaderboards/account":
                var ranking = Ranking(F("Interval"), N("IdLeaderboard"), B("Highest"), B("Sum"));
                int at = ranking.FindIndex(r => r.Id == N("IdUser"));
                return Ok("score", at < 0 ? new Entry(0, Show(users.FirstOrDefault(u => u.Id == N("IdUser"))), 0, 0) : ranking[at],
                    "page", at < 0 ? 0 : at / 10 + 1);
            case "achievements/list":
                return Ok("results", data.GetProperty("achievements").EnumerateArray().Select(a =>
                {
                    long id = a.GetProperty("Id").GetInt64(), done = progress.GetValueOrDefault((Account().Id, id));
                    return new { Id = id, Title = a.GetProperty("Title").GetString(), Description = a.GetProperty("Description").GetString(), Progress = done, Finished = done >= 100 ? 1 : 0 };
                }).ToList());
            case "achievements/progress":
                if (!data.GetProperty("achievements").EnumerateArray().Any(a => a.GetProperty("Id").GetInt64() == N("IdAchievement")))
                    throw new Failure("Achievement not found");
                var key = (Account().Id, N("IdAchievement"));
                progress[key] = Math.Min(100, progress.GetValueOrDefault(key) + N("Progress"));
                return Ok();
            case "contacts/list":
                return Ok("results", contacts.Where(c => c.Key.Owner == N("IdUser") && c.Value == F("Type"))
                    .Select(c => Show(users.FirstOrDefault(u => u.Id == c.Key.Other))).Where(u => u != null).ToList());
            case "contacts/save":
                var other = Named(F("Username"));
                if (F("Type") == "Request") contacts[(other.Id, Account().Id)] = "Request";
                else contacts[(Account().Id, other.Id)] = F("Type");
                if (F("Type") == "Friend") contacts[(other.Id, me.Id)] = "Friend";
                return Ok();
            case "contacts/remove":
                contacts.Remove((Account().Id, Named(F("Username")).Id));
                return Ok();
            case "inventory/list":
                return Ok("results", items.Where(i => i.Owner == N("IdUser")).ToList());
            case "inventory/save":
                var item = N("Id") == 0 ? new Item { Id = ++next, Owner = Account().Id }
                    : items.FirstOrDefault(i => i.Id == N("Id") && i.Owner == Account().Id) ?? throw new Failure("Item not found");
                if (!items.Contains(item)) items.Add(item);
                item.Name = F("Name");
                item.Quantity = (int)N("Quantity");
                item.CustomData = Data(F("CustomData"));
                return Ok();
            case "inventory/remove":
                if (items.RemoveAll(i => i.Id == N("Id") && i.Owner == Account().Id) == 0) throw new Failure("Item not found");
                return Ok();
            case "files/save":
                var upload = form.Files["File"] ?? throw new Failure("No file was sent");
                var stream = new MemoryStream();
                upload.CopyTo(stream);
                files.RemoveAll(f => f.Id == N("Id") && f.Owner == Account().Id);
                files.Add(new UserFile { Id = N("Id") == 0 ? ++next : N("Id"), Owner = Account().Id, Bytes = stream.ToArray() });
                return Ok();
            case "files/list":
                return Ok("results", files.Where(f => f.Owner == N("IdUser"))
                    .Select(f => new { f.Id, Url = request.Scheme + "://" + request.Host + "/files/" + f.Id }).ToList());
            case "files/remove":
                if (files.RemoveAll(f => f.Id == N("Id") && f.Owner == Account().Id) == 0) throw new Failure("File not found");
                return Ok();
            case "mail/send":
                var to = (B("IsGroup") ? F("To").Split(',') : new[] { F("To") }).Select(n => Named(n.Trim())).ToList();
                foreach (User user in to)
                    mails.Add(new Mail { Id = ++next, From = Account().Id, To = user.Id, Date = DateTime.Now, Subject = F("Subject"), Message = F("Message") });
                return Ok();
            case "mail/list":
                var list = mails.Where(m => B("Sent") ? m.From == Account().Id : m.To == Account().Id).OrderByDescending(m => m.Date)
                    .Select(m => new { m.Id, FromUser = Show(users.FirstOrDefault(u => u.Id == m.From)), SendDate = m.Date.ToString("s"), m.Subject, m.Message }).ToList();
                return Ok("results", list, "count", list.Count, "pagesCount", 1);
            case "mail/remove":
                if (mails.RemoveAll(m => m.Id == N("Id") && m.To == Account().Id) == 0) throw new Failure("Mail not found");
                return Ok();
        }
        throw new Failure("Unknown call: " + route);
    }

    User Login(string username, string password)
    {
        return users.FirstOrDefault(u => u.Username == username && u.Password == password) ?? throw new Failure("Wrong username or password");
    }

    /// <summary>
    /// Scores best first, with Today, Week and Month taken as the last day, 7 days and month; per
    /// player, the sum or else the highest of each player's scores when asked.
    /// </summary>
    List<Entry> Ranking(string interval, long board, bool highest, bool sum)
    {
        DateTime since = interval switch
        {
            "Today" => DateTime.Today,
            "Week" => DateTime.Now.AddDays(-7),
            "Month" => DateTime.Now.AddMonths(-1),
            _ => DateTime.MinValue
        };
        var rows = scores.Where(s => s.Board == board && s.Date >= since && users.Any(u => u.Id == s.User)).Select(s => (s.User, s.Value));
        if (sum || highest)
            rows = rows.GroupBy(r => r.User).Select(g => (g.Key, sum ? g.Sum(r => r.Value) : g.Max(r => r.Value)));
        return rows.OrderByDescending(r => r.Value)
            .Select((r, i) => new Entry(i + 1, Show(users.First(u => u.Id == r.User)), r.Value, r.User)).ToList();
    }

    static object Show(User user)
    {
        return user == null ? null : new { user.Id, user.Username, user.CustomData };
    }

    static Dictionary<string, JsonElement> Data(string json)
    {
        return JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(json == "" ? "{}" : json);
    }

    static Dictionary<string, object> Page(List<object> all, long page, long limit)
    {
        return Ok("results", all.Skip((int)((Math.Max(page, 1) - 1) * limit)).Take((int)limit).ToList(),
            "count", all.Count, "pagesCount", (all.Count + limit - 1) / limit);
    }

    static Dictionary<string, object> Ok(params object[] fields)
    {
        var answer = new Dictionary<string, object> { ["success"] = true };
        for (int i = 0; i < fields.Length; i += 2) answer[(string)fields[i]] = fields[i + 1];
        return answer;
    }
}
