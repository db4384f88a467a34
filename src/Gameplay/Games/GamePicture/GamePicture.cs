/*
 * Runs a rotation puzzle in which each zone lists indices into fragments, and rotating a zone
 * cycles its fragments one place around it. Rotate carries coordinates and position ids to the
 * next slot, then rewrites every zone's index array so each slot names the fragment now standing
 * there. Reset enables the buttons and scrambles the board with unanimated turns, and the game is
 * won once every fragment's current id equals its win id.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Games.GamePicture
{
    /// <summary>
    /// One puzzle piece; its recorded startPosition and startPositionId let Skip find where each
    /// piece belongs.
    /// </summary>
    public class Fragment : MonoBehaviour
    {
        public int startPositionId;
        public int winPositionId;
        public Vector3 startPosition;
        public int currentPositionId;

        void Start()
        {
            currentPositionId = startPositionId;
            startPosition = transform.localPosition;
        }

        public bool CheckWin()
        {
            return currentPositionId == winPositionId;
        }

        public void SetPosition(Vector3 position)
        {
            transform.localPosition = position;
        }
    }

    public class GamePicture : AbstractGame
    {
        public UnityEvent winEvent;
        [SerializeField] private List<FragmentsArray> zones;
        [SerializeField] private List<Fragment> fragments;
        [SerializeField] private List<Collider2D> buttons;

        public void Rotate(int id)
        {
            Rotate(id, true);
        }

        protected override void Win()
        {
            base.Win();
            winEvent?.Invoke();
        }

        /// <summary>
        /// For a zone [a, b, c, d], a takes b's place and id, b takes c's, c takes d's, and d takes
        /// a's saved place and id, so replacements maps b to a, c to b, d to c and a to d. The
        /// first fragment's values are saved before the loop overwrites them.
        /// </summary>
        private void Rotate(int id, bool useAnim)
        {
            var replacements = new Dictionary<int, int>();
            var tempCoords = fragments[zones[id].fragments[0]].transform.localPosition;
            var tempPosId = fragments[zones[id].fragments[0]].currentPositionId;
            for (int i = 0; i < zones[id].fragments.Length - 1; ++i)
            {
                var fragment1 = zones[id].fragments[i];
                var fragment2 = zones[id].fragments[i + 1];
                if (useAnim)
                {
                    // Buttons stay off while a 0.4-second move runs, and its completion callback
                    // turns them back on.
                    BlockButtons();
                    StartCoroutine(Utils.MoveFromTo(fragments[fragment1].transform.localPosition,
                        fragments[fragment2].transform.localPosition,
                        fragments[fragment1].transform, 0.4f, () => { BlockButtons(true); }));
                }
                else
                {
                    fragments[fragment1].transform.localPosition =
                        fragments[fragment2].transform.localPosition;
                }


                fragments[fragment1].currentPositionId = fragments[fragment2].currentPositionId;
                replacements[fragment2] = fragment1;
            }

            if (useAnim)
            {
                BlockButtons();
                StartCoroutine(Utils.MoveFromTo(
                    fragments[zones[id].fragments[zones[id].fragments.Length - 1]].transform.localPosition,
                    tempCoords, fragments[zones[id].fragments[zones[id].fragments.Length - 1]].transform, 0.4f,
                    () => { BlockButtons(true); }));
            }
            else
            {
                fragments[zones[id].fragments[zones[id].fragments.Length - 1]].transform.localPosition = tempCoords;
            }

            fragments[zones[id].fragments[zones[id].fragments.Length - 1]].currentPositionId = tempPosId;
            replacements[zones[id].fragments[0]] = zones[id].fragments[zones[id].fragments.Length - 1];

            // Zones can share slots, so every zone is remapped, not only the rotated one.
            foreach (var area in zones)
            {
                for (int j = 0; j < area.fragments.Length; ++j)
                {
                    if (replacements.ContainsKey(area.fragments[j]))
                    {
                        area.fragments[j] = replacements[area.fragments[j]];
                    }
                }
            }

            // Only a player's turn checks here; the shuffle checks once after its last turn, so a
            // shuffle that lands solved raises the win event.
            if (useAnim) { CheckWin(); }
        }

        private void CheckWin()
        {
            if (fragments.All(f => f.CheckWin()))
            {
                Win();
            }
        }

        private void Shuffle()
        {
            // Integer Random.Range excludes the upper bound, so n is 10 to 29, and the
            // post-decrement test runs n + 1 times, giving 11 to 30 turns on zone indices 0 to 5.
            int n = Random.Range(10, 30);
            while (n-- >= 0)
            {
                Rotate(Random.Range(0, 6), false);
            }

            CheckWin();
        }

        private void BlockButtons(bool flag = false)
        {
            // The flag is written to each collider's enabled, so the default false blocks clicks
            // and true allows them.
            buttons.ForEach(b => { b.enabled = flag; });
        }


        public override void Reset()
        {
            BlockButtons(true);
            Shuffle();
        }

        protected override void Skip()
        {
            base.Skip();
            fragments.ToList().ForEach(fragment =>
            {
                // Each fragment goes to the start coordinates of the fragment whose start id
                // equals its win id, which is its place in the solved picture.
                fragment.SetPosition(fragments.FirstOrDefault(f => f.startPositionId == fragment.winPositionId)
                    .startPosition);
            });
            Win();
        }

        [System.Serializable]
        public class FragmentsArray
        {
            public int[] fragments = new int[4];
        }
    }
}
