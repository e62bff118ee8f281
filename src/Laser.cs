/*
 * Moves as a projectile that deals 1 damage to bumpers. On a solid collision it destroys itself
 * after any damage. On a trigger contact it damages bumpers and only disappears at the object
 * named TopCollider, so it passes on through trigger bumpers.
 */
using UnityEngine;

public class Laser : MonoBehaviour
{
    int maxDamage = 1;

    void Awake()
    {
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        if (col.gameObject.tag == "Bumper")
        {
            // With maxDamage at 1, this range can only return 1.
            col.gameObject.GetComponent<Bumper>().ReduceHealth(Random.Range(1, maxDamage + 1));
        }

        Destroy(gameObject);
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.tag == "Bumper")
        {
            col.gameObject.GetComponent<Bumper>().ReduceHealth(Random.Range(1, maxDamage + 1));
        }
        else if (col.gameObject.name == "TopCollider")
        {
            Destroy(this.gameObject);
        }
    }
}
