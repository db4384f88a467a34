/*
 * Makes the object hover within a small box around where it started, moving to random points and
 * pausing at each.
 */
using System;
using Random = UnityEngine.Random;
using UnityEngine;
using Color = UnityEngine.Color;

public class Dragonfly : MonoBehaviour{
    [SerializeField] private float _minX = -0.2f, _maxX = 0.2f, _minY = -0.2f, _maxY = 0.2f, _moveSpeed = 0.2f, _restTime = 0.2f;

    private Vector3 _pos = Vector3.zero, _startPos;
    private float _tChange;
    
    void Start(){
        _startPos = transform.position;
        
        // The serialized bounds are offsets; for example a start x of 3 with -0.2 to 0.2 becomes
        // 2.8 to 3.2.
        _minX += _startPos.x;
        _maxX += _startPos.x;
        _minY += _startPos.y;
        _maxY += _startPos.y;
        
        Move();
    }

    /// <summary>
    /// Flies to the target at _moveSpeed, rests there for _restTime, then picks the next one.
    /// </summary>
    void Update(){
        var target = new Vector3(_pos.x, _pos.y, transform.position.z);
        transform.position = Vector3.MoveTowards(transform.position, target, _moveSpeed * Time.deltaTime);
        // MoveTowards returns the target itself once it is within one step, so this test ends the
        // flight.
        if (transform.position != target) return;

        _tChange += Time.deltaTime;
        if (_tChange < _restTime) return;

        _tChange = 0;
        Move();
    }

    /// <summary>
    /// Only picks the next target; Update does the moving.
    /// </summary>
    void Move(){
        _pos.x = Random.Range(_minX, _maxX);
        _pos.y = Random.Range(_minY, _maxY);
    }
}
