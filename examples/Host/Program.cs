// The host example: it plays the Unity engine's part for the game's scripts. It registers the
// scenes of Scenes.cs with the engine stand-in, loads "Splash", runs frames of 1/30 s, turns typed
// commands into input and prints the screen after each command.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    public static class Program
    {
        public const float FrameTime = 1 / 30f;

        public static void Main(string[] args)
        {
            int quality = 5;
            int at = Array.IndexOf(args, "--quality");
            if (at >= 0 && at + 1 < args.Length) quality = int.Parse(args[at + 1]);
            Boot(quality, "playerprefs.txt");
            Console.WriteLine(Screen());
            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                Do(line);
                Console.WriteLine(Screen());
            }
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Starts the game as the engine would: "Splash" loaded and its first frame run.
        /// </summary>
        public static void Boot(int quality, string prefsFile)
        {
            Engine.Clear();
            QualitySettings.SetQualityLevel(quality);
            PlayerPrefs.UseFile(prefsFile);
            Scenes.Register();
            SceneManager.LoadScene("Splash");
            Engine.Frame(FrameTime);
        }

        /// <summary>
        /// Carries out one typed command and runs the next frame, which takes its input.
        /// </summary>
        public static void Do(string line)
        {
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string arg = words.Length > 1 ? words[1] : "";
            switch (words.Length == 0 ? "" : words[0])
            {
                case "frames":
                    for (int i = int.Parse(arg); i > 0 && !Engine.QuitRequested; i--) Engine.Frame(FrameTime);
                    return;
                case "key":
                    Engine.KeyDown(Enum.Parse<KeyCode>(arg));
                    break;
                case "button":
                    Engine.ButtonDown(arg);
                    break;
                case "mouse":
                    string[] d = arg.Split(' ');
                    Engine.Axis("Mouse X", float.Parse(d[0], CultureInfo.InvariantCulture));
                    Engine.Axis("Mouse Y", float.Parse(d[1], CultureInfo.InvariantCulture));
                    break;
                case "type":
                    Object.FindObjectOfType<InputField>().text = arg;
                    break;
                case "press":
                    Press(arg);
                    break;
            }
            Engine.Frame(FrameTime);
        }

        /// <summary>
        /// What a UI button's click does: TYPE.METHOD [ARG] on the scene's active component of
        /// that type.
        /// </summary>
        private static void Press(string arg)
        {
            string[] parts = arg.Split(' ');
            int dot = parts[0].LastIndexOf('.');
            string typeName = parts[0].Substring(0, dot), methodName = parts[0].Substring(dot + 1);
            Component target = Object.FindObjectsOfType<MonoBehaviour>().First(c => c.GetType().Name == typeName);
            MethodInfo method = target.GetType().GetMethod(methodName);
            object[] args = method.GetParameters().Select(p => Convert.ChangeType(parts[1], p.ParameterType)).ToArray();
            method.Invoke(target, args);
        }

        public static string Screen()
        {
            var screen = new StringBuilder("scene: " + Engine.SceneName + "\n");
            foreach (MonoBehaviour c in Object.FindObjectsOfType<MonoBehaviour>())
            {
                string text = (c as Text)?.text ?? (c as TextMeshPro)?.text ?? (c as InputField)?.text;
                if (text != null) screen.Append(c.name + ": " + text.Replace('\n', ' ') + "\n");
                if (c is Button button && !button.interactable) screen.Append("not interactable: " + c.name + "\n");
            }
            screen.Append("cursor: " + (Cursor.visible ? "shown" : "hidden") + "\n");
            Camera camera = Camera.main;
            if (camera != null && Physics.Raycast(new Ray(camera.transform.position, camera.transform.forward), out RaycastHit hit, 1000, -1))
                screen.Append("centre: " + hit.collider.name + "\n");
            return screen.ToString();
        }
    }
}
