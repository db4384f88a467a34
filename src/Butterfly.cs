/*
 * Flies a sprite along random waypoints near the camera, then off the top, and destroys itself at
 * the end. Start builds the list, Update lerps along the first two points and rests between legs,
 * and InitPoint drops each reached point and times the next leg. Init must run before Start, which
 * reads the camera.
 */
using UnityEngine;
using System.Collections.Generic;

public class Butterfly : MonoBehaviour
{
    enum FacingDirection{
        UP = 270,
        DOWN = 90,
        LEFT = 180,
        RIGHT = 0,
    }

    [SerializeField]
    private float _speed;
    [SerializeField]
    private SpriteRenderer _leftWing;
    [SerializeField]
    private SpriteRenderer _rightWing;
    private List<Vector3> _points;

    float _restTime;
    Vector3 _startPoint;
    float startTime;
    float journeyLength;

    Transform _camera;

    /// <summary>
    /// Must be called before Start; a null wing keeps the sprites already set on both wings.
    /// </summary>
    public void Init(ref Transform camera, Sprite wing = null){
        _camera = camera;
        if(wing != null)
		{
            _leftWing.sprite = wing;
            _rightWing.sprite = wing;
        }
	}

    void Start(){
        _points = new List<Vector3>();
        _points.Add(new Vector3(Vector3.zero.x, Vector3.zero.y, 0));
        _points.Add(transform.position);

        // The bound is drawn again at each check as 3 or 4 (the int max is exclusive), so three or
        // four random points are added.
        for (int i=0; i < Random.Range(3, 5); ++i){
            _points.Add(new Vector3(_camera.position.x + Random.Range(-9.5f, 9.5f), Random.Range(-7, 6), 0));
        }

        _points.Add(new Vector3(_camera.position.x + Random.Range(-14f, 14f), 8.5f, 0));

        // Drops the zero placeholder, so the first leg starts at the spawn position.
        InitPoint();
    }

    void Update()
    {
        float distCovered = (Time.time - startTime) * _speed;
        float fracJourney = distCovered / journeyLength;

        if (_points.Count < 2){
            Destroy(gameObject);
            return;
        }

        if(fracJourney >= 1){
            _restTime -= Time.deltaTime;
            if (_restTime < 0)
                InitPoint();
            return;
        }
        
        transform.position = Vector3.Lerp(_points[0], _points[1], fracJourney);
        transform.rotation = Quaternion.Slerp(transform.rotation, FaceObject(new Vector2(_points[0].x, _points[0].y), new Vector2(_points[1].x, _points[1].y), FacingDirection.DOWN), Time.deltaTime * 8);
    }

    void InitPoint(){
        _points.RemoveAt(0);

        if(_points.Count > 1){
            _restTime = Random.Range(1, 2.5f);

            startTime = Time.time;
            journeyLength = Vector3.Distance(_points[0], _points[1]);
        }
    }
    
    private static Quaternion FaceObject(Vector2 startingPosition, Vector2 targetPosition, FacingDirection facing){
        Vector2 direction = targetPosition - startingPosition;
        // Example: travel to the right gives atan2 of 0°, minus 90 for DOWN, so the target is a
        // rotation of −90° about z.
        return Quaternion.AngleAxis(Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - (int)facing, Vector3.forward);
    }
}
