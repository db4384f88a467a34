/*
 * Turns weight changes into Rigidbody2D forces on a balance pan: a gain pushes it down and a loss
 * pushes it up, each by the difference times magCoeff; ResetWeight restores the start weight
 * without applying force.
 */
using UnityEngine;

public class Bowl : MonoBehaviour
{
    public float currentWeight;

    [SerializeField]
    float magCoeff;

    [SerializeField]
    float startWeight;

    Rigidbody2D rb2d;

    void Awake()
    {
        currentWeight = startWeight;
        rb2d = GetComponent<Rigidbody2D>();
    }

    public void ResetWeight()
    {
        currentWeight = startWeight;
    }

    public void ChangeWeight( float newWeight )
    {
        if( newWeight > currentWeight ) {
            // Example: going from weight 2 to 5 with magCoeff 10 adds a force of 30 downward.
            rb2d.AddForce( (newWeight - currentWeight) * magCoeff * Vector2.down );
        }
        else {
            rb2d.AddForce( (currentWeight - newWeight) * magCoeff * Vector2.up );
        }

        currentWeight = newWeight;
    }

    public void Stop()
    {
        rb2d.velocity = Vector2.zero;
    }
}
