/*
 * Obsolete singleton that keeps a Config and the current User profile as binary files under the
 * user's home or application-data folder. Initialize must run first: it builds the save and config
 * paths, loads or creates the config, and loads the current profile only when the config lists at
 * least one player. CurrentPlayerName in the config drives ProfilePath, so switching or deleting a
 * profile changes which .save file later loads and saves use, and _usersCount is kept in step with
 * GameConfig.PlayersName.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GameSettings
{
    [Obsolete]
    public class ProfileManager
    {
        public static ProfileManager Instance => _instance;
        public Config GameConfig { get; private set; }
        public User CurrentProfile { get; private set; }

        public int UsersCount => _usersCount;

        private readonly static ProfileManager _instance = new ProfileManager();
        private int _usersCount;
        private StringBuilder _savePath;
        private StringBuilder _configPath;

        /// <summary>
        /// Rebuilt on every read from CurrentPlayerName, giving for example savePath/Player.save
        /// for the default name.
        /// </summary>
        private StringBuilder ProfilePath
        {
            get
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append(_savePath);
                stringBuilder.Append("/");
                stringBuilder.Append(GameConfig.CurrentPlayerName);
                stringBuilder.Append(".save");
                return stringBuilder;
            }
        }

        public void Initialize()
        {
            // HOME on Unix and macOS, the application-data folder elsewhere; SaveFolder starts
            // with a slash, so it is appended directly.
            string home = Environment.OSVersion.Platform == PlatformID.Unix || Environment.OSVersion.Platform == PlatformID.MacOSX 
                ? Environment.GetEnvironmentVariable("HOME") 
                : Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            _savePath = new StringBuilder();
            _savePath.Append(home);
            _savePath.Append(Settings.SaveFolder);

            _configPath = new StringBuilder();
            _configPath.Append(_savePath);
            _configPath.Append("/");
            _configPath.Append(Settings.ConfigName);

            LoadGameConfig();

            if (UsersCount > 0)
            {
                LoadCurrentProfile();
            }
        }
        /// <summary>
        /// The profile is loaded, or created and added to PlayersName, before the config is saved,
        /// so the saved config includes a new name.
        /// </summary>
        public void SwitchToProfile(string profileName)
        {
            GameConfig.CurrentPlayerName = profileName;
            LoadCurrentProfile();
            SaveConfig();
        }
        public void SaveProfile()
        {
            BinarySerializer.Serialize(CurrentProfile, ProfilePath.ToString());
        }
        public void SaveConfig()
        {
            BinarySerializer.Serialize(GameConfig, _configPath.ToString());
        }
        /// <summary>
        /// An unknown name is ignored. Deleting the current profile moves to the first remaining
        /// one, which also saves the config; otherwise the config is saved directly.
        /// </summary>
        public void DeleteProfile(string profileName)
        {
            if (!GameConfig.PlayersName.Contains(profileName))
            {
                return;
            }
            // Builds the deleted player's path from the save folder and the target name.
            File.Delete(_savePath + "/" + profileName + ".save");
            GameConfig.PlayersName.Remove(profileName);
            _usersCount--;
            //Chose another profile
            if (UsersCount > 0 && GameConfig.CurrentPlayerName == profileName)
            {
                SwitchToProfile(GameConfig.PlayersName[0]);
            }
            else
            {
                SaveConfig();
            }
        }
        private void LoadGameConfig()
        {
            var result = BinarySerializer.Deserialize(_configPath.ToString());
            switch (result.Type)
            {
                case DeserializeResultType.Success:
                    GameConfig = (Config)result.Data;
                    _usersCount = GameConfig.PlayersName.Count;
                    break;
                // A zero-length config is deleted and replaced by a fresh one; a new config has no
                // players, so _usersCount stays 0.
                case DeserializeResultType.FileEmpty:
                    File.Delete(_configPath.ToString());
                    CreateConfig(_configPath.ToString());
                    break;
                case DeserializeResultType.FileNotFound:
                    CreateConfig(_configPath.ToString());
                    break;
            }
        }

        /// <summary>
        /// Handles results as LoadGameConfig does, except that a recreated profile is a fresh User
        /// with default values.
        /// </summary>
        private void LoadCurrentProfile()
        {
            var result = BinarySerializer.Deserialize(ProfilePath.ToString());
            switch (result.Type)
            {
                case DeserializeResultType.Success:
                    CurrentProfile = (User)result.Data;
                    break;
                case DeserializeResultType.FileEmpty:
                    File.Delete(ProfilePath.ToString());
                    CreateProfile(ProfilePath.ToString());
                    break;
                case DeserializeResultType.FileNotFound:
                    CreateProfile(ProfilePath.ToString());
                    break;
            }
        }

        private void CreateProfile(string filePath)
        {
            CurrentProfile = new User();
            // Adds the name only once, so recreating the file of a listed player does not count
            // that player twice.
            if (!GameConfig.PlayersName.Contains(GameConfig.CurrentPlayerName))
            {
                GameConfig.PlayersName.Add(GameConfig.CurrentPlayerName);
                _usersCount++;
            }
            BinarySerializer.Serialize(CurrentProfile, filePath);
        }

        private void CreateConfig(string filePath)
        {
            // Creates the save folder on first run, before the config is written into it.
            if (!Directory.Exists(_savePath.ToString()))
            {
                Directory.CreateDirectory(_savePath.ToString());
            }
            GameConfig = new Config()
            {
                DefaultUserName = Settings.DefaultUserName
            };
            BinarySerializer.Serialize(GameConfig, filePath);
        }
    }
}
