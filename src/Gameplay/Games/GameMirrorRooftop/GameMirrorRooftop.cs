/*
 * Runs a mirror puzzle on an 8x8 board indexed board[x, y]. In the board, -1 is an unused cell, 0
 * is empty, 1 to 8 are ray sources, 10 + n is the star for color n, 20 is a '\' mirror and 21 is a
 * '/' mirror. Clicks on Partition objects reach SetPartition, which lifts, drops back or moves
 * mirrors on the board. After every change, CheckWin clears the drawing and retraces all eight
 * rays with Dfs, which lights segments and mirror glows only along rays that reach their own star.
 * The game is won when all eight succeed together, and Reset and Skip rebuild the interior from a
 * preset layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Games.GameMirrorRooftop
{
    public class GameMirrorRooftop : AbstractGame
    {
        public UnityEvent winEvent;
        [SerializeField] private List<Partition> partitions;
        [SerializeField] private List<RayData> horizontalLines;
        [SerializeField] private List<RayData> verticalLines;
        [SerializeField] private List<ImageData> images;
        [SerializeField] private List<ImageData> collisionImages;
        
        /// <summary>
        /// 20 - \, 21 - /
        /// 10+ - stars
        /// </summary>
        private sbyte[,] board = new sbyte[,] 
        {
            { -1, -1, 1, 2, 11, 3, -1, -1},
            { -1, 0, 0, 0, 0, 0, 0, -1}, 
            { 14, 0, 0, 0, 0, 0, 0, 13},  
            { 16, 0, 0, 0, 0, 0, 0, 12}, 
            { 18, 0, 0, 0, 0, 0, 0, 4},  
            { 17, 0, 0, 0, 0, 0, 0, 5},  
            { -1, 0, 0, 0, 0, 0, 0, -1}, 
            { -1, -1, 8, 7, 6, 15, -1, -1, }
        };
        
        /// <summary>
        /// Maps each color to the first interior cell beside its source and to the direction the
        /// ray leaves in: 1 decreases x, 2 increases y, 3 increases x, 4 decreases y. For example,
        /// color 1's source is at board[0, 2], so its trace starts at (1, 2) heading in direction
        /// 3.
        /// </summary>
        private Dictionary<sbyte, ValueTuple<sbyte, sbyte, sbyte>> startingPositions = new Dictionary<sbyte, ValueTuple<sbyte, sbyte, sbyte>>()
        {
            {1, (1, 2, 3)},
            {2, (1, 3, 3)},
            {3, (1, 5, 3)},
            {4, (4, 6, 4)},
            {5, (5, 6, 4)},
            {6, (6, 4, 1)},
            {7, (6, 3, 1)},
            {8, (6, 2, 1)},
        };
        /// <summary>
        /// Each entry is (x, y, board code) for the seven mirrors placed by Start and Reset.
        /// </summary>
        private List<ValueTuple<sbyte, sbyte, sbyte>> startingPartitionsPositions = new List<ValueTuple<sbyte, sbyte, sbyte>>()
        {
            (2, 3, 20), // \
            (3, 2, 20), // \ 
            (2, 5, 20), // \
            (5, 2, 20), // \
            (4, 5, 20), // \
            (5, 4, 20), // \
            (6, 6, 21) // /
        };
        /// <summary>
        /// Same format; Skip places this layout instead.
        /// </summary>
        private List<ValueTuple<sbyte, sbyte, sbyte>> winningPartitionsPositions = new List<ValueTuple<sbyte, sbyte, sbyte>>()
        {
            (2, 2, 20), // \
            (2, 5, 20), // \ 
            (3, 3, 20), // \
            (4, 2, 20), // \
            (5, 3, 20), // \
            (5, 4, 20), // \
            (5, 5, 21) // /
        };
        
        /// <summary>
        /// (-1, -1, -1) means no mirror is lifted. Otherwise this holds the lifted mirror's cell
        /// and board code, while that cell reads 0 on the board.
        /// </summary>
        private (sbyte x, sbyte y, sbyte state) selectedPartition = (-1, -1, -1);

        /// <summary>
        /// Set by Deactivate, so a Start that runs afterwards does no wiring or setup.
        /// </summary>
        private bool isDeactivated = false;
        
        /// <summary>
        /// A drawn segment between two cells. A vertical entry at (x, y) joins cells (x, y) and (x
        /// + 1, y), and a horizontal one joins (x, y) and (x, y + 1), as Dfs picks them.
        /// </summary>
        [Serializable]
        public class RayData
        {
            public sbyte x;
            public sbyte y;
            public SpriteRenderer sprite;
        }

        [Serializable]
        public class ImageData
        {
            /// <summary>
            /// Matched against the color number, 1 to 8, that Dfs traces.
            /// </summary>
            public sbyte color;
            public Sprite image;
        }

        private void Start()
        {
            if (isDeactivated) return;
            
            partitions.ForEach(p => p.Action += SetPartition);

            startingPartitionsPositions.ForEach(
                s =>
                {
                    // Writes the board and shows the partition object at that cell, rotated for
                    // its code.
                    board[s.Item1, s.Item2] = s.Item3;
                    partitions.FirstOrDefault(p => p.posX == s.Item1 && p.posY == s.Item2)?.SetState(s.Item3);
                });

            // Draws any ray that the starting layout already completes.
            CheckWin();
        }

        /// <summary>
        /// Follows one ray cell by cell and returns true only if it reaches the star coded col +
        /// 10. Each cell makes at most one recursive call, so this is a single path. Drawing
        /// happens as the calls return, so only successful rays leave segments and glows.
        /// </summary>
        private bool Dfs(sbyte posX, sbyte posY, sbyte dir, sbyte col)
        {
            var isWin = false;
            var collisionSpriteId = 0;
            // The matching star is tested before the range check below, which would otherwise
            // reject it along with every source and every other color's star.
            if (board[posX, posY] == col + 10)
            {
                isWin = true;
            }
            else if (board[posX, posY] == -1 || (board[posX, posY] > 0 && board[posX, posY] < 20))
            {
                // The border holds only -1 and codes 1 to 18, so a trace ends there before any
                // index leaves 0 to 7.
                return false;
            }

            // A '\' mirror turns up into left, right into down, down into right and left into up,
            // then steps one cell in the new direction.
            if (board[posX, posY] == 20)
            {
                // \
                switch (dir)
                {
                    case 1:
                        isWin = Dfs(posX, (sbyte)(posY - 1), 4, col);
                        // An id of 1 selects the partition's first collision renderer and 2 its
                        // second; which one is used depends on the face the ray strikes.
                        collisionSpriteId = 2;
                        break;
                    case 2:
                        isWin = Dfs((sbyte)(posX + 1), posY, 3, col);
                        collisionSpriteId = 2;
                        break;
                    case 3:
                        isWin = Dfs(posX, (sbyte)(posY + 1), 2, col);
                        collisionSpriteId = 1;
                        break;
                    case 4:
                        isWin = Dfs((sbyte)(posX - 1), posY, 1, col);
                        collisionSpriteId = 1;
                        break;
                }
            }
            else if (board[posX, posY] == 21)
            {
                // /
                switch (dir)
                {
                    // A '/' mirror turns up into right, right into up, down into left and left
                    // into down.
                    case 1:
                        isWin = Dfs(posX, (sbyte)(posY + 1), 2, col);
                        collisionSpriteId = 2;
                        break;
                    case 2:
                        isWin = Dfs((sbyte)(posX - 1), posY, 1, col);
                        collisionSpriteId = 1;
                        break;
                    case 3:
                        isWin = Dfs(posX, (sbyte)(posY - 1), 4, col);
                        collisionSpriteId = 1;
                        break;
                    case 4:
                        isWin = Dfs((sbyte)(posX + 1), posY, 3, col);
                        collisionSpriteId = 2;
                        break;
                }
            }
            else if (board[posX, posY] == 0)
            {
                // An empty cell passes the ray straight on in the same direction.
                if (dir == 1) isWin = Dfs((sbyte)(posX - 1), posY, 1, col);
                if (dir == 2) isWin = Dfs(posX, (sbyte)(posY + 1), 2, col);
                if (dir == 3) isWin = Dfs((sbyte)(posX + 1), posY, 3, col);
                if (dir == 4) isWin = Dfs(posX, (sbyte)(posY - 1), 4, col);
            }

            // Failed rays return here, so nothing is drawn along them.
            if (!isWin) return isWin;
            
            var sprite = images.FirstOrDefault(i => i.color == col)?.image;
            var lines = new List<RayData>();
            // dir is the direction the ray entered this cell, so the segment lit is the one behind
            // it. For example, entering upward (1) from (posX + 1, posY) lights vertical (posX,
            // posY), and entering downward (3) lights vertical (posX - 1, posY).
            switch (dir)
            {
                case 1:
                    lines = verticalLines.Where(l => l.x == posX && l.y == posY).ToList();
                    break;
                case 2:
                    lines = horizontalLines.Where(l => l.x == posX && l.y == posY - 1).ToList();
                    break;
                case 3:
                    lines = verticalLines.Where(l => l.x == posX - 1 && l.y == posY).ToList();
                    break;
                case 4:
                    lines = horizontalLines.Where(l => l.x == posX && l.y == posY).ToList();
                    break;
            }

            // A segment is drawn only when exactly one entry matches; no match or duplicate
            // matches leave it hidden.
            if (lines.Count == 1)
            {
                lines.First().sprite.sprite = sprite;
                lines.First().sprite.enabled = true;
            }

            // Stars and empty cells leave the id at 0, so only mirrors get a glow.
            if (collisionSpriteId != 0)
            {
                var partition = partitions.FirstOrDefault(p => p.posX == posX && p.posY == posY);
                partition?.SetCollisionSprite(collisionSpriteId == 1, collisionImages.FirstOrDefault(i => i.color == col)?.image);
            }
            
            return isWin;
        }

        /// <summary>
        /// Treats a click on cell (posX, posY) as one of three cases: lift a mirror when none is
        /// lifted, drop the lifted mirror back on its own cell, or move it to an empty cell.
        /// Clicking another mirror while one is lifted does nothing.
        /// </summary>
        private void SetPartition(sbyte posX, sbyte posY)
        {
            if (board[posX, posY] != 0)
            {
                var (selectedX, selectedY, state) = selectedPartition;
                if (selectedX == -1 && selectedY == -1 && state == -1)
                {
                    GameManager.PlaySound(ChapterOneSound.ВыборЭлементаМИЗеркало);
                    selectedPartition = (posX, posY, board[posX, posY]);
                    // Zeroing the cell lets rays pass through while the mirror is lifted, and
                    // CheckWin redraws them that way.
                    board[posX, posY] = 0;
                    partitions.Where(partition => partition.posX == posX && partition.posY == posY).ToList()
                        .ForEach(p => p.gameObject.transform.localScale = new Vector3(1.2f, 1.2f, 1f));
                    
                    CheckWin();
                    return;
                }
            }

            // This check must come before the move branch. The lifted cell now reads 0, so
            // clicking it would otherwise move the mirror onto itself, leaving the board at 0 and
            // the object hidden.
            if (selectedPartition.x != -1 || selectedPartition.y != -1 || selectedPartition.state != -1)
            {
                if (selectedPartition.x == posX && selectedPartition.y == posY)
                {
                    GameManager.PlaySound(ChapterOneSound.УстановкаЭлементаМИЗеркало);
                    partitions.Where(partition => partition.posX == selectedPartition.x && partition.posY == selectedPartition.y).ToList()
                    .ForEach(p => p.gameObject.transform.localScale = new Vector3(1f, 1f, 1f));
                    board[selectedPartition.x, selectedPartition.y] = selectedPartition.state;
                    selectedPartition = (-1, -1, -1);
                    CheckWin();
                    return;
                }
            }
            
            if (board[posX, posY] == 0)
            {
                if (selectedPartition.x != -1 || selectedPartition.y != -1 || selectedPartition.state != -1)
                {
                    GameManager.PlaySound(ChapterOneSound.УстановкаЭлементаМИЗеркало);
                    partitions.Where(partition => partition.posX == selectedPartition.x && partition.posY == selectedPartition.y).ToList()
                        .ForEach(p => p.gameObject.transform.localScale = new Vector3(1f, 1f, 1f));
                    // Shows the mirror at the new cell and hides the object at the old one; the
                    // two board writes below keep the board in step.
                    partitions.FirstOrDefault(p => p.posX == posX && p.posY == posY)?.SetState(selectedPartition.state);
                    partitions.FirstOrDefault(p => p.posX == selectedPartition.x && p.posY == selectedPartition.y)?.SetState(-1);
                    board[posX, posY] = selectedPartition.state;
                    board[selectedPartition.x, selectedPartition.y] = 0;
                    selectedPartition = (-1, -1, -1);
                    CheckWin();
                }
                
            }
        }

        private void CheckWin()
        {
            // All segments and glows are cleared first because Dfs only ever turns them on.
            verticalLines.ForEach(l => l.sprite.enabled = false);
            horizontalLines.ForEach(l => l.sprite.enabled = false);
            partitions.ForEach(p => p.DisableCollisionImages());
            var win = 0;
            // Colors 1 to 8 must all be keys of startingPositions.
            for (sbyte col = 1; col <= 8; col++)
            {
                var (x, y, dir) = startingPositions[col];
                if (Dfs(x, y, dir, col)) win++;
            }

            // Winning needs all eight rays at their stars at once.
            if (win == 8)
            {
                Win();
            }
        }

        public override void Reset()
        {
            // Only the interior 1 to 6 is cleared; border sources, stars and -1 cells stay fixed.
            for (int i = 1; i <= 6; i++)
            {
                for (int j = 1; j <= 6; j++)
                {
                    board[i, j] = 0;
                }
            }
            verticalLines.ForEach(l => l.sprite.enabled = false);
            horizontalLines.ForEach(l => l.sprite.enabled = false);
            partitions.ForEach(p => p.Reset());
            selectedPartition = (-1, -1, -1);
            startingPartitionsPositions.ForEach(
                s =>
                {
                    board[s.Item1, s.Item2] = s.Item3;
                    partitions.FirstOrDefault(p => p.posX == s.Item1 && p.posY == s.Item2)?.SetState(s.Item3);
                });
            
            CheckWin();
        }

        public override void Deactivate(bool onLoad)
        {
            base.Deactivate(onLoad);
            isDeactivated = true;
            
            // On load, only the flag is set, and Start then skips wiring.
            if (onLoad) return;
            
            // Unsubscribing stops further clicks from moving mirrors. The callback handed to
            // Utils.DelayedAction with 0.2f then hides the rays and resets every partition.
            partitions.ForEach(p => p.Action -= SetPartition);
            StartCoroutine(Utils.DelayedAction(0.2f, () =>
            {
                verticalLines.ForEach(l => l.sprite.enabled = false);
                horizontalLines.ForEach(l => l.sprite.enabled = false);
                partitions.ForEach(p => p.Reset());
            }, true));
        }

        protected override void Skip()
        {
            base.Skip();
            
            for (int i = 1; i <= 6; i++)
            {
                for (int j = 1; j <= 6; j++)
                {
                    board[i, j] = 0;
                }
            }
            verticalLines.ForEach(l => l.sprite.enabled = false);
            horizontalLines.ForEach(l => l.sprite.enabled = false);
            partitions.ForEach(p => p.Reset());
            selectedPartition = (-1, -1, -1);
            // Skip does not call Win itself. It lays out this set and relies on CheckWin, which
            // wins only if all eight rays then reach their stars.
            winningPartitionsPositions.ForEach(
                s =>
                {
                    board[s.Item1, s.Item2] = s.Item3;
                    partitions.FirstOrDefault(p => p.posX == s.Item1 && p.posY == s.Item2)?.SetState(s.Item3);
                });
            
            CheckWin();
        }
        
        private void OnDestroy()
        {
            partitions.ForEach(p => p.Action -= SetPartition);
        }

        protected override void Win()
        {
            base.Win();
            winEvent?.Invoke();
        }
    }
}
