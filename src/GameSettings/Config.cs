/*
 * Obsolete serializable settings that ProfileManager stores with BinarySerializer. Sound volume
 * defaults to 1.0 and music to 0.75, and PlayersName lists the profile names that ProfileManager
 * keeps in step with its user count and .save files.
 */
using System;
using System.Collections.Generic;

namespace GameSettings
{
    [Serializable]
    [Obsolete]
    public class Config
    {
        /// <summary>
        /// BinaryFormatter stores private fields by name, so renaming one stops existing config
        /// files from loading.
        /// </summary>
        private float _soundVolume = 1.0f;
        private float _musicVolume = 0.75f;
        private bool _systemCursor;

        /// <summary>
        /// Default Player Name
        /// </summary>
        public string DefaultUserName { get; set; }

        /// <summary>
        /// Current Player Name
        /// </summary>
        public string CurrentPlayerName { get; set; }
        public float SoundVolume { get { return _soundVolume; } set { _soundVolume = value; } }
        public float MusicVolume { get { return _musicVolume; } set { _musicVolume = value; } }
        public bool SystemCursor { get { return _systemCursor; } set { _systemCursor = value; } }

        public List<string> PlayersName = new List<string>();
    }
}
