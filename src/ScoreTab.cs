/*
 * Holds and shows the score, the saved best score and a multiplier. Each frame, Update sets the
 * multiplier to the number of Ball-tagged objects. Any assignment to Score adds the current
 * multiplier and ignores the assigned value.
 */
using UnityEngine;

public class ScoreTab : MonoBehaviour {

    [SerializeField] private TextMesh scoreText;
    [SerializeField] private TextMesh bestScoreText;
    [SerializeField] private TextMesh multiplierText;

    private int score;
    
    public int bestScore;

    private int multiplier;

    // Use this for initialization
    void Awake () {
        bestScore = PlayerPrefs.GetInt("Best");
        bestScoreText.text = bestScore.ToString();
        multiplier = 1;
        Multiplier = multiplier;
	}

    public int Score
    {
        get
        {
            return score;
        }
        set
        {
            // With three balls in play, each Score write adds 3.
            score += multiplier; 
            scoreText.text = score.ToString();
        }
    }

    public void SetBest()
    {
        bestScoreText.text = bestScore.ToString();
    }

    public int Multiplier
    {
        get
        {
            return multiplier;
        }
        set
        {
            multiplier = value;
            multiplierText.text = multiplier.ToString();
        }
    }
	
	// Update is called once per frame
	void Update () {

        GameObject[] balls = GameObject.FindGameObjectsWithTag("Ball");
        Multiplier = balls.Length;

	}
}
