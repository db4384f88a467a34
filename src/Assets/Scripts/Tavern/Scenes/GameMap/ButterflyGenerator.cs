/*
 * Periodically spawns butterfly prefabs near the camera view, each with a randomly chosen wing
 * sprite. Update counts _timer down every frame; once it drops below zero, it resets the timer to
 * a jittered interval and calls CreateButterfly. CreateButterfly instantiates _prefab, passes the
 * camera and the sprite to the prefab's Butterfly component through Init, and then places it on
 * one of four edges.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Tavern.Scenes.GameMap
{
    internal class ButterflyGenerator : MonoBehaviour
    {
        [SerializeField]
        private Transform _camera;
        [SerializeField]
        private GameObject _prefab;
        [SerializeField]
        private float _timeBetween;
        [SerializeField]
        private float _randomFactor;
        [SerializeField]
        private List<Sprite> _wings;

        /// <summary>
        /// Starts at 0, so the first frame with a positive deltaTime already spawns a butterfly.
        /// </summary>
        private float _timer;

        void Start()
        {

        }

        void Update()
        {
            _timer -= Time.deltaTime;
            if(_timer < 0)
            {
                // For example, _timeBetween 5 and _randomFactor 1 give a next wait anywhere from 4
                // to 6 seconds.
                _timer = _timeBetween + Random.Range(-_randomFactor, _randomFactor);
                CreateButterfly();
            }
        }

        private void CreateButterfly()
        {
            // The integer overload excludes the upper bound, so the index runs from 0 to Count - 1
            // and _wings must hold at least one sprite.
            int wingsIndex = Random.Range(0, _wings.Count);
            var butterfly_obj = GameObject.Instantiate(_prefab);
            var butterfly_comp = butterfly_obj.GetComponent<Butterfly>();
            butterfly_comp.Init(ref _camera, _wings[wingsIndex]);

            // The integer Range(0, 4) yields 0 to 3. These place the butterfly 15 units right or
            // left of the camera's x at a random height within ±9.5, or on the top or bottom row
            // at y = ±9.5 with x within ±15 of the camera's, so the default branch is never reached.
            switch (Random.Range(0, 4))
            {
                case 0:
                    butterfly_obj.transform.position = new Vector3(_camera.position.x + 15, Random.Range(-9.5f, 9.5f), 0);
                    break;
                case 1:
                    butterfly_obj.transform.position = new Vector3(_camera.position.x - 15, Random.Range(-9.5f, 9.5f), 0);
                    break;
                case 2:
                    butterfly_obj.transform.position = new Vector3(_camera.position.x + Random.Range(-15f, 15f), 9.5f, 0);
                    break;
                case 3:
                    butterfly_obj.transform.position = new Vector3(_camera.position.x + Random.Range(-15f, 15f), -9.5f, 0);
                    break;
                default:
                    break;
            }
        }
    }
}
