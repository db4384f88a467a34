/*
 * Serializable profile that ProfileManager saves for each player: the highest game level reached,
 * and flags for which videos still play.
 */
using System;

namespace GameSettings
{
    [Serializable]
    public class User
    {
        private int _gameLevel = -1;

        public int LastGameLevel
        {
            get { return _gameLevel; }
            set
            {
                // Only ever raises the level, which starts at -1: at 3, setting 2 keeps 3 and
                // setting 5 stores 5.
                if (_gameLevel < value)
                {
                    _gameLevel = value;
                }
            }
        }

        public bool PlayVideoIntro = true;
        public bool PlayVideoBoss1 = true;
        public bool PlayVideoBoss2 = true;
        public bool PlayVideoBoss3 = true;
        public bool PlayVideoEndPart = true;
    }
}
