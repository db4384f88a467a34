/*
 * Draws a line that follows the mouse while drawing is on, with a circle that trails the line and
 * particle effects left along the path. Go starts drawing and hides the cursor. Each frame, Update
 * adds a point only when it is far enough from the last point and from earlier points. A trigger
 * hit stops the line and turns it red, and Stop clears everything and shows the cursor. The
 * effects list is static, so all instances share it.
 */
using Gameplay;
using System.Collections.Generic;
using UnityEngine;

namespace Gameplay
{
    [RequireComponent(typeof(LineRenderer))]
    public class Drawing : MonoBehaviour
    {
        /// <summary>
        /// Освещающий круг, который будет следовать за линией
        /// </summary>
        public Transform Circle;
        public GameObject MagicFxPrefab;
        public float MinMag = 0.05f;

        /// <summary>
        /// Room for 100 points plus two.
        /// </summary>
        private readonly List<Vector3> _positionsList = new List<Vector3>(100 + 2);
        private LineRenderer _lineRenderer;
        /// <summary>
        /// Static, so every Drawing instance adds to and clears this one list.
        /// </summary>
        private static List<GameObject> _fxList = new List<GameObject>();
        private bool _working;
        private int _index;
        private Vector3 _rawPosition;
        private Vector3 _startCirclePosition;
        private Color _startColor;

        private Camera _camera;



        // Use this for initialization
        void Start()
        {

            _lineRenderer = gameObject.GetComponent<LineRenderer>();
            _lineRenderer.material = new Material(Shader.Find("Sprites/Default"));
            _lineRenderer.sortingLayerName = "Default";
            _lineRenderer.sortingOrder = 2;
            _startColor = _lineRenderer.startColor;
            _startCirclePosition = Circle.position;

            _camera = GameManager.Inventory.inventoryCamera;
            GameManager.PlayUISound(UISound.DrawingActive);
        }

        // Update is called once per frame
        void Update()
        {

            if (!_working) return;

            // Stops adding points after 100 accepted points.
            if (_index >= 100)
            {
                return;
            }

            Vector3 position = _camera.ScreenToWorldPoint(Input.mousePosition);
            position = new Vector3(position.x, position.y, 0);

            if (_index > 0)
            {
                // MinMag is compared with a squared distance, so with 0.05 the minimum step is
                // about 0.224 units.
                if ((position - _positionsList[_index - 1]).sqrMagnitude > MinMag &&
                    CheckAllMagnitudes(position))
                {
                    // Each point is inserted three times at _index, but _index only rises by one.
                    // The first _index entries hold the points in order, and the extra copies pile
                    // up after them. For example, p0 then p1 gives [p0,p1,p1,p1,p0,p0].
                    _positionsList.Insert(_index, position);
                    _positionsList.Insert(_index + 1, position);
                    _positionsList.Insert(_index + 2, position);

                    _lineRenderer.positionCount = _positionsList.Count;

                    _lineRenderer.SetPositions(_positionsList.ToArray());
                    // _rawPosition still holds the previous point at this step, so the circle
                    // stays one point behind the line.
                    Circle.GetComponent<Rigidbody2D>().MovePosition(_rawPosition);

                    // Spawns an effect on every fourth accepted point.
                    if (_index % 4 == 0)
                    {
                        GameObject magicObj = Instantiate(MagicFxPrefab);
                        magicObj.transform.position = position;
                        _fxList.Add(magicObj);
                    }

                    _rawPosition = position;
                    _index++;
                }
            }
            else
            {
                _positionsList.Insert(_index, position);
                _positionsList.Insert(_index + 1, position);
                _positionsList.Insert(_index + 2, position);

                _lineRenderer.positionCount = _positionsList.Count;

                _lineRenderer.SetPositions(_positionsList.ToArray());
                GameObject magicNewObj = Instantiate(MagicFxPrefab);
                magicNewObj.transform.position = position;
                _fxList.Add(magicNewObj);

                _rawPosition = position;
                _index++;
            }

        }

        public void Go()
        {
            _working = true;

            foreach (GameObject item in _fxList)
            {
                Destroy(item);
            }

            // Replaces the list because its objects were destroyed above.
            _fxList = new List<GameObject>();

            VisibleCursor(false);
        }

        public void Stop()
        {
            _working = false;

            _index = 0;

            _positionsList.Clear();
            _lineRenderer.positionCount = 0;

            foreach (GameObject item in _fxList)
            {
                // The effects are only stopped here. They stay in the list until the next Go
                // destroys them.
                item.GetComponent<ParticleSystem>().Stop();
            }

            Circle.position = _startCirclePosition;
            _lineRenderer.startColor = _startColor;
            _lineRenderer.endColor = _startColor;

            VisibleCursor(true);
        }

        private void VisibleCursor(bool isVisible)
        {
            Cursor.visible = isVisible;
        }

        /// <summary>
        /// Any trigger contact freezes the line and turns it red. It does not clear the points;
        /// Stop does that.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D collision)
        {

            _working = false;

            _lineRenderer.startColor = Color.red;
            _lineRenderer.endColor = Color.red;

            GameManager.PlayUISound(UISound.DrawingWrong);
        }

        /// <summary>
        /// Starts at i = 2 so the point just added is skipped. With MinMag 0.05, a new point within
        /// 0.5 units of any earlier point is rejected, because 0.05 × 5 = 0.25 squared distance.
        /// </summary>
        private bool CheckAllMagnitudes(Vector3 point)
        {
            for (int i = 2; i <= _index; i++)
            {
                if ((point - _positionsList[_index - i]).sqrMagnitude < MinMag * 5) return false;
            }

            return true;
        }

        private void OnDisable()
        {
            GameManager.PlayUISound(UISound.DrawingComplete);
        }
    }
}
