/*
 * Drives the game from the console. Main points Application's paths into a GameData folder under
 * the current directory, registers the scenes from GameScenes, loads scene 0 and runs nine seconds
 * of frames before the first listing. Each input line is split into a command and carried out,
 * followed by half a second of frames and a listing from Show of the active scene and the visible
 * texts; quit and unknown commands print a line and skip both. Click presses a UI Button directly,
 * or else simulates a mouse press and release at the object's screen position.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Plays the host's part: sets the player's paths, registers the scenes, loads scene 0, runs frames and
    /// reads commands from standard input (click NAME, type NAME TEXT, key escape, wait SECONDS, quit).
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var data = Path.Combine(Environment.CurrentDirectory, "GameData");
            // The paths are set before Register and LoadFirstScene, so anything that reads them
            // while scene 0 builds already sees them.
            Application.dataPath = data;
            Application.streamingAssetsPath = Path.Combine(data, "StreamingAssets");
            Application.persistentDataPath = Path.Combine(data, "Persistent");
            Application.companyName = "Studio";
            Application.productName = "Adventure";
            GameScenes.Register();
            Host.LoadFirstScene(0);
            Host.Run(9);
            Show("start");
            string line;
            while (!Application.HasQuit && (line = Console.ReadLine()) != null)
            {
                // Splitting into at most three parts keeps the spaces in typed text, so "type
                // NameField red fox" gives "type", "NameField" and "red fox". A blank line gives
                // an empty first word and reaches default.
                var words = line.Trim().Split(new[] { ' ' }, 3);
                switch (words[0])
                {
                    case "click":
                        Click(words[1]);
                        break;
                    case "type":
                        GameObject.Find(words[1]).GetComponent<InputField>().text = words.Length > 2 ? words[2] : "";
                        break;
                    // Any other key, or key with no name, falls through to default.
                    case "key" when words.Length > 1 && words[1] == "escape":
                        Input.PressKey(KeyCode.Escape);
                        break;
                    case "wait":
                        Host.Run(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
                        break;
                    case "quit":
                        Application.Quit();
                        // Application.Quit can leave HasQuit false; in that case the loop keeps
                        // reading lines.
                        Console.WriteLine(Application.HasQuit ? "quit; saves in " + GameManager.SaveDataPath : "quit refused");
                        continue;
                    default:
                        Console.WriteLine("commands: click NAME, type NAME TEXT, key escape, wait SECONDS, quit");
                        continue;
                }
                Host.Run(0.5f);
                Show(line);
            }
        }

        /// <summary>A UI button's onClick, else a mouse click on the object's collider through the loop.</summary>
        private static void Click(string name)
        {
            var target = GameObject.Find(name);
            if (target == null)
            {
                Console.WriteLine("no " + name);
                return;
            }
            var button = target.GetComponent<Button>();
            if (button != null)
            {
                button.Click();
                return;
            }
            // Camera.main is the camera that GameScenes.Camera tags MainCamera, and the object's
            // world position becomes the screen point where the press lands.
            Input.mousePosition = Camera.main.WorldToScreenPoint(target.transform.position);
            Input.SetMouseButton(0, true);
            // Stepping between the press and the release puts the button-down and the button-up in
            // separate frames.
            Host.Step();
            Input.SetMouseButton(0, false);
            Host.Step();
        }

        /// <summary>Prints the scene and the texts of the visible objects.</summary>
        private static void Show(string command)
        {
            var scene = SceneManager.GetActiveScene();
            Console.WriteLine($"> {command}  [scene {scene.buildIndex} {scene.name}]");
            // TextMesh texts are listed without the Visible check, unlike Text and InputField.
            var texts = UnityEngine.Object.FindObjectsOfType<Text>().Where(Visible).Select(t => t.name + ": " + t.text)
                .Concat(UnityEngine.Object.FindObjectsOfType<TextMesh>().Select(t => t.name + ": " + t.text))
                .Concat(UnityEngine.Object.FindObjectsOfType<InputField>().Where(Visible).Select(t => t.name + ": " + t.text));
            // An entry whose text is empty ends in ": " and is dropped.
            foreach (var text in texts.Where(t => !t.EndsWith(": ")))
            {
                Console.WriteLine("  " + text);
            }
        }

        /// <summary>
        /// An object under no CanvasGroup counts as visible, since All over an empty sequence is
        /// true.
        /// </summary>
        private static bool Visible(Component c) => c.GetComponentsInParent<CanvasGroup>().All(g => g.alpha > 0.01f);
    }
}
