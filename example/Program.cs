/*
 * Plays the game from standard input, one line at a time. Each line is split into words. A word of
 * the form name=number sets an axis, a whole number sets how many frames to run, a KeyCode name
 * presses that key, "gizmos" draws gizmos, and a public method name on a scene behaviour becomes a
 * click. The clicks run in the first frame of the line only. After the frames, it prints the scene
 * name when it has changed, every active Text, every Rigidbody's position and every camera's
 * position. A quitting handler sets a flag that ends both the frame loop and the read loop.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The host: plays the game from typed lines, as the README tells, and prints what the scene shows
/// after each, until the input ends or Application.Quit is called.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Run(Console.In);
    }

    public static void Run(TextReader input)
    {
        bool quit = false;
        // Quitting only flips this local flag. The loop checks it before reading, between frames
        // and before printing, so nothing runs after Quit.
        Action stop = () => quit = true;
        Application.quitting += stop;
        Scenes.Setup();
        string shownScene = null;
        string line;
        while (!quit && (line = input.ReadLine()) != null)
        {
            // Keys and axes are reset for each line. The line "Vertical=1 50" holds the throttle
            // for all 50 frames, and the next line starts with nothing held.
            Input.ReleaseAll();
            int frames = 1;
            Action clicks = null;
            foreach (string word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] axis = word.Split('=');
                Action click;
                // The invariant culture makes "0.5" parse on any machine. A word with '=' whose
                // value does not parse falls through to the later cases.
                if (axis.Length == 2 && float.TryParse(axis[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
                {
                    Input.SetAxis(axis[0], value);
                }
                else if (int.TryParse(word, out int count))
                {
                    // The last number on a line wins. A digit-only word such as "27" is taken as a
                    // frame count here, never as the key with that enum value.
                    frames = count;
                }
                else if (Enum.IsDefined(typeof(KeyCode), word))
                {
                    // IsDefined only accepts exact member names such as "Escape" or "Space".
                    Input.Press(Enum.Parse<KeyCode>(word));
                }
                else if (word == "gizmos")
                {
                    Engine.DrawGizmos();
                }
                else if ((click = Button(word)) != null)
                {
                    // The button is looked up in the scene as it is while the words are read.
                    // Several clicks join into one delegate and run in word order.
                    clicks += click;
                }
                else
                {
                    Console.Error.WriteLine("unknown word: " + word);
                }
            }
            for (int i = 0; i < frames && !quit; i++)
            {
                // "rightButton 5" clicks once and then runs four more frames without clicks.
                Engine.Frame(i == 0 ? clicks : null);
            }
            if (quit)
            {
                break;
            }
            // shownScene starts as null, so the first line always prints the scene.
            if (Engine.sceneName != shownScene)
            {
                shownScene = Engine.sceneName;
                Console.WriteLine("scene " + shownScene);
            }
            foreach (Text text in Object.FindObjectsOfType<Text>())
            {
                Console.WriteLine(text.gameObject.name + ": " + text.text);
            }
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                Console.WriteLine(body.gameObject.name + " at " + body.transform.position);
            }
            foreach (CameraFollowing camera in Object.FindObjectsOfType<CameraFollowing>())
            {
                Console.WriteLine("camera at " + camera.transform.position);
            }
        }
        Application.quitting -= stop;
    }

    /// <summary>
    /// A click on the button that calls a public method of a behaviour in the scene, or null.
    /// </summary>
    private static Action Button(string name)
    {
        foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
        {
            // DeclaredOnly keeps inherited methods such as ToString out. Type.EmptyTypes accepts
            // only a parameterless overload. The first behaviour in scene order that matches wins.
            MethodInfo method = behaviour.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly, Type.EmptyTypes);
            if (method != null)
            {
                return () => method.Invoke(behaviour, null);
            }
        }
        return null;
    }
}
