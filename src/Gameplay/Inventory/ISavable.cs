/*
 * Declares two parameterless void methods, Save and Load, for implementers to define.
 */
namespace Gameplay.Inventory
{
    public interface ISavable
    {
        void Save();
        void Load();
    }
}
