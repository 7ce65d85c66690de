// Stand-in for the game's account server (account/api.php: register, login, reset) and game server
// (GAME/api.php: get_game, new_game, load_game), started in-process on a free port of 127.0.0.1.
// Accounts and games are kept in server.json in the data folder; sessions live as long as the server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

public class GameServer {

    public class Account {
        public string password;
        public Dictionary<string, string> profile = new Dictionary<string, string>();
        public List<Game> games = new List<Game>();
    }

    public class Game {
        public int game_id;
        public int scenario_id;
        public string lastturn;
        public int round_no;
    }

    static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
    static readonly string[] profileFields = { "firstname", "lastname", "street", "city", "zip", "country", "dob", "sex" };

    readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
    readonly Dictionary<string, Account> accounts;
    readonly string file;

    GameServer(string folder) {
        file = Path.Combine(folder, "server.json");
        accounts = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, Account>>(File.ReadAllText(file), options) : new Dictionary<string, Account>();
    }

    // The running server; its address is the first of its Urls.
    public static WebApplication Start(string folder) {
        GameServer server = new GameServer(folder);
        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        WebApplication app = builder.Build();
        // The password comes in a POST's form, the other values in the address.
        app.MapMethods("/account/api.php", new[] { "GET", "POST" }, (HttpRequest request) => server.AccountAction(request.Query, request.HasFormContentType ? request.Form["password"] : ""));
        app.MapGet("/{game}/api.php", (HttpRequest request) => server.GameAction(request.Query));
        app.StartAsync().Wait();
        return app;
    }

    IResult AccountAction(IQueryCollection query, string password) {
        string action = query["action"], email = query["email"];
        Account account = accounts.GetValueOrDefault(email ?? "");
        if (action == "register" && account == null && !string.IsNullOrEmpty(email) && !string.IsNullOrEmpty(password)) {
            accounts[email] = new Account { password = password };
            Save();
            return Results.Json(new { request = true, email, password });
        }
        if (action == "login" && account != null && account.password == password) {
            string sid = Guid.NewGuid().ToString("N");
            sessions[sid] = email;
            Dictionary<string, object> answer = new Dictionary<string, object> { { "request", true }, { "sid", sid }, { "email", email }, { "password", password } };
            foreach (string field in profileFields) {
                answer[field] = account.profile.GetValueOrDefault(field, "");
            }
            answer["newsletter"] = false;
            answer["displayname"] = account.profile.GetValueOrDefault("displayname", email.Split('@')[0]);
            return Results.Json(answer);
        }
        if (action == "reset" && account != null) {
            Console.WriteLine("A mail to reset the password would go to " + email);
            return Results.Json(new { request = true, email });
        }
        return Results.Json(new { request = false });
    }

    IResult GameAction(IQueryCollection query) {
        string action = query["action"], sid = query["sid"];
        Account account = accounts.GetValueOrDefault(sessions.GetValueOrDefault(sid ?? "", ""));
        if (action == "get_game") {
            Game last = account == null ? null : account.games.LastOrDefault();
            if (last == null) {
                return Results.Json(new { request = false });
            }
            return Results.Json(new { request = true, last.game_id, last.scenario_id, last.lastturn, last.round_no });
        }
        if (action == "new_game" && account != null) {
            Game game = new Game { game_id = accounts.Values.SelectMany(a => a.games).Max(g => (int?)g.game_id).GetValueOrDefault() + 1, scenario_id = 1, round_no = 1, lastturn = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") };
            account.games.Add(game);
            Save();
            return Page(game);
        }
        Game saved = account == null ? null : account.games.FirstOrDefault(g => g.game_id.ToString() == query["game_id"]);
        if (action == "load_game" && saved != null) {
            return Page(saved);
        }
        return Results.NotFound();
    }

    static IResult Page(Game game) {
        return Results.Content("<html><body>Game " + game.game_id + ": scenario " + game.scenario_id + ", round " + game.round_no + "</body></html>", "text/html");
    }

    void Save() {
        File.WriteAllText(file, JsonSerializer.Serialize(accounts, options));
    }
}
