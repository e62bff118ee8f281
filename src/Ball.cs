/*
 * Drives one ball. A ball marked first waits for a click and, 0.2 seconds later, detaches from its
 * parent and launches diagonally. Other balls start in a random direction at the paddle's speed.
 * Touching anything not tagged Boundary hides the fast-forward control, and hitting a bumper deals
 * random damage.
 */
using UnityEngine;

public class Ball : MonoBehaviour
{
    [SerializeField] private float speed;
    [SerializeField] private float gravityScale;
    [SerializeField] private bool first;
    GameObject fastForward;

    int maxDamage = 1;
    int minDamage = 1;

    Rigidbody2D rbody;

    private bool start;

    void Awake()
    {
        // The fast-forward control must be the fifth child of the object named "Score Tab"; it
        // starts hidden.
        fastForward = GameObject.Find("Score Tab").transform.GetChild(4).gameObject;
        fastForward.SetActive(false);
    }

    // Start is called before the first frame update
    void Start()
    {
        rbody = GetComponent<Rigidbody2D>();

        if (!first)
        {
            RandomDirection();
        }    
    }

    // Update is called once per frame
    void Update()
    {
        if (first && Input.GetMouseButtonDown(0))
        {
            first = false;
            // Clearing first stops later clicks from launching again, and Invoke calls PlayBall by
            // name after the delay.
            Invoke("PlayBall", 0.2f);
        }
        
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        if (col.gameObject.tag != "Boundary")
        {
            fastForward.SetActive(false);
        }

        if (col.gameObject.tag == "Bumper")
        {
            // The int overload of Random.Range excludes its upper bound, so +1 makes maxDamage
            // reachable; with both bounds at 1 the damage is always 1.
            col.gameObject.GetComponent<Bumper>().ReduceHealth(Random.Range(minDamage, maxDamage+1));
        }
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.tag != "Boundary")
        {
            fastForward.SetActive(false);
        }
    }

    void PlayBall()
    {
        transform.parent = null;
        // Vector2.one has length √2, so with a paddle speed of 7 the launch velocity is (5, 5),
        // about 7.07 units per second, up and to the right.
        rbody.velocity = Vector2.one * (GameObject.Find("Middle").GetComponent<DirectionalPaddle>().speed - 2);
        start = true;
    }

    void RandomDirection()
    {
        // Normalizing makes the speed equal the paddle's speed whatever direction is drawn, unless
        // both draws are zero, which normalizes to a zero vector.
        rbody.velocity = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f)).normalized * GameObject.Find("Middle").GetComponent<DirectionalPaddle>().speed;
    }
}
