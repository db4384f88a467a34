/*
 * Runs a five-tile puzzle: SelectTile slides one tile by tilesHeight at a time, and once every
 * tile reaches position 2 they all rise together and winEvent fires.
 */
using System.Linq;
using Gameplay.Logic;
using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Games
{
    public class TilesInteractive : MonoBehaviour
    {
        public UnityEvent winEvent;
        
        [SerializeField] private GameObject[] tiles;
        [SerializeField] private float tilesHeight;
        
        /// <summary>
        /// Tile steps, each starting at 1; directions is never changed here, so each tile moves up
        /// once to 2 and then ignores clicks.
        /// </summary>
        private int[] positions = { 1, 1, 1, 1, 1 };
        private bool[] directions = { true, true, true, true, true };
        private bool animationIsPlaying;

        public void SelectTile(int id)
        {
            if (animationIsPlaying || positions[id] == 2)
            {
                return;
            }

            animationIsPlaying = true;
            GameManager.PlaySound(ChapterOneSound.ДвижениеПлиток);
            MoveTile(id);
        }

        private void MoveTile(int id)
        {
            StartCoroutine(Utils.MoveFromTo(tiles[id].transform.localPosition,
                new Vector3(tiles[id].transform.localPosition.x, tiles[id].transform.localPosition.y + (directions[id] ? tilesHeight : -tilesHeight), tiles[id].transform.localPosition.z),
                tiles[id].transform, 0.5f));
            positions[id] += directions[id] ? 1 : -1;
            
            // Releases the lock after the 0.5 s move and then checks for a win.
            StartCoroutine(Utils.DelayedAction(0.5f, () =>
            {
                animationIsPlaying = false;
                CheckWin();
            }));
        }

        private void CheckWin()
        {
            bool haveWin = !positions.ToList().Any(position => position != 2);
            
            if(!haveWin) return;
            
            // Each tile rises three tile heights over 1.5 s, and winEvent fires as that movement
            // ends.
            tiles.ToList().ForEach(tile =>
            {
                var tilePosition = tile.transform.localPosition;
                StartCoroutine(Utils.MoveFromTo(tilePosition, new Vector3(tilePosition.x, tilePosition.y + tilesHeight * 3, tilePosition.z), tile.transform, 1.5f));
            });
            GameManager.PlaySound(ChapterOneSound.ПоднятиеВсехПлиток);

            StartCoroutine(Utils.DelayedAction(1.5f, () => { winEvent?.Invoke(); }));
        }
    }
}
