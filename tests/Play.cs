using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Does what a user of the example player does: runs frames, reads, presses and types into the controls.</summary>
static class Play
{
    static readonly Lazy<string> server = new Lazy<string>(() => CBServer.Start("http://127.0.0.1:0").Urls.First() + "/");

    public static void Load(string scene)
    {
        Console.SetError(TextWriter.Null);
        Engine.prefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
        main_engine.level = 1;
        Joystick.position = new Vector2(0, 0);
        Joystick.tapCount = 0;
        Scenes.Load(scene, scene == "game" ? null : server.Value);
        Frames(3);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Frame();
    }

    public static void Seconds(float seconds)
    {
        Frames((int)Math.Ceiling(seconds / Engine.step));
    }

    /// <summary>The control whose text is the last of the path, looked for after each one before it.</summary>
    public static int At(params string[] path)
    {
        int at = -1;
        foreach (string text in path) at = Engine.lastControls.FindIndex(at + 1, c => c[1] == text);
        return at;
    }

    public static bool Shows(string kind, string text)
    {
        return Engine.lastControls.Any(c => c[0] == kind && c[1] == text);
    }

    public static void Press(params string[] path)
    {
        Engine.press = At(path);
        Assert.True(Engine.lastControls[Engine.press][0] == "button", string.Join("/", path) + " is not a button");
        Frames(8);
    }

    /// <summary>Types into the field after the label.</summary>
    public static void Type(string text, params string[] path)
    {
        Engine.typed[At(path) + 1] = text;
        Frames(1);
    }

    public static string Log
    {
        get { return Engine.lastControls[At("RESULT LOG") + 1][1]; }
    }

    public static T Find<T>(string name)
    {
        return Engine.objects.First(o => o.name == name).GetComponent<T>();
    }
}
