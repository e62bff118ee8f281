/*
 * Holds the paddle's speed and state flags that other scripts read. A ball entering its trigger is
 * sent away from a pivot child at the paddle's speed. A bumper either takes lethal damage while
 * the paddle is invincible or marks it dead. The side colliders set leftHit or rightHit. On wake
 * it shows the skin matching the stored "Selected" slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class DirectionalPaddle : MonoBehaviour
{
    public float speed;
    public float maxSpeed;

    public bool dead;
    public bool invincible;
    public bool leftHit;
    public bool rightHit;

    void Awake()
    {
        maxSpeed = 10f;
        LoadSkin();
    }

    void LoadSkin()
    {
        if (!PlayerPrefs.HasKey("Selected"))
        {
            // With no saved selection, the first skin under the second child is shown.
            transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
        }
        else
        {
            for (int i = 1; i < Prestige.MAX_PADDLES; i++)
            {
                if (System.Convert.ToInt32(PlayerPrefs.GetString("Selected")) == i)
                {
                    // Slot names are 1-based while skin children are 0-based, so slot "3"
                    // activates skin child 2.
                    transform.GetChild(1).GetChild(i - 1).gameObject.SetActive(true);
                }
            }
        }
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag == "Ball")
        {
            Transform pivot = transform.GetChild(0);
            var dir = col.transform.position - pivot.position;
            col.attachedRigidbody.velocity = Vector2.zero;

            if (col.attachedRigidbody.velocity == Vector2.zero)
            {
                // The direction runs from the pivot to the ball, so the contact point sets the
                // bounce angle; for example, a ball directly above the pivot goes straight up.
                col.attachedRigidbody.velocity = ((Vector2)dir).normalized * speed;
            }
        }
        else if (col.tag == "Bumper")
        {
            if (invincible)
            {
                col.transform.GetComponent<Bumper>().ReduceHealth(99);
            }
            else
            {
                dead = true;
            }
        }
        else if (col.name == "LeftCollider")
        {
            leftHit = true;
        }
        else if (col.name == "RightCollider")
        {
            rightHit = true;
        }
    }

    void OnTriggerExit2D(Collider2D col)
    {
        // Leaving either side collider clears both flags.
        if (col.name == "LeftCollider" || col.name == "RightCollider")
        {
            leftHit = false;
            rightHit = false;
        }
    }
}
