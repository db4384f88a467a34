/*
 * Constants for where ProfileManager stores its data: the folder appended to the home path, the
 * config file name and the default player name.
 */
namespace GameSettings
{
    public static class Settings
    {
        public const string SaveFolder = "/TorlaNix/Magic";
        public const string SaveFileExtension = ".save";
        public const string ConfigName = "game.conf";
        public const string DefaultUserName = "Player";
        public static string AppDataPath = string.Empty;
    }
}
