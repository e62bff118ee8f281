/*
 * Gives each bumper a random health from 1 to 8, shows it as text and colors the sprite by health
 * modulo 8. ReduceHealth subtracts damage and recolors. At zero or below it hides the sprite,
 * collider and text, shows an explosion child, adds one to the score tab and destroys the object
 * half a second later. The subclass reuses Deactivate, UpdateColor and the protected fields.
 */
using UnityEngine;

public class Bumper : MonoBehaviour
{
    public int Health { get; set; }

    Color color;

    [SerializeField] GameObject healthUI;
    [SerializeField] protected GameObject explosion;
    protected ScoreTab scoreTab;
    protected TextMesh healthText;

    int minHealth = 1;
    int maxHealth = 8;

    Color blue;
    Color red;
    Color green;
    Color yellow;
    Color magenta;
    Color cyan;
    Color orange;
    Color purple;

    Color currColor;

    protected void Awake()
    {
        // SetHealth runs before InitializeColors, so the UpdateColor inside its ReduceHealth(0)
        // call sees default-valued colors; the UpdateColor call below, after the colors are set,
        // applies the real one.
        SetHealth();
        InitializeColors();
        UpdateColor();
        scoreTab = GameObject.Find("Score Tab").GetComponent<ScoreTab>();
        // This overwrites the inspector value, so the explosion must sit at child index 2.
        explosion = transform.GetChild(2).gameObject;
    }

    void SetHealth()
    {
        int cl = Levels.LevelManager.Instance.CurrentLevel;
        // The int overload excludes the max, so +1 gives an inclusive range of 1 to 8.
        Health = Random.Range(minHealth, maxHealth+1);
        healthText = healthUI.GetComponent<TextMesh>();
        healthText.text = Health.ToString();
        ReduceHealth(0);
    }

    void InitializeColors()
    {
        blue = Color.blue;
        red = Color.red;
        green = Color.green;
        yellow = Color.yellow;
        magenta = Color.magenta;
        cyan = Color.cyan;
        orange = new Color(1, 0.75f, 0);
        purple = new Color(0.5f, 0, 0.85f);
        currColor = Color.white;
    }

    public virtual void ReduceHealth(int power)
    {
        // Damage is not clamped, so a single ReduceHealth(99) from an invincible paddle ends any
        // bumper at once.
        Health -= power;
        UpdateColor();
        if (Health <= 0)
        {
            Deactivate();
            scoreTab.Score++;
        }
        else
        {
            // The text only changes while the bumper is alive; at death the text object is hidden
            // instead.
            healthText.text = Health.ToString();
        }
    }

    protected void Deactivate()
    {
        GetComponent<SpriteRenderer>().enabled = false;
        GetComponent<CircleCollider2D>().enabled = false;
        healthText.gameObject.SetActive(false);
        explosion.SetActive(true);
        // The object stays alive for 0.5 seconds so the explosion can show before ClearExplosion
        // destroys it.
        Invoke("ClearExplosion", 0.5f);
    }

    protected void UpdateColor()
    {
        // Health 8 maps to red through the 0 case, and health 9 wraps to magenta. A negative
        // health gives a negative remainder, matches no case and keeps the previous color.
        if (Health % 8 == 1)
        {
            currColor = magenta;
        }
        else if (Health % 8 == 2)
        {
            currColor = purple;
        }
        else if (Health % 8 == 3)
        {
            currColor = blue;
        }
        else if (Health % 8 == 4)
        {
            currColor = cyan;
        }
        else if (Health % 8 == 5)
        {
            currColor = green;
        }
        else if (Health % 8 == 6)
        {
            currColor = yellow;
        }
        else if (Health % 8 == 7)
        {
            currColor = orange;
        }
        else if (Health % 8 == 0)
        {
            currColor = red;
        }

        GetComponent<SpriteRenderer>().color = currColor;
    }

    protected void ClearExplosion()
    {
        Destroy(gameObject);
    }
}
