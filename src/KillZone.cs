/*
 * Destroys any ball or grid row that enters this trigger and leaves everything else alone.
 */
using UnityEngine;

public class KillZone : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag == "Ball")
        {
            Destroy(col.gameObject);
        }
        else if (col.tag == "GridRow")
        {
            Destroy(col.gameObject);
        }
    }
}
