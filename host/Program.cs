// The start: does the engine's part for this game. It builds the scene, runs frames in real time and takes
// typed commands between frames (tap, press, drag, key escape, wait, show, quit); end of input quits.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Commands
{
    readonly Scene scene;
    readonly TextWriter output;

    public Commands(Scene scene, TextWriter output) { this.scene = scene; this.output = output; }

    /// <summary>Runs one command; answers the seconds to wait before the next one.</summary>
    public float Execute(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return 0;
        var arg = words.Length > 1 ? words[1] : null;
        switch (words[0])
        {
            case "tap": for (int i = 0, n = arg == null ? 1 : int.Parse(arg); i < n; i++) Tap(); return 0;
            case "press": Press(arg, words.Length > 2 ? int.Parse(words[2]) : 1); return 0;
            case "drag": Drag(arg, float.Parse(words[2], System.Globalization.CultureInfo.InvariantCulture)); return 0;
            case "key" when arg == "escape": Engine.PressKey(KeyCode.Escape); return 0;
            case "wait": return float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture);
            case "show": foreach (var text in Show(arg)) output.WriteLine(text); return 0;
            case "quit": Application.Quit(); return 0;
            default: output.WriteLine("commands: tap [n] | press NAME [k] | drag NAME DX | key escape | wait SECONDS | show [NAME] | quit"); return 0;
        }
    }

    static PointerEventData Pointer(Vector2 delta = default(Vector2))
    {
        return new PointerEventData(EventSystem.current) { position = new Vector2(Screen.width / 2f, Screen.height / 2f), delta = delta };
    }

    /// <summary>Pointer-down on the topmost receiver: the cut-toon while shown, nothing under the rebirth's tap blocker, else the virus.</summary>
    public void Tap()
    {
        var cutToon = scene.Get<CutToon>();
        if (cutToon.gameObject.activeInHierarchy) cutToon.OnPointerDown(Pointer());
        else if (!scene.canvas.GetComponentsInChildren<RectTransform>().Any(t => t.name == "tapBlocker"))
            scene.Get<TapReceiver>().OnPointerDown(Pointer());
    }

    public static string PathOf(Transform t, Transform root)
    {
        var parts = new List<string>();
        for (; t != null && t != root; t = t.parent) parts.Insert(0, t.name);
        return string.Join("/", parts);
    }

    bool Matches(Transform t, string name) { var path = PathOf(t, scene.canvas.transform); return path == name || path.EndsWith("/" + name); }

    /// <summary>Pointer-down and click on the k-th active button whose path ends with NAME.</summary>
    public bool Press(string name, int k = 1)
    {
        var button = scene.canvas.GetComponentsInChildren<Button>().Where(b => Matches(b.transform, name)).Skip(k - 1).FirstOrDefault();
        if (button == null) { output.WriteLine("no active button " + name); return false; }
        button.OnPointerDown(Pointer());
        // As Unity's event system after a pointer-down: the scroll list the press is in stops (initializePotentialDrag).
        var scroll = button.GetComponentInParent<ScrollRect>();
        if (scroll != null) scroll.velocity = Vector2.zero;
        button.OnPointerClick(Pointer());
        return true;
    }

    /// <summary>Begin drag, drag by DX along the object's scroll direction, end drag.</summary>
    public void Drag(string name, float dx)
    {
        var target = scene.canvas.GetComponentsInChildren<RectTransform>().FirstOrDefault(t => Matches(t, name) && t.GetComponent<IDragHandler>() != null);
        if (target == null) { output.WriteLine("nothing to drag at " + name); return; }
        var scroll = target.GetComponent<ScrollRect>();
        Func<float, PointerEventData> data = d => Pointer(scroll != null && !scroll.horizontal ? new Vector2(0, d) : new Vector2(d, 0));
        // As Unity's event system: no drag below the pixel drag threshold; the first drag event carries the threshold, the next one the rest.
        float threshold = Math.Sign(dx) * EventSystem.current.pixelDragThreshold;
        if (Math.Abs(dx) < Math.Abs(threshold)) { output.WriteLine("no drag: below the drag threshold " + Math.Abs(threshold)); return; }
        // Every handler on the target's own object, as ExecuteEvents sends them.
        IEnumerable<T> Handlers<T>() { return target.gameObject.GetComponentsInChildren<T>().Where(h => ((Component)(object)h).gameObject == target.gameObject); }
        foreach (var h in Handlers<IBeginDragHandler>()) h.OnBeginDrag(data(dx));
        foreach (var d in new[] { threshold, dx - threshold })
            foreach (var h in Handlers<IDragHandler>()) h.OnDrag(data(d));
        foreach (var h in Handlers<IEndDragHandler>()) h.OnEndDrag(data(dx));
    }

    static readonly Regex RichText = new Regex("</?(color|size|b|i)(=[^>]*)?>");

    /// <summary>The active texts (path: text, rich-text tags dropped) and toggles, as the screen shows them.</summary>
    public List<string> Show(string name = null)
    {
        var lines = new List<string>();
        foreach (var t in scene.canvas.GetComponentsInChildren<RectTransform>())
        {
            var path = PathOf(t, scene.canvas.transform);
            if ((name != null && !path.Contains(name)) || Hidden(t)) continue;
            var text = t.GetComponent<Text>();
            if (text != null && text.enabled && text.text.Length > 0) lines.Add(path + ": " + RichText.Replace(text.text, "").Replace("\n", " / "));
            var toggle = t.GetComponent<Toggle>();
            if (toggle != null) lines.Add(path + ": " + (toggle.isOn ? "[on]" : "[off]"));
        }
        return lines;
    }

    static bool Hidden(Transform t)
    {
        for (; t != null; t = t.parent)
        {
            var group = t.GetComponent<CanvasGroup>();
            if (group != null && group.alpha <= 0) return true;
        }
        return false;
    }
}

