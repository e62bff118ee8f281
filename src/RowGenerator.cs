/*
 * Runs the game board: it spawns rows of bumpers, slides them down, raises the difficulty,
 * switches on a timed powered-up mode when several balls are in play, and ends the session. Update
 * removes rows that have no bumper left, and it restarts the GenerateRow coroutine when no rows
 * remain. Each GenerateRow pass spawns a row, gathers every tagged row under the grid object,
 * eases the grid down by yOffset over currentDelay seconds, detaches the rows and starts itself
 * again. Ball, row and laser counts come from a fresh tag search each time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Levels;

public class RowGenerator : MonoBehaviour
{
	//What we get when we instantiate a Row.
    [SerializeField] private GameObject gridRow;
	//What we get when we instantiate Bumper
    [SerializeField] private GameObject Bumper;
    [SerializeField] private GameObject BumperStar;

    //The time between Generating Rows
    [SerializeField] private float delay;

    [SerializeField] private int maxRows =5;

    /// <summary>
    /// Distance the grid travels downward in one GenerateRow pass.
    /// </summary>
    [SerializeField] private float yOffset;

    [SerializeField] private DirectionalPaddle paddle;

    [SerializeField] private ScoreTab scoreTab;

    private float sessionStart;
    /// <summary>
    /// Holds the session length in seconds (Time.time minus sessionStart), not a point in time.
    /// </summary>
    private float sessionEnd;

    /// <summary>
    /// Seconds one slide takes; it equals delay normally and 1 during powered mode.
    /// </summary>
    private float currentDelay;

    private GameObject grid;

	/// <summary>
	/// Captured at Start; ParentToGrid snaps the grid back here before every pass.
	/// </summary>
	private Vector3 gridStartPos;

    //The number of levels to generate under kickedUpMode
    private int kickedUpRowsToGenerate;
    //The number of levels that have been generated in kickedUpMode
    private int kickedUpRowsGenerated;

    /// <summary>
    /// True while powered mode is active; it stops KickItUp from starting the mode again.
    /// </summary>
    private bool kickItUpANotch;

    private void Start()
    {
        Advertisement.Initialize("YOUR_GAME_ID");
        Application.targetFrameRate = 60; //SET TO 60 FOR BUILD OR DEV TIME

        // An empty object used only as a moving parent for rows.
        grid = new GameObject();
        grid.name = "Grid";
		gridStartPos = grid.transform.position;
		currentDelay = delay;
        sessionStart = Time.time;
    }

    private void Update()
    {
        // Rows with no bumper left are removed. rows was fetched before Destroy, so generation
        // restarts the frame after the last row goes.
        GameObject[] rows = GameObject.FindGameObjectsWithTag("GridRow");

		//Destroy Empty Rows;
		for(int i = 0; i < rows.Length; i++){
			if(rows[i].transform.GetComponentInChildren<Bumper>() == null){
				Destroy(rows[i].gameObject);
			}
		}

        if (rows.Length == 0)
        {
			// Stopping by name before starting keeps two GenerateRow chains from moving the grid
			// at the same time.
			StopCoroutine("GenerateRow");
			StartCoroutine("GenerateRow");
        }

        // The best-score display follows the live score once it reaches the saved best; it is
        // written to PlayerPrefs only in EndGame.
        if (scoreTab.Score >= scoreTab.bestScore)
        {
            scoreTab.bestScore = scoreTab.Score;
            scoreTab.SetBest();
        }

        // BallsInPlay is a tag count, so the session ends on the first frame with no Ball-tagged
        // object.
        if (BallsInPlay == 0 || paddle.dead)
        {
            EndGame();
        }
    }

    //Creates Jagged Rows of Bumpers and shifts the grid at set intervals.
    private IEnumerator GenerateRow()
    {
        if (BallsInPlay > 1 && !kickItUpANotch)
        {
            KickItUp();
        }

        // KickItUp sets the count to 0, so with 3 balls it reads 1, 2, then 3 on the third pass,
        // which calls KickItDown. Outside the mode the count is already past its target, so the
        // equality does not fire again.
        kickedUpRowsGenerated += 1;

        if (kickedUpRowsGenerated == kickedUpRowsToGenerate)
        {
            KickItDown();
        }

        CreateRow();
        ParentToGrid();

        // This runs before the slide, so a shortened delay already applies to this pass.
        ScaleDifficulty();

        Vector3 finalPos = grid.transform.position + Vector3.down * yOffset;

        float elapsedTime = 0.0f;

        // Continue to move our object as long as the elapsed time is
        // less than the duration set.
        while (elapsedTime < currentDelay)
        {
            // Move the object over time.
            grid.transform.position = Vector3.Lerp(grid.transform.position, finalPos, (elapsedTime / currentDelay));

            // Add to the elapsed time variable. 
            elapsedTime += Time.deltaTime;

            // Limit Work Updates
            yield return new WaitForEndOfFrame();
        }

        // Detach all of our children. 
        grid.transform.DetachChildren();


        StartCoroutine("GenerateRow");
    }

	//Create a line of Bumpers 
	private void CreateRow(){ 
		GameObject row = Instantiate(gridRow, transform.position, transform.rotation);

		// The result includes the row's own transform at index 0, so the loop starts at 1 to fill
		// only the slots.
		Transform[] children = row.GetComponentsInChildren<Transform>();


		for(int i = 1; i < children.Length; i ++){
            // Range excludes its maximum: half the slots stay empty, and a filled slot is a star 1
            // time in 5, giving 10% stars and 40% plain bumpers.
            int randomizer = UnityEngine.Random.Range(0, 2);

            if (randomizer > 0)
            {
                randomizer = UnityEngine.Random.Range(0, 5);

                GameObject cluster = null;

                if (randomizer == 0)
                {
                    cluster = Instantiate(BumperStar, children[i].position, children[i].rotation);
                }
                else
                {
                    cluster = Instantiate(Bumper, children[i].position, children[i].rotation);
                }

                cluster.transform.SetParent(children[i]);

                // Zeroing the anchored position centres the cluster on its slot; both prefabs need
                // a RectTransform.
                cluster.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            }
			
		}
	}

    private void ParentToGrid()
    {
        // SetParent keeps world positions, so resetting the grid first does not move the rows.
        grid.transform.position = gridStartPos;

        GameObject[] rows = GameObject.FindGameObjectsWithTag("GridRow");

        foreach(GameObject row in rows)
        {
            row.transform.SetParent(grid.transform);
        }
    }

    private int BallsInPlay
    {
        get
        {
            GameObject[] balls = GameObject.FindGameObjectsWithTag("Ball");
            return balls.Length;
        }
    }

    private int RowsInPlay
    {
        get
        {
            GameObject[] rows = GameObject.FindGameObjectsWithTag("GridRow");
            return rows.Length;
        }
    }

    private void ScaleDifficulty()
    {
        float addSpeed = .2f;
        float subDelay = .5f;

        // Both changes stop once currentDelay is 5 or less; for example, 8 reaches 5.0 after 6
        // rows.
        if (paddle.speed < paddle.maxSpeed && currentDelay > 5)
        {
            paddle.speed += addSpeed;
        }

        if (currentDelay > 5)
        {
            currentDelay -= subDelay;
            // delay drops together with currentDelay, so KickItDown restores the shortened value.
            delay -= subDelay;
        }

        
    }

    private void KickItUp()
    {
        if (!kickItUpANotch)
        {
            currentDelay = 1;
            kickedUpRowsGenerated = 0;
            // The mode lasts as many passes as there were balls when it started.
            kickedUpRowsToGenerate = BallsInPlay;
            kickItUpANotch = true;
            paddle.invincible = true;

            paddle.transform.GetChild(2).gameObject.SetActive(true);
            paddle.GetComponent<FireLasers>().enabled = true;

            float x = paddle.transform.localScale.x;
            // Widens the paddle by 25%; CancelSuper divides the same factor back out.
            paddle.transform.localScale = new Vector2(x * 1.25f, paddle.transform.localScale.y);
        }
    }

    private void KickItDown()
    {
        currentDelay = delay;
        kickItUpANotch = false;



        LevelManager lm = LevelManager.Instance;
        int n = lm.CurrentLevel;

        // CancelSuper runs one second later, so the power-up lingers briefly.
        Invoke("CancelSuper", 1f);
    }

    private void CancelSuper()
    {
        //Cancel Kick By Shrinking
        
        float x = paddle.transform.localScale.x;
        paddle.transform.localScale = new Vector2(x / 1.25f, paddle.transform.localScale.y);

        // The shrink always happens, but invincibility and lasers switch off only if no new
        // powered mode began during that second.
        if (!kickItUpANotch)
        {
            
            paddle.invincible = false;

            paddle.transform.GetChild(2).gameObject.SetActive(false);
            paddle.GetComponent<FireLasers>().enabled = false;

            // Lasers still in flight are removed two seconds later.
            Invoke("ClearLasers", 2f);
        }
    }

    private void UploadToAnalytics(){
		string eventName = "gameOver";

		IDictionary<string, object> eventData = new Dictionary<string, object>();
		// EndGame sets sessionEnd just before this call.
		eventData.Add ("Time", sessionEnd);
		eventData.Add ("score", scoreTab.Score);

		Analytics.CustomEvent(eventName, eventData);
	}

    private void ClearLasers()
    {
        GameObject[] lasers = GameObject.FindGameObjectsWithTag("Laser");

        foreach (GameObject laser in lasers)
        {
            Destroy(laser);
        }
    }

    private void EndGame(){

        PlayerPrefs.SetInt("Last", scoreTab.Score);

        // Update has already raised bestScore to the score once it was reached, so this holds for
        // any run that matched or beat the saved best.
        if(scoreTab.Score >= scoreTab.bestScore){
            PlayerPrefs.SetInt("Best", scoreTab.Score);
        }

		sessionEnd = Time.time - sessionStart;

        // The cast truncates; 60.4 seconds with a score of 40 gives 160.
        int xp = (int)(sessionEnd * 2 + scoreTab.Score);

        // No experience is added once the level reaches MAX_LEVEL.
        if(LevelManager.Instance.CurrentLevel < LevelManager.MAX_LEVEL){
            LevelManager.Instance.AddXp(xp);
        }
        UploadToAnalytics();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Main Menu");
    }
}
