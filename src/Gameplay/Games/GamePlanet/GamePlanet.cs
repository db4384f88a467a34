/*
 * Runs a planet-swapping puzzle on a four-by-four grid of position ids 1 to 16. A first click
 * enlarges and remembers a planet. A second click on a planet that shares a circle with it swaps
 * the two along Bezier curves through that circle's center. After a one-second delay, the board is
 * won when each row and column holds four different planet types.
 */
using System.Collections.Generic;
using System.Linq;
using Gameplay.Games.GamePicture;
using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Games.GamePlanet
{
    public class GamePlanet : AbstractGame
    {
        public UnityEvent winEvent;
        [SerializeField] private Planet[] planets;

        [SerializeField] private PlanetsArray[] circles;

        private Planet previousPlanet;

        public void SelectedPlanet(Planet planet)
        {
            if (!IsActive) return;

            if (previousPlanet != null)
            {
                // A second pick that shares no circle with the first is ignored, and the first
                // stays selected and enlarged.
                if (!HaveCommonCircle(planet.currentPositionId, previousPlanet.currentPositionId))
                {
                    return;
                }

                previousPlanet.transform.localScale = new Vector3(1, 1, 1);
                // Picking the selected planet again only deselects it; otherwise the ids are
                // exchanged, with previousId holding the clicked planet's id.
                if (previousPlanet.currentPositionId != planet.currentPositionId)
                {
                    int previousId = planet.currentPositionId;
                    SwapPlanets(planet.transform, previousPlanet.transform,
                        GetCommonCircleCenter(planet.currentPositionId, previousPlanet.currentPositionId));
                    planet.currentPositionId = previousPlanet.currentPositionId;
                    previousPlanet.currentPositionId = previousId;
                }

                previousPlanet = null;
            }
            else
            {
                planet.transform.localScale = new Vector3(1.2f, 1.2f, 1);
                previousPlanet = planet;
                GameManager.PlaySound(ChapterOneSound.ВыборПланеты);
            }
        }

        private void SwapPlanets(Transform planet1, Transform planet2, Transform bezierCenter)
        {
            GameManager.PlaySound(ChapterOneSound.ПерелетПланет);
            Vector3 point1 = planet1.localPosition;
            Vector3 point2 = planet2.localPosition;
            Vector3 pointC = bezierCenter.localPosition;
            StartCoroutine(Utils.BezierFromTo(point1, pointC, point2, planet1));
            StartCoroutine(Utils.BezierFromTo(point2, pointC, point1, planet2));
            // Colliders stay off for one second so no clicks arrive mid-flight; the callback turns
            // them back on and only then checks the win.
            DisableColliders();
            StartCoroutine(Utils.DelayedAction(1, () =>
            {
                DisableColliders(true);
                CheckWin();
            }));
        }

        private void DisableColliders(bool disableFlag = false)
        {
            // The flag is written straight to each collider's enabled, so the default false
            // switches them off.
            planets.ToList().ForEach(planet => { planet.DisableCollider(disableFlag); });
        }

        private void CheckWin()
        {
            var rowTypes = new[]
            {
                new HashSet<int>(),
                new HashSet<int>(),
                new HashSet<int>(),
                new HashSet<int>()
            };

            var columnTypes = new[]
            {
                new HashSet<int>(),
                new HashSet<int>(),
                new HashSet<int>(),
                new HashSet<int>()
            };

            foreach (var planet in planets)
            {
                // With 1-based ids, id 7 lands in row (7-1)/4 = 1 and column (7-1)%4 = 2, so ids
                // must lie in 1 to 16.
                rowTypes[(planet.currentPositionId - 1) / 4].Add(planet.type);
                columnTypes[(planet.currentPositionId - 1) % 4].Add(planet.type);
            }

            // Sets drop duplicate types, so a count of four in all eight sets means no type
            // repeats in any row or column.
            if (rowTypes.All(r => r.Count == 4) && columnTypes.All(c => c.Count == 4))
            {
                Win();
            }
        }

        private bool HaveCommonCircle(int id1, int id2)
        {
            return circles.Any(c => c.planets.Contains(id1) && c.planets.Contains(id2));
        }

        private Transform GetCommonCircleCenter(int id1, int id2)
        {
            // Returns the first circle holding both ids, or null when none does.
            return circles.FirstOrDefault(c => c.planets.Contains(id1) && c.planets.Contains(id2))?.center;
        }

        [System.Serializable]
        public class PlanetsArray
        {
            public Transform center;
            public int[] planets = new int[4];
        }

        public override void Reset()
        {
            // Stopping coroutines also ends the delayed callback that would re-enable colliders,
            // so each Planet.Reset turns its own back on.
            StopAllCoroutines();
            planets.ToList().ForEach(p => p.Reset());
            // A planet picked before the reset is let go and shrunk back.
            if (previousPlanet != null)
            {
                previousPlanet.transform.localScale = new Vector3(1, 1, 1);
                previousPlanet = null;
            }
        }

        protected override void Skip()
        {
            base.Skip();
            Win();
            // Each planet goes to the start coordinates of the planet whose start id equals its
            // win id.
            planets.ToList().ForEach(planet =>
            {
                planet.SetPosition(planets.FirstOrDefault(p => p.startPositionId == planet.winPositionId)
                    .startPosition);
            });
        }

        protected override void Win()
        {
            base.Win();
            winEvent?.Invoke();
        }
    }
}
