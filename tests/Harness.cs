using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The server stand-in as README starts it, on a free port with its own data folder.</summary>
public sealed class Server : IDisposable
{
    Process process;
    public readonly int port = FreePort();
    public readonly string dataDir = Directory.CreateTempSubdirectory("gamedata").FullName;
    public string url { get { return "http://127.0.0.1:" + port; } }

    public Server(params string[] options) { Start(options); }

    public void Start(params string[] options)
    {
        var dll = Path.Combine(AppContext.BaseDirectory, "GameServer.dll");
        var info = new ProcessStartInfo("dotnet", new[] { dll, "--port", port.ToString(), "--data", dataDir }.Concat(options))
        { RedirectStandardOutput = true, RedirectStandardError = true };
        process = Process.Start(info);
        process.ErrorDataReceived += (s, e) => { };
        process.BeginErrorReadLine();
        var line = process.StandardOutput.ReadLine();
        Assert.StartsWith("listening", line);
    }

    public void Stop() { if (!process.HasExited) { process.Kill(); process.WaitForExit(); } }
    public void Dispose() { Stop(); }

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}

/// <summary>The scene host/ builds, stepped with a fixed frame time as fast as the network allows.</summary>
public sealed class Game
{
    public const float Frame = 1 / 30f;
    public readonly Scene scene;
    public readonly StringWriter output = new StringWriter();
    public readonly Commands commands;

    public Game(string serverUrl, string prefsPath = null, string version = "1.0")
    {
        Prepare(prefsPath, version);
        scene = new Scene(serverUrl);
        commands = new Commands(scene, output);
    }

    public static void Prepare(string prefsPath = null, string version = "1.0")
    {
        Engine.prefsPath = prefsPath ?? Path.Combine(Directory.CreateTempSubdirectory("prefs").FullName, "prefs.json");
        Engine.version = version;
        Engine.Reset();
    }

    /// <summary>A NetworkManager in its own GameObject, its serverUrl set before Awake as the scene sets it.</summary>
    public static NetworkManager Network(string serverUrl, string prefsPath = null)
    {
        Prepare(prefsPath);
        var go = new GameObject("NetworkManager");
        go.SetActive(false);
        var network = go.AddComponent<NetworkManager>();
        SetPrivate(network, "serverUrl", serverUrl);
        go.SetActive(true);
        return network;
    }

    /// <summary>Stores the data on the server as GameManager.SaveData does, for a new player; answers that player's prefs file.</summary>
    public static string SavedGame(Server server, GameData data)
    {
        var prefs = Path.Combine(Directory.CreateTempSubdirectory("prefs").FullName, "prefs.json");
        bool saved = false;
        Network(server.url, prefs).Request(Api.SaveData, "{\"data\":\"" + Security.Encrypt(JsonUtility.ToJson(data)) + "\"}", false, (e, json) => saved = e == ServerErrorCode.None);
        Assert.True(Until(() => saved), "the save was not stored");
        return prefs;
    }

    public T Get<T>() where T : MonoBehaviour { return scene.Get<T>(); }
    public Fatirus fatirus { get { return Get<Fatirus>(); } }

    /// <summary>Runs frames for the given game time.</summary>
    public static void Step(float seconds)
    {
        for (float t = 0; t < seconds - 1e-4f; t += Frame) Engine.RunFrame(Frame);
    }

    /// <summary>Runs frames until the condition holds, waiting for the network in real time; false after the timeout.</summary>
    public static bool Until(Func<bool> condition, float realSeconds = 10)
    {
        var clock = Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > realSeconds) return false;
            Engine.RunFrame(Frame);
            if (Engine.requestsInFlight) Thread.Sleep(1);
        }
        return true;
    }

    /// <summary>Frames until the load has finished and every request is answered.</summary>
    public void Loaded()
    {
        Assert.True(Until(() => !Get<LoadingPanel>().gameObject.activeSelf && !Engine.requestsInFlight, 20), "the game did not load");
        Step(0.2f);
    }

    /// <summary>A player past the cut-toon, loaded (a new one has the 200 garnets of the first load).</summary>
    public static Game Started(Server server, string prefsPath = null)
    {
        var game = new Game(server.url, prefsPath);
        game.Loaded();
        game.Get<CutToon>().gameObject.SetActive(false);
        return game;
    }

    public void Run(string command) { commands.Execute(command); }
    public bool Press(string name, int k = 1) { return commands.Press(name, k); }
    public string Show(string name = null) { return string.Join("\n", commands.Show(name)); }

    /// <summary>The title of every popup on screen.</summary>
    public List<string> Popups()
    {
        return scene.canvas.GetComponentsInChildren<PopupAlert>().Select(p => Private<UnityEngine.UI.Text>(p, "title").text).ToList();
    }

    public static T Private<T>(object target, string field)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (f != null) return (T)f.GetValue(target);
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    public static void SetPrivate(object target, string field, object value)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (f != null) { f.SetValue(target, value); return; }
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }
}
