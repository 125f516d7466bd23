using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The example player: builds the scene named by the first argument (game, demo or shop; demo and
/// shop take the server's address as the second), then reads commands from standard input, one a
/// line: frames N, show, press N, type N TEXT, hold KEY, release KEY, stick X Y, taps N, scene, quit.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Engine.prefsFile = System.IO.Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        Scenes.Load(args.Length > 0 ? args[0] : "game", args.Length > 1 ? args[1] : null);
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', 3);
            switch (words[0])
            {
                case "frames":
                    for (int i = int.Parse(words[1]); i > 0 && !Engine.quit; i--) Engine.Frame();
                    break;
                case "show":
                    for (int i = 0; i < Engine.lastControls.Count; i++)
                        Console.WriteLine(i + " " + Engine.lastControls[i][0] + " " + Engine.lastControls[i][1].Replace("\n", " | "));
                    break;
                case "press":
                    Engine.press = int.Parse(words[1]);
                    break;
                case "type":
                    Engine.typed[int.Parse(words[1])] = words.Length > 2 ? words[2] : string.Empty;
                    break;
                case "hold":
                    Engine.keys.Add(words[1]);
                    break;
                case "release":
                    Engine.keys.Remove(words[1]);
                    break;
                case "stick":
                    Joystick.position = new Vector2(float.Parse(words[1]), float.Parse(words[2]));
                    foreach (EasyJoystick stick in Engine.objects.Select(o => o.GetComponent<EasyJoystick>()).Where(s => s != null)) stick.JoystickAxis = Joystick.position;
                    break;
                case "taps":
                    Joystick.tapCount = int.Parse(words[1]);
                    break;
                case "scene":
                    foreach (GameObject o in Engine.objects) Console.WriteLine(Describe(o));
                    break;
                case "quit":
                    Engine.quit = true;
                    break;
                default:
                    Console.WriteLine("Unknown command: " + line);
                    break;
            }
        }
    }

    /// <summary>Name, tag, position and what its animation last played, or its animator's set flags.</summary>
    static string Describe(GameObject o)
    {
        string playing = o.GetComponent<Animation>()?.playing;
        Animator animator = o.GetComponent<Animator>();
        if (animator != null)
            playing = string.Join(",", animator.bools.Where(b => b.Value).Select(b => Animator.NameOf(b.Key)));
        return o.name + " [" + o.tag + "] " + o.transform.position + (string.IsNullOrEmpty(playing) ? string.Empty : " " + playing);
    }
}
