/*
 * Clicking this object shows a rewarded video ad. Only a finished view grants the XP still missing
 * for the next level, refreshes the bar and returns to the main menu; skipped or failed views only
 * log.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using Levels;

public class LevelUp : MonoBehaviour
{
    void Start()
    {
        Advertisement.Initialize("YOUR_GAME_ID");
    }

    void OnMouseDown()
    {
        var options = new ShowOptions { resultCallback = HandleShowResult };
        Advertisement.Show("rewardedVideo",options);
    }

    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                LevelManager level = LevelManager.Instance;
                // Adding exactly the remaining gap reaches the threshold, so AddXp levels up
                // unless the level cap is reached; for example, 250 XP of 300 adds 50.
                level.AddXp(level.xpToNextLevel - level.currentXp);
                level.UpdateXpBar();
                // Loading the main menu fires LevelManager's sceneLoaded handler, which shows "Lvl
                // Up!" when AddXp set its flag.
                SceneManager.LoadScene("Main Menu");
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }
}
