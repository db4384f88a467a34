/*
 * Runs a matching puzzle. Clicking Symbol objects shows them, and two whose Ids differ by exactly
 * 100 stay shown as a collected pair; Win is called once numberOfSymbolsTypes pairs are collected.
 * Buttons turn four disks in 60-degree steps, and each button stays locked for the one-second
 * turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Games
{
    public class GameTailsCage : AbstractGame
    {
        public UnityEvent winEvent;

        [SerializeField]
        private List<Symbol> symbols;
        [SerializeField]
        private ushort numberOfSymbolsTypes;
        
        [SerializeField]
        private List<GameObject> disks;
        [SerializeField]
        private List<Collider2D> buttons;

        /// <summary>
        /// Id of the shown symbol waiting for its match; 0 means none.
        /// </summary>
        private ushort previousSymbol;
        private HashSet<ushort> collectedSymbols = new HashSet<ushort>();

        /// <summary>
        /// Per-disk angle in degrees and turn direction (true turns positive), indexed by the same
        /// id as disks and buttons.
        /// </summary>
        private List<int> currentDisksAngles = new List<int> {0, 0, 0, 0};
        private List<bool> disksDirections = new List<bool> {false, false, true, true};

        public void RotateDisk(int id)
        {
            buttons[id].enabled = false;
            // Example: disk 0 turns negatively, so 0 becomes -60. After six turns, -360 % 360
            // stores 0, because C# % keeps the sign, while that last rotation still animates from
            // -300 to -360.
            var angle = currentDisksAngles[id] + 60 * (disksDirections[id] ? 1 : -1);
            StartCoroutine(Utils.RotateFromTo(disks[id].transform, currentDisksAngles[id], angle, 1f));
            currentDisksAngles[id] = angle;
            currentDisksAngles[id] %= 360;
            // Re-enables the button once the one-second rotation ends.
            StartCoroutine(Utils.DelayedAction(1f, () => buttons[id].enabled = true));
        }

        private void Start()
        {
            symbols.ForEach(symbol => symbol.Action += SelectSymbol);
        }

        private void SelectSymbol(ushort id)
        {
            if (collectedSymbols.Contains(id)) return;
            GameManager.PlaySound(ChapterOneSound.ВыборОтменаЭлементаКлеткаТейл);
            
            // A second click on the waiting symbol hides it and clears the wait.
            if (previousSymbol == id)
            {
                symbols.FirstOrDefault(symbol => symbol.Id == id)?.DisableImage();
                previousSymbol = 0;
                return;
            }

            // Example: with 7 waiting, a click on 107 gives a difference of 100, so both ids are
            // collected and both images stay shown.
            if (Math.Abs(id - previousSymbol) == 100)
            {
                collectedSymbols.Add(id);
                collectedSymbols.Add(previousSymbol);
                symbols.FirstOrDefault(symbol => symbol.Id == id)?.DisableImage(true);
                previousSymbol = 0;
                // Each pair adds two ids, so numberOfSymbolsTypes pairs are needed.
                if (collectedSymbols.Count >= numberOfSymbolsTypes * 2)
                {
                    Win();
                }

                return;
            }

            // No match: the clicked symbol is shown and becomes the waiting one, and the old
            // waiting one is hidden.
            symbols.FirstOrDefault(symbol => symbol.Id == id)?.DisableImage(true);
            symbols.FirstOrDefault(symbol => symbol.Id == previousSymbol)?.DisableImage();
            previousSymbol = id;
        }

        public override void Reset()
        {
            // Stopping coroutines cancels pending rotations and button re-enables, so the buttons
            // are switched on and the disks zeroed here.
            StopAllCoroutines();
            collectedSymbols.Clear();
            previousSymbol = 0;
            buttons.ForEach(button => button.enabled = true);
            disks.ForEach(disk => disk.transform.rotation = Quaternion.identity);
            symbols.ForEach(symbol => symbol.DisableImage());
            currentDisksAngles = new List<int> {0, 0, 0, 0};
        }

        protected override void Skip()
        {
            base.Skip();
            StopAllCoroutines();
            symbols.ForEach(symbol =>
            {
                symbol.DisableImage(true);
                symbol.GetComponent<Collider2D>().enabled = false;
            });
            buttons.ForEach(button => button.enabled = false);
            Win();
        }

        private void OnDestroy()
        {
            symbols.ForEach(symbol => symbol.Action -= SelectSymbol);
        }
        
        protected override void Win()
        {
            base.Win();
            winEvent?.Invoke();
        }
    }
}
