/*
 * Drives the menu scene through a simulated host. It boots the game, sometimes with saves written
 * beforehand, presses UI buttons by name or by reference, and lets frames run between steps so
 * that menu transitions finish. Checks read the MainMenu's panels, rows and texts, the
 * GameManager's audio sources and the files in the save folder. Row finds a profile's row by the
 * "N. name" text that each row shows, and Saves lists the save files in sorted order. The last
 * test also starts the built game as a separate mono process, to show that progress saved on quit
 * is read back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Example;
using GameSettings;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The splash, the main menu's profiles, play and the saves (jobs P1 to P7).</summary>
    public class MenuTests : World
    {
        private static MainMenu Menu => GameScenes.MainMenu;

        /// <summary>A UI button's click by its object's name, then half a second of frames.</summary>
        private static void Press(string name) => Press(GameObject.Find(name).GetComponent<Button>());

        /// <summary>
        /// Both overloads end with half a second of frames, so whatever the click starts has run
        /// before the caller's next assertion.
        /// </summary>
        private static void Press(Button button)
        {
            button.Click();
            Host.Run(0.5f);
        }

        /// <summary>Boots with saves written by the game before the menu starts: (name, sound, music, scene).</summary>
        private static void BootWith(params (string name, float sound, float music, byte scene)[] profiles)
        {
            Host.LoadFirstScene(0);
            Directory.CreateDirectory(GameManager.SaveDataPath);
            foreach (var p in profiles)
            {
                // Cleared before each profile so that one profile's name, volumes and scene don't
                // carry into the next save.
                Utils.ClearAllData();
                (GameManager.CurrentPlayerName, Utils.SoundVolume, Utils.MusicVolume, Utils.SceneNo) = p;
                GameManager.SaveGame();
            }
            // Cleared again so the menu starts from what it loads, not from the last profile
            // written above.
            Utils.ClearAllData();
            // The first profile given becomes the last player; with no profiles, the key is set to
            // an empty name.
            PlayerPrefs.SetString("LastPlayer", profiles.Length > 0 ? profiles[0].name : "");
            // Nine seconds covers the splash, which the splash test sees hand over to the main
            // menu by six seconds.
            Host.Run(9);
        }

        /// <summary>
        /// Rows read "N. name", e.g. "1. Player", so a row matches when its text ends in ". " plus
        /// the name. The result is -1 if no active row matches.
        /// </summary>
        private static int Row(string name) => Array.FindIndex(Menu.playerHandlers, h => h.gameObject.activeSelf && h.playerNameText.text.EndsWith(". " + name));

        /// <summary>
        /// Sorted so that assertions can compare the file list with a fixed order.
        /// </summary>
        private static string[] Saves() => Directory.GetFiles(GameManager.SaveDataPath).Select(Path.GetFileName).OrderBy(f => f).ToArray();

        [Fact]
        public void SplashFadesItsImagesThenOpensTheMenu()
        {
            Directory.CreateDirectory(Path.Combine(Application.dataPath, "Splash"));
            var png = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 2, 128, 0, 0, 1, 104 };
            // A single file named 1.png fills only the first splash slot; the second slot stays
            // without a sprite.
            File.WriteAllBytes(Path.Combine(Application.dataPath, "Splash", "1.png"), png);
            Host.LoadFirstScene(0);
            var loader = UnityEngine.Object.FindObjectOfType<SplashLoader>();
            // At 1.5 s the first image is fully shown. By 4 s it has faded out and the third image
            // is shown, still in scene 0, and by 6 s the main menu is active.
            Host.Run(1.5f);
            Assert.Equal(640, loader.splashList[0].sprite.texture.width);
            Assert.Null(loader.splashList[1].sprite);
            Assert.Equal(1, loader.splashList[0].color.a, 2);
            Host.Run(2.5f);
            Assert.Equal(0, loader.splashList[0].color.a, 2);
            Assert.Equal(1, loader.splashList[2].color.a, 2);
            Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
            Host.Run(2);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Host.Run(1);
            // Compared with == because Unity's equality reports a destroyed object as null, which
            // Assert.Null on the reference would not see.
            Assert.True(loader == null);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void MenuStartsOnTheLastPlayerAndWarnsOfItsDamagedSave()
        {
            Host.LoadFirstScene(0);
            Directory.CreateDirectory(GameManager.SaveDataPath);
            // Anna's save at scene 3 is valid, Bob's file holds plain text, and Bob is set as the
            // last player.
            Utils.SceneNo = 3;
            GameManager.CurrentPlayerName = "Anna";
            GameManager.SaveGame();
            File.WriteAllText(GameManager.SaveDataPath + "Bob.save", "not a save");
            PlayerPrefs.SetString("LastPlayer", "Bob");
            Host.Run(9);
            Assert.Equal("Bob", Menu.currentPlayerNameText.text);
            // The damaged save gives no values, so the scene number is 1, not Anna's 3.
            Assert.Equal(1, Utils.SceneNo);
            Assert.True(Menu.warningDataDamagePanel.blocksRaycasts);
            Assert.Equal("Save data is damaged: Bob", Menu.warningDataDamageText.text);
            Press("ConfirmDataDamageButton");
            Assert.False(Menu.warningDataDamagePanel.blocksRaycasts);
            var damaged = new List<string>();
            GameManager.LoadGame(damaged.Add);
            Assert.Empty(damaged);
            // A save holding a type that no save is made of counts as damaged too.
            var save = Utils.CreateSaveData();
            save.ItemSaveData = new Dictionary<string, ushort>(StringComparer.OrdinalIgnoreCase);
            using (var file = File.Create(GameManager.SaveDataPath + "Bob.save")) new BinaryFormatter().Serialize(file, save);
            GameManager.LoadGame(damaged.Add);
            Assert.Equal(new[] { "Bob" }, damaged);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void CreatesAProfileButIgnoresAnEmptyOrTakenName()
        {
            Boot();
            Assert.Equal("Player", Menu.currentPlayerNameText.text);
            Press("ProfilesButton");
            Assert.True(Menu.changePlayerPanel.blocksRaycasts);
            Assert.Equal("1. Player", Menu.playerHandlers[0].playerNameText.text);
            Press("NewProfileButton");
            Assert.True(Menu.createPlayerPanel.blocksRaycasts);
            // An empty name and the existing Player name both leave the create panel open, so
            // neither makes a profile.
            foreach (var name in new[] { "", "Player" })
            {
                Menu.newPlayerName.text = name;
                Press("CreateButton");
                Assert.True(Menu.createPlayerPanel.blocksRaycasts);
            }
            Menu.newPlayerName.text = "Anna";
            Press("CreateButton");
            Assert.False(Menu.createPlayerPanel.blocksRaycasts);
            Assert.Equal("Anna", Menu.currentPlayerNameText.text);
            // Player counted as taken but had no save file, so Anna's file is the only one.
            Assert.Equal(new[] { "Anna.save" }, Saves());
            Assert.Equal("Anna", PlayerPrefs.GetString("LastPlayer"));
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void SwitchesToAnotherProfileWithItsVolumes()
        {
            // Anna is listed first and so becomes the last player. Bob's values differ from Anna's
            // in every field, so the switch shows in each of them.
            BootWith(("Anna", 0.3f, 0.6f, 1), ("Bob", 0.9f, 0.2f, 4));
            Assert.Equal(0.3f, GameScenes.GameManager.audioSource.volume);
            Press("ProfilesButton");
            var bob = Menu.playerHandlers[Row("Bob")];
            Press(bob.selectProfileButton);
            Assert.Equal("Bob", GameManager.CurrentPlayerName);
            Assert.Equal(4, Utils.SceneNo);
            Assert.Equal(0.9f, GameScenes.GameManager.uIAudioSource.volume);
            Assert.Equal(0.2f, GameScenes.GameManager.musicAudioSource.volume);
            Assert.True(bob.deleteProfileButton.gameObject.activeSelf);
            Assert.False(Menu.playerHandlers[Row("Anna")].deleteProfileButton.gameObject.activeSelf);
            // Only two rows hold profiles, so index 2 names none and the current profile stays
            // Bob.
            Menu.SetPlayerName(2);
            Assert.Equal("Bob", GameManager.CurrentPlayerName);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void DeletesProfilesAndMakesADefaultOneAfterTheLast()
        {
            var others = new[] { "Bob", "Cid", "Dan", "Eve", "Fay" };
            // Six profiles, all with full volumes and scene 1.
            BootWith(new[] { "Anna" }.Concat(others).Select(n => (n, 1f, 1f, (byte)1)).ToArray());
            Press("ProfilesButton");
            Press("CloseProfilesButton");
            // At six profiles ProfilesButton is shut; the name plate still opens the panel.
            Press("ProfilesButton");
            Assert.False(Menu.changePlayerPanel.blocksRaycasts);
            Press("PlayerNameButton");
            Assert.True(Menu.changePlayerPanel.blocksRaycasts);
            Press(Menu.playerHandlers[Row("Anna")].deleteProfileButton);
            Assert.True(Menu.warningDeletePlayerPanel.blocksRaycasts);
            Press("ConfirmDeleteButton");
            // Anna's save is gone and the other five remain, in sorted order.
            Assert.Equal(others.Select(n => n + ".save"), Saves());
            // The last row, in the order the save folder lists them, becomes current.
            Assert.Equal(4, Row(Menu.currentPlayerNameText.text));
            Assert.True(Menu.openChangePlayerPanelButton.interactable);
            // Deleting a row other than the current one keeps the current profile.
            Press(Menu.playerHandlers[0].selectProfileButton);
            var current = GameManager.CurrentPlayerName;
            // Row 1 isn't the current row and its delete button is hidden, so the delete is called
            // directly and then confirmed.
            Menu.OnDeletePlayer(1);
            Host.Run(0.5f);
            Press("ConfirmDeleteButton");
            // Five saves less the deleted row's leaves 4, with the current profile unchanged.
            Assert.Equal((current, 4), (GameManager.CurrentPlayerName, Saves().Length));
            // Only the current profile's row can be deleted.
            for (var i = 0; i < 3; i++)
            {
                // Each pass deletes the current profile and another becomes current, so three
                // passes bring four profiles down to one.
                Press(Menu.playerHandlers[Row(GameManager.CurrentPlayerName)].deleteProfileButton);
                Press("ConfirmDeleteButton");
            }
            Assert.Equal(new[] { "1. " + GameManager.CurrentPlayerName }, Menu.playerHandlers.Where(h => h.gameObject.activeSelf).Select(h => h.playerNameText.text));
            // Deleting the only profile leaves no save; a default Player row appears and the panel
            // stays open.
            Press(Menu.playerHandlers[0].deleteProfileButton);
            Press("ConfirmDeleteButton");
            Assert.Empty(Saves());
            Assert.Equal("Player", Menu.currentPlayerNameText.text);
            Assert.Equal("1. Player", Menu.playerHandlers[0].playerNameText.text);
            Assert.True(Menu.changePlayerPanel.blocksRaycasts);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void PlayLoadsTheSavedChapterWithItsMusicOrAsksForAProfile()
        {
            // Anna's save sits at scene 2.
            BootWith(("Anna", 1, 1, 2));
            var gm = GameScenes.GameManager;
            Assert.Equal("MenuTheme", gm.musicAudioSource.clip.name);
            Assert.True(gm.musicAudioSource.isPlaying);
            // With no current player, Play opens the profiles panel instead of a chapter, and the
            // menu at build index 1 stays active.
            GameManager.CurrentPlayerName = "";
            Press("PlayButton");
            Assert.True(Menu.changePlayerPanel.blocksRaycasts);
            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
            Press(Menu.playerHandlers[0].selectProfileButton);
            Press("CloseProfilesButton");
            Press("PlayButton");
            Assert.True(gm.loadingPanel.blocksRaycasts);
            Assert.StartsWith("Tip:", gm.loadingPanelText.text);
            Host.Run(2);
            // Saved scene 2 opens build index 3, one above it. In the quit test, scene 3 likewise
            // shows as scene 4.
            Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);
            Assert.False(gm.loadingPanel.blocksRaycasts);
            Assert.Equal("Ambient2", gm.ambientAudioSource.clip.name);
            Assert.True(gm.ambientAudioSource.isPlaying);
            Assert.Equal("Theme2", gm.musicAudioSource.clip.name);
            Assert.True(gm.musicAudioSource.isPlaying);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void ProgressSavedOnQuitIsLoadedByANewProcess()
        {
            // The company and product names are replaced with the test's own and put back at its
            // end.
            var names = (Application.companyName, Application.productName);
            (Application.companyName, Application.productName) = ("Studio", "Adventure");
            Boot();
            Utils.SceneNo = 3;
            Utils.HintNo = 2;
            GameManager.SetMusicVolume(0.4f);
            Utils.AchievementsSaveData[5] = Utils.IllustrationsSaveData[2] = true;
            Utils.SetBool("DoorOpen");
            // Quitting saves the progress set above; the separate process and the reload below
            // both read it.
            Application.Quit();
            Assert.True(Application.HasQuit);

            // Runs the built game under mono in the test folder with piped input and output, so it
            // can be driven by text commands.
            var run = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Example.exe"))
            {
                WorkingDirectory = Folder, RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false
            };
            using (var process = Process.Start(run))
            {
                // Press Play, let three seconds pass, then quit; closing the input marks the end
                // of the script.
                process.StandardInput.Write("click PlayButton\nwait 3\nquit\n");
                process.StandardInput.Close();
                // The output is read to the end before waiting for exit, so a full output pipe
                // can't stall the child process.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // The other process loaded saved scene 3 and reports it as scene 4, Chapter3.
                Assert.Contains("> wait 3  [scene 4 Chapter3]", output);
            }

            // Resets the host and the static data, then rebuilds the scenes and managers, so the
            // load below starts from nothing but the save file.
            Host.Reset();
            Utils.ClearAllData();
            GameScenes.Register();
            Managers();
            GameManager.CurrentPlayerName = "Player";
            GameManager.LoadGame();
            Assert.Equal(3, Utils.SceneNo);
            Assert.Equal(2, Utils.HintNo);
            Assert.Equal(0.4f, GameScenes.GameManager.musicAudioSource.volume);
            Assert.True(Utils.AchievementsSaveData[5] && Utils.IllustrationsSaveData[2] && Utils.GetBool("DoorOpen"));
            (Application.companyName, Application.productName) = names;
        }
    }
}
