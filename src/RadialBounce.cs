/*
 * When a ball collides, keeps its direction but resets its speed to the current speed of the
 * paddle on the object named "Middle".
 */
using UnityEngine;

public class RadialBounce : MonoBehaviour
{
    DirectionalPaddle paddle;

    void Awake()
    {
        paddle = GameObject.Find("Middle").GetComponent<DirectionalPaddle>();
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        if (col.gameObject.tag == "Ball")
        {
            col.collider.attachedRigidbody.velocity = (col.collider.attachedRigidbody.velocity.normalized * paddle.speed);
        }
    }
}