public static class Program
{
    public static void Main(string[] args)
    {
        var settings = new Dictionary<string, string> { ["--server"] = "http://127.0.0.1:6217", ["--prefs"] = "playerprefs.json", ["--version"] = "1.0", ["--width"] = "720", ["--height"] = "1280", ["--dpi"] = "320" };
        for (int i = 0; i + 1 < args.Length; i += 2) settings[args[i]] = args[i + 1];
        Engine.prefsPath = settings["--prefs"];
        Engine.version = settings["--version"];
        Engine.screenWidth = int.Parse(settings["--width"]);
        Engine.screenHeight = int.Parse(settings["--height"]);
        Engine.dpi = float.Parse(settings["--dpi"], System.Globalization.CultureInfo.InvariantCulture);
        Engine.Reset();

        var scene = new Scene(settings["--server"]);
        var commands = new Commands(scene, Console.Out);
        var input = new BlockingCollection<string>();
        new Thread(() => { string line; while ((line = Console.In.ReadLine()) != null) input.Add(line); input.CompleteAdding(); }) { IsBackground = true }.Start();

        var clock = Stopwatch.StartNew();
        double last = 0, resumeAt = 0, quitAt = double.MaxValue;
        while (clock.Elapsed.TotalSeconds < quitAt)
        {
            while (!Engine.quitRequested && clock.Elapsed.TotalSeconds >= resumeAt && input.TryTake(out var line))
            {
                try { resumeAt = clock.Elapsed.TotalSeconds + commands.Execute(line); }
                catch (Exception e) { Console.WriteLine(e.Message); }
            }
            if (!Engine.quitRequested && input.IsCompleted && clock.Elapsed.TotalSeconds >= resumeAt) Application.Quit();
            // After Application.Quit, frames run on for a moment so that the save it sent reaches the server.
            if (Engine.quitRequested && quitAt == double.MaxValue) quitAt = clock.Elapsed.TotalSeconds + 2;
            if (Engine.quitRequested && !Engine.requestsInFlight) break;

            double now = clock.Elapsed.TotalSeconds;
            Engine.RunFrame((float)(now - last));
            last = now;
            int frameRate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
            double sleep = last + 1.0 / frameRate - clock.Elapsed.TotalSeconds;
            if (sleep > 0) Thread.Sleep(TimeSpan.FromSeconds(sleep));
        }
    }
}
