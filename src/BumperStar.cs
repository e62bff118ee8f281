/*
 * Acts as a bumper that, when destroyed, spawns extra balls at its position and also hides its
 * fourth child; otherwise it takes damage like a normal bumper.
 */
using UnityEngine;

public class BumperStar : Bumper
{
    [SerializeField] GameObject ball;
    int balls;

    new void Awake()
    {
        base.Awake();
    }

    public override void ReduceHealth(int power)
    {
        Health -= power;
        UpdateColor();
        if (Health <= 0)
        {
            BallBust();
            Deactivate();
            transform.GetChild(3).gameObject.SetActive(false);
            scoreTab.Score++;
        }
        else
        {
            healthText.text = Health.ToString();
        }
    }

    void BallBust()
    {
        // The int range excludes 3, so one or two balls are spawned.
        balls = UnityEngine.Random.Range(1, 3);
        for (int i = 0; i < balls; i++)
        {
            Instantiate(ball, transform.position, transform.rotation);
        }
    }
}
