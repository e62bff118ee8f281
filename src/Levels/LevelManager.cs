/*
 * Keeps player experience and level across scenes in one persistent instance and saves every value
 * to PlayerPrefs. Thresholds are cumulative: xpToNextLevel grows by the table's interval at each
 * new level, and currentXp is not reset on level up. AddXp and LevelUp call each other, so one
 * large gain can climb several levels. UpdateXpBar turns the progress within the current interval
 * into the width of the "Experience" bar.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

namespace Levels
{
    public class LevelManager : MonoBehaviour
    {
        /// <summary>
        /// Backs Instance; the first LevelManager to wake claims it, and later copies destroy their
        /// object.
        /// </summary>
        private static LevelManager instance;
        
        public int currentXp;
        int xpThisLevel;
        public int xpToNextLevel;
        int currentInterval;
        public int currentLevel = 1;

        GameObject paddle;
        bool levelUp;

        public const int MAX_LEVEL = 10;
        /// <summary>
        /// Maps each level to the XP interval needed to finish it. LevelUp looks up the level it
        /// moves to, so a key must exist for every level up to MAX_LEVEL.
        /// </summary>
        public static Dictionary<int, int> xpScaling = new Dictionary<int, int>()
        {
            {1, 100},
            {2, 200},
            {3, 300},
            {4, 400},
            {5, 500},
            {6, 600},
            {7, 700},
            {8, 800},
            {9, 900},
            {MAX_LEVEL, 1000}, //lvl 10, 1000.. 
            { 11, 1100},
            { 12, 1200},
            { 13, 1300},
            { 14, 1400},
            { 15, 1500},
            { 16, 1600},
            { 17, 1700},
            { 18, 1800},
            { 19, 1900},
            { 20, 2000},
            { 21, 2100},
            { 22, 2200},
            { 23, 2300},
            { 24, 2400},
            { 25, 2500},
        };

        public static LevelManager Instance
        {
            get { return instance; }
        }

        public int CurrentLevel
        {
            get { return currentLevel; }
        }

        void Awake()
        {
            DontDestroyOnLoad(this); //save between scenes

            if (instance != null && instance != this)
            {
                Destroy(gameObject);
            }
            else
            {
                instance = this;
            }
        }

        void Start()
        {
            SceneManager.sceneLoaded += SceneLoaded;
            // Start assumes level 1 until saved values replace it, so a new player begins with an
            // interval and threshold of 100.
            currentInterval = xpScaling[currentLevel];
            xpToNextLevel = currentInterval; //100
            
            if (PlayerPrefs.HasKey("currentXp"))
            {
                LoadPlayerPrefs();
                UpdateXpBar();
            }

            if (currentLevel >= MAX_LEVEL)
            {
                // At the cap, XP is pinned to the threshold so the bar shows full; for example, at
                // level 10 the threshold is 5500 and XP shows 5500.
                currentXp = xpToNextLevel;
            }
            UpdateXpBar();
        }

        public void AddXp(int xp)
        {
            currentXp += xp;
            // Progress is saved before the level-up check, and LevelUp saves again after raising
            // the threshold.
            SavePlayerPrefs();

            // The cap check keeps LevelUp from looking past MAX_LEVEL, so later gains only add XP.
            if (currentXp >= xpToNextLevel && CurrentLevel < MAX_LEVEL)
            {
                LevelUp();
                // The flag is set after LevelUp returns because the nested AddXp(0) inside it
                // clears the flag when no further level follows.
                levelUp = true;
            }
            else
            {
                levelUp = false;
            }
        }

        void LevelUp()
        {
            currentLevel++;
            // E.g. going to level 2: the interval goes from 100 to 200 and the threshold from 100
            // to 300.
            currentInterval = xpScaling[currentLevel];
            xpToNextLevel += currentInterval;
            SavePlayerPrefs();
            // Re-checks with no new XP so leftover XP can cross the new threshold too; for
            // example, 700 XP at level 1 climbs to level 4, whose threshold is 1000.
            AddXp(0);
        }

        void SavePlayerPrefs()
        {
            PlayerPrefs.SetInt("currentXp", currentXp);
            PlayerPrefs.SetInt("xpToNextLevel", xpToNextLevel);
            PlayerPrefs.SetInt("xpThisLevel", xpThisLevel);
            PlayerPrefs.SetInt("currentLevel", currentLevel);
            PlayerPrefs.SetInt("currentInterval", currentInterval);
        }

        void LoadPlayerPrefs()
        {
            currentXp = PlayerPrefs.GetInt("currentXp");
            xpToNextLevel = PlayerPrefs.GetInt("xpToNextLevel");
            xpThisLevel = PlayerPrefs.GetInt("xpThisLevel");
            currentLevel = PlayerPrefs.GetInt("currentLevel");
            currentInterval = PlayerPrefs.GetInt("currentInterval");
        }

        void SceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // UpdateXpBar finds "Experience" and "Level" by name, so it runs only when one of
            // these scenes loads.
            if (scene.name == "Main Menu" || scene.name == "Prestige")
            {
                if (currentLevel >= MAX_LEVEL)
                {
                    currentXp = xpToNextLevel;
                }
                UpdateXpBar();
            }

            if (levelUp && scene.name == "Main Menu")
            {
                // Consuming the flag here means "Lvl Up!" shows only on the first main menu load
                // after a level up.
                levelUp = false;
                GameObject.Find("Tap").GetComponent<Text>().text = "Lvl Up!";
            }
            else if (scene.name == "Main Menu")
            {
                GameObject.Find("Tap").GetComponent<Text>().text = "Tap to start";
            }
        }

        public void UpdateXpBar()
        {
            int remain = xpToNextLevel - currentXp;
            // XP already gained within this level, e.g. XP 200 with a threshold of 300 and an
            // interval of 200 gives 100, so the bar is half full.
            xpThisLevel = currentInterval - remain;
            float ratio = (float)xpThisLevel / (float)currentInterval;
            GameObject xpBar = GameObject.Find("Experience");
            // Only the x scale follows progress; the y scale stays at 0.7.
            xpBar.GetComponent<RectTransform>().localScale = new Vector3(ratio, 0.7f, 1);
            GameObject.Find("Level").GetComponent<Text>().text = "Lvl " + CurrentLevel;
        }

        public void ResetXpBar()
        {
            PlayerPrefs.DeleteKey("currentXp");
            PlayerPrefs.DeleteKey("xpToNextLevel");
            PlayerPrefs.DeleteKey("xpThisLevel");
            PlayerPrefs.DeleteKey("currentLevel");
            PlayerPrefs.DeleteKey("currentInterval");
            currentXp = 0;
            currentLevel = 1;
            // Returns to level 1's interval of 100, which matches a new player's start.
            currentInterval = xpScaling[currentLevel];
            xpToNextLevel = currentInterval;
            xpThisLevel = 0;

            UpdateXpBar();
        }
    }
}
