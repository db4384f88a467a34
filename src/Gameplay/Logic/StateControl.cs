/*
 * Runs indexed MyEvents at most once per save. Invoke records the index under a key hashed from
 * the names of this object and its parents, then calls the event with false. Initialize, run from
 * Awake, replays each recorded index with true to restore the earlier state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Gameplay.Logic
{
    public class StateControl : MonoBehaviour
    {
        public List<MyEvent> UnityEventList;
        private int _saveKey;

        public void Awake()
        {
            if (_saveKey == 0)
            {
                Initialize();
            }
        }

        public void Invoke(int index)
        {
            // Indices out of range, negatives included, are ignored before the cast to ushort.
            if (index >= UnityEventList.Count || index < 0)
            {
                return;
            }

            var list = Utils.GetStateSaveData(_saveKey);

            // An index that is already saved is ignored, so a repeated call does not run its event
            // again.
            if (list != null && list.Contains((ushort)index))
            {
                return;
            }

            Utils.SetStateSaveData(_saveKey, (ushort)index);
            UnityEventList[index].Invoke(false);
        }

        public void Initialize()
        {
            var text = "";
            // The result includes this object and its inactive parents; their names are joined
            // with no separator.
            var transforms = GetComponentsInParent<Transform>(true);
            foreach (var item in transforms)
            {
                text += item.name;
            }

            _saveKey = text.GetHashCode();

            var list = Utils.GetStateSaveData(_saveKey);

            if (list == null)
            {
                return;
            }

            foreach (var item in list)
            {
                // Replayed events get true, while Invoke passes false for a new action.
                UnityEventList[item].Invoke(true);             
            }
        }

    }
}
