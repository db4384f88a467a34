/*
 * Serializable snapshot of game progress and settings. Each field is a primitive, a bool array or
 * a System.Collections.Generic collection of primitives and strings, all kinds that
 * VersionDeserializationBinder.IsAllowedType accepts; keep new fields within these kinds if the
 * data is read through BinarySerializer.
 */
using System;
using System.Collections.Generic;

namespace GameSettings
{
    [Serializable]
    public class SaveData
    {
        //Game Data
        public byte sceneNo;
        public byte locationNo;
        public short hintNum;
        public float soundVolume;
        public float musicVolume;
        
        public bool systemCursor;
        public short annaCurrentTaskIndex;
        
        public byte puzzleNum;
        public bool[] achievementsSaveData;
        public bool[] illustrationsSaveData;
        public bool[] finishedPuzzleSaveData;
        
        public Dictionary<int, int> EventsStateDate;
        public Dictionary<string, ushort> ItemSaveData;
        public List<string> keySaveData;
        public List<string> itemUpdateSaveData;
        public Dictionary<int, List<ushort>> StateSaveData;
        public List<int> itemAutoSaveData;
    }
}
