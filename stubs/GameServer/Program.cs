// A stand-in for the game's server: a small local HTTP server for the client's /fatmaker/v1/ routes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

class TokenInfo
{
    public string Uuid { get; set; }
    public long IssuedAtMs { get; set; }
}

class Store
{
    public Dictionary<string, string> Users { get; set; } = new Dictionary<string, string>();          // uuid -> refresh token
    public Dictionary<string, TokenInfo> AccessTokens { get; set; } = new Dictionary<string, TokenInfo>();
    public Dictionary<string, string> Saves { get; set; } = new Dictionary<string, string>();          // uuid -> saved data
    public Dictionary<string, List<JsonElement>> Receipts { get; set; } = new Dictionary<string, List<JsonElement>>();
}

static class Program
{
    // The client's ServerErrorCode numbers.
    const int None = 0, ServerError = 1, InvalidData = 2, ExpiredAccessToken = 3, InvalidAccessToken = 4,
        InvalidRefreshToken = 6, InvalidRequest = 11;
    const string ApiPrefix = "/fatmaker/v1/";

    static int port = 6217;
    static string dataDir = "gamedata";
    static long tokenLifetime = 3600;
    static int requiredUpdate = 0;
    static string latestVersion = "1.0";
    static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    static string storePath;
    static Store store;

    static int Main(string[] args)
    {
        try
        {
            for (int i = 0; i < args.Length; i++)
            {
                string name = args[i];
                if (i + 1 >= args.Length) throw new ArgumentException("missing value for " + name);
                string value = args[++i];
                switch (name)
                {
                    case "--port": port = int.Parse(value); break;
                    case "--data": dataDir = value; break;
                    case "--token-lifetime": tokenLifetime = long.Parse(value); break;
                    case "--required-update": requiredUpdate = int.Parse(value); break;
                    case "--latest-version": latestVersion = value; break;
                    default: throw new ArgumentException("unknown option " + name);
                }
            }
        }
        catch (Exception ex) when (ex is ArgumentException || ex is FormatException || ex is OverflowException)
        {
            Console.Error.WriteLine("error: " + ex.Message);
            Console.Error.WriteLine("usage: GameServer [--port N] [--data DIR] [--token-lifetime SECONDS] [--required-update N] [--latest-version VERSION]");
            return 2;
        }

        Directory.CreateDirectory(dataDir);
        storePath = Path.Combine(dataDir, "store.json");
        store = File.Exists(storePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(storePath)) : new Store();

        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("listening on http://127.0.0.1:" + port + "/");
        Console.Out.Flush();

        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            string answer;
            try
            {
                answer = JsonSerializer.Serialize(Handle(context.Request), jsonOptions);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                answer = JsonSerializer.Serialize(new { result = ServerError }, jsonOptions);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = 200;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
        }
    }

    static object Result(int code) { return new { result = code }; }

    static object Handle(HttpListenerRequest request)
    {
        string path = request.Url.AbsolutePath;
        if (request.HttpMethod != "POST" || !path.StartsWith(ApiPrefix)) return Result(InvalidRequest);
        string route = path.Substring(ApiPrefix.Length);
        if (route != "auth/login" && route != "auth/verifyRefreshToken" && route != "update/loadData"
            && route != "update/saveData" && route != "update/purchaseByCash")
            return Result(InvalidRequest);

        string uuid = null;
        if (route.StartsWith("update/"))
        {
            string header = request.Headers["Authorization"];
            string token = header != null && header.StartsWith("Bearer ") ? header.Substring(7).Trim() : "";
            if (!store.AccessTokens.TryGetValue(token, out TokenInfo info)) return Result(InvalidAccessToken);
            if (NowMs() - info.IssuedAtMs > tokenLifetime * 1000) return Result(ExpiredAccessToken);
            uuid = info.Uuid;
        }

        string body;
        using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            body = reader.ReadToEnd();
        JsonElement json;
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(body))
                json = doc.RootElement.Clone();
        }
        catch (JsonException)
        {
            return Result(InvalidData);
        }
        if (json.ValueKind != JsonValueKind.Object) return Result(InvalidData);

        switch (route)
        {
            case "auth/login":
            {
                string id = GetString(json, "uuid");
                if (string.IsNullOrEmpty(id)) return Result(InvalidRequest);
                string refreshToken = NewToken();
                store.Users[id] = refreshToken;
                string accessToken = IssueAccessToken(id);
                return new { result = None, accessToken = accessToken, refreshToken = refreshToken };
            }
            case "auth/verifyRefreshToken":
            {
                string refreshToken = GetString(json, "refreshToken");
                if (refreshToken == null) return Result(InvalidRequest);
                foreach (KeyValuePair<string, string> user in store.Users)
                {
                    if (user.Value == refreshToken)
                        return new { result = None, accessToken = IssueAccessToken(user.Key) };
                }
                return Result(InvalidRefreshToken);
            }
            case "update/loadData":
            {
                string appVersion = GetString(json, "appVersion");
                int update = requiredUpdate != 0 && appVersion != latestVersion ? requiredUpdate : 0;
                bool newUser = !store.Saves.TryGetValue(uuid, out string data);
                return new { result = None, appUpdateRequired = update, newUser = newUser, data = data ?? "" };
            }
            case "update/saveData":
            {
                string data = GetString(json, "data");
                if (data == null) return Result(InvalidData);
                store.Saves[uuid] = data;
                Save();
                return Result(None);
            }
            default: // update/purchaseByCash
            {
                if (!json.TryGetProperty("receipt", out JsonElement receipt) || receipt.ValueKind == JsonValueKind.Null)
                    return Result(InvalidData);
                if (!store.Receipts.TryGetValue(uuid, out List<JsonElement> list))
                    store.Receipts[uuid] = list = new List<JsonElement>();
                list.Add(receipt.Clone());
                Save();
                return Result(None);
            }
        }
    }

    static string GetString(JsonElement json, string name)
    {
        return json.TryGetProperty(name, out JsonElement value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;
    }

    static string IssueAccessToken(string uuid)
    {
        string token = NewToken();
        store.AccessTokens[token] = new TokenInfo { Uuid = uuid, IssuedAtMs = NowMs() };
        Save();
        return token;
    }

    static string NewToken() { return Guid.NewGuid().ToString("N"); }

    static long NowMs() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }

    static void Save()
    {
        string temp = storePath + ".tmp";
        File.WriteAllText(temp, JsonSerializer.Serialize(store, jsonOptions));
        File.Move(temp, storePath, true);
    }
}
