using System;
using System.IO;
using Example;
using Gameplay.Animation;
using Gameplay.Button;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test starts from a fresh world: every object destroyed, the game's progress cleared, the
    /// player's folders in a new temporary folder, a seeded Random.
    /// </summary>
    public abstract class World : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

        protected World()
        {
            Host.Reset();
            Utils.ClearAllData();
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Folder, "config"));
            Application.dataPath = Path.Combine(Folder, "Data");
            Application.streamingAssetsPath = Path.Combine(Folder, "Data", "StreamingAssets");
            Application.persistentDataPath = Path.Combine(Folder, "persistent");
            UnityEngine.Random.InitState(7);
            (Screen.width, Screen.height, Screen.fullScreen) = (1920, 1080, true);
            GameManager.pressedESC = null;
            GameScenes.Register();
        }

        /// <summary>Boots through the splash into the menu, as the player starts the game.</summary>
        protected void Boot()
        {
            Host.LoadFirstScene(0);
            Host.Run(9);
        }

        /// <summary>Builds the objects kept across scenes (GameManager, DataManager...) and runs a frame.</summary>
        protected void Managers()
        {
            GameScenes.BuildKeptObjects();
            Host.Step();
        }

        /// <summary>
        /// The chapter around a mini-game: the kept objects, a main camera, the profile "Tester" and its save folder
        /// (the menu makes it), the description box prefab and the Reset and Skip buttons the games find by tag.
        /// </summary>
        protected (ButtonTrigger reset, ButtonTrigger skip) MiniGameStage(Vector3 resetAt, Vector3 skipAt)
        {
            MiniGameChapter();
            return (Trigger("Reset", resetAt, MyEventType.MiniGameReset), Trigger("Skip", skipAt, MyEventType.MiniGameSkip));
        }

        /// <summary>The same chapter without the Reset and Skip buttons.</summary>
        protected void MiniGameChapter()
        {
            Managers();
            GameScenes.Camera();
            GameManager.CurrentPlayerName = "Tester";
            Directory.CreateDirectory(GameManager.SaveDataPath);
            Resources.Register("MessageBox4MG", Host.NewPrefab("MessageBox4MG", typeof(TextMesh), typeof(MyAnimation)));
        }

        private static ButtonTrigger Trigger(string tag, Vector3 at, MyEventType type)
        {
            var trigger = GameScenes.Make<BoxCollider2D>(tag).gameObject.AddComponent<ButtonTrigger>();
            trigger.transform.position = at;
            (trigger.TriggeredType, trigger.tag) = (type, tag);
            return trigger;
        }

        /// <summary>A mouse click at a world point, seen through the main camera, through the loop.</summary>
        protected static void ClickAt(Vector3 world)
        {
            Input.mousePosition = Camera.main.WorldToScreenPoint(world);
            Input.SetMouseButton(0, true);
            Host.Step();
            Input.SetMouseButton(0, false);
            Host.Step();
        }

        protected static void Click(Component target) => ClickAt(target.transform.position);

        public void Dispose()
        {
            Host.Reset();
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
