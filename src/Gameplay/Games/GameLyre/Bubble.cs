/*
 * Sends a bubble up its local Y axis to a fixed height and, once the flight time has passed, snaps
 * it back and raises Action with its id. Start must run before PlayAnimation, since it captures
 * the rest position and the flight duration.
 */
using System;
using System.Collections;
using Gameplay.Games.GameMirrorRooftop;
using UnityEngine;

namespace Gameplay.Games.GameLyre
{
    public class Bubble : MonoBehaviour
    {

        public event Action<int> Action;

        [SerializeField] private int id;

        private Vector3 startPosition;
        private Vector3 finalPosition;
        private float flightTime;

        private float endY = 4.15f;
        private float timeCoefficient = 0.5f;

        private void Start()
        {
            startPosition = transform.localPosition;
            finalPosition = new Vector3(startPosition.x, endY, startPosition.z);
            // The duration grows with distance. For example, from y = 0.15 the flight takes (4.15
            // - 0.15) * 0.5 = 2 seconds.
            flightTime = (endY - startPosition.y) * timeCoefficient;
        }

        public void PlayAnimation()
        {
            StartCoroutine(Animation());
        }

        public void StopAnimation()
        {
            // This also halts the Utils.MoveFromTo coroutine, because it was started on this
            // component, so an interrupted flight never raises Action.
            StopAllCoroutines();
            transform.localPosition = startPosition;
        }

        private IEnumerator Animation()
        {
            GameManager.PlaySound(ChapterOneSound.ВылетаниеБаблаМИЛира);
            StartCoroutine(Utils.MoveFromTo(startPosition, finalPosition, transform, flightTime, null));
            yield return new WaitForSeconds(flightTime);
            transform.localPosition = startPosition;
            Action?.Invoke(id);
        }
    }
}
