/*
 * Tracks flags that must be set in index order. TrueEvent fires each time a set leaves every flag
 * true. Setting a flag before its predecessor fires FalseEvent and resets every flag. AllBoolTrue
 * lifts the order rule.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Make as true only one bool in consistent order
/// At false invoke falseEvent and reset list to false all bool
/// </summary>

namespace Gameplay.Logic
{
    public class ConsistentBool : MonoBehaviour
    {
        public bool[] BoolList;

        public UnityEvent TrueEvent;
        public UnityEvent FalseEvent;
        public bool AllBoolTrue;

        public void SetBoolTrue(int boolNo)
        {
            if (AllBoolTrue)
            {
                // There is no order check here, so any index may be set; an index outside BoolList
                // throws.
                BoolList[boolNo] = true;
                CheckBoolList();
            }
            else if (boolNo == 0 || BoolList[boolNo - 1])
            {
                BoolList[boolNo] = true;
                CheckBoolList();
            }
            else
            {
                // Example: with three flags, SetBoolTrue(2) while flag 1 is false fires FalseEvent
                // and clears all three flags.
                FalseEvent.Invoke();
                for (var i = 0; i < BoolList.Length; i++)
                {
                    BoolList[i] = false;
                }
            }
        }

        private void CheckBoolList()
        {
            // This check runs after every successful set, so TrueEvent fires again on each later
            // call that leaves all flags true.
            var result = true;
            foreach (var b in BoolList)
            {
                if (!b)
                {
                    result = false;
                }
            }

            if (result)
            {
                TrueEvent.Invoke();
            }
        }
    }
}
