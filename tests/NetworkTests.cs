using System.Threading;
using UnityEngine;
using Xunit;

// NetworkManager as the game calls it, in a GameObject, with frames stepped, against the server stand-in.
public class NetworkTests
{
    static (ServerErrorCode, string) Call(NetworkManager network, Api api, string parameters)
    {
        (ServerErrorCode, string) answer = (ServerErrorCode.Unknown, null);
        bool done = false;
        network.Request(api, parameters, false, (e, json) => { answer = (e, json); done = true; });
        Assert.True(Game.Until(() => done), "no answer");
        return answer;
    }

    [Fact]
    public void LoginThenRequestSucceeds()
    {
        using (var server = new Server())
        {
            var network = Game.Network(server.url);
            ServerErrorCode login = ServerErrorCode.Unknown;
            network.Login(e => login = e);
            Assert.True(Game.Until(() => login != ServerErrorCode.Unknown));
            Assert.Equal(ServerErrorCode.None, login);
            Assert.NotEqual("", PlayerPrefs.GetString("AccessToken"));

            var (e2, json) = Call(network, Api.LoadData, "{\"appVersion\":\"1.0\"}");
            Assert.Equal(ServerErrorCode.None, e2);
            Assert.True(JsonUtility.FromJson<JsonGameData>(json).newUser);
        }
    }

    [Fact]
    public void SaveThenLoadReturnsWhatWasSaved()
    {
        using (var server = new Server())
        {
            var network = Game.Network(server.url);
            Assert.Equal(ServerErrorCode.None, Call(network, Api.SaveData, "{\"data\":\"abc+/=\"}").Item1);
            var data = JsonUtility.FromJson<JsonGameData>(Call(network, Api.LoadData, "{\"appVersion\":\"1.0\"}").Item2);
            Assert.False(data.newUser);
            Assert.Equal("abc+/=", data.data);
        }
    }

    [Fact]
    public void ExpiredAccessTokenIsRefreshedAndTheRequestRetried()
    {
        using (var server = new Server("--token-lifetime", "1"))
        {
            var network = Game.Network(server.url);
            Assert.Equal(ServerErrorCode.None, Call(network, Api.SaveData, "{\"data\":\"one\"}").Item1);
            var access = PlayerPrefs.GetString("AccessToken");
            var refresh = PlayerPrefs.GetString("RefreshToken");
            Thread.Sleep(1500);

            Assert.Equal(ServerErrorCode.None, Call(network, Api.SaveData, "{\"data\":\"two\"}").Item1);
            Assert.NotEqual(access, PlayerPrefs.GetString("AccessToken"));
            Assert.Equal(refresh, PlayerPrefs.GetString("RefreshToken"));   // refreshed, not logged in again
            Assert.Equal("two", JsonUtility.FromJson<JsonGameData>(Call(network, Api.LoadData, "{}").Item2).data);
        }
    }

    [Fact]
    public void RefusedRefreshTokenFallsBackToLogin()
    {
        using (var server = new Server())
        {
            var network = Game.Network(server.url);
            PlayerPrefs.SetString("AccessToken", "stale");
            PlayerPrefs.SetString("RefreshToken", "refused");
            Assert.Equal(ServerErrorCode.None, Call(network, Api.SaveData, "{\"data\":\"x\"}").Item1);
            Assert.NotEqual("refused", PlayerPrefs.GetString("RefreshToken"));
        }
    }

    [Fact]
    public void NoServerGivesServerError()
    {
        var network = Game.Network("http://127.0.0.1:" + Server.FreePort());
        var (e, json) = Call(network, Api.LoadData, "{}");
        Assert.Equal(ServerErrorCode.ServerError, e);
        Assert.Null(json);
    }
}
