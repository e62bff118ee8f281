/*
 * Runs the paddle selection screen. Each slot object is named by its number and has children for
 * the lock, border, skin and an unlocked marker. The selected slot's name, plus one empty-string
 * key per unlocked slot, is kept in PlayerPrefs, which DirectionalPaddle reads to choose the skin.
 * Clicking a locked slot at level MAX_PADDLES or higher unlocks it, resets all XP and selects it.
 * Clicking an unlocked slot selects it, and clicking anything that is not a slot returns to the
 * main menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Levels;

public class Prestige : MonoBehaviour
{
    public const int MAX_PADDLES = 10;

    void Start()
    {
        GameObject first = GameObject.Find("1");

        // On the first visit, slot 1 is marked unlocked and selected.
        if (!PlayerPrefs.HasKey("Selected"))
        {
            PlayerPrefs.SetString("1", string.Empty);
            SaveSelected(first);
        }
        LoadUnlocked();
        LoadSelected();
        RequirementText();
    }

    void RequirementText()
    {
        Text text = GameObject.Find("LevelDown").GetComponent<Text>();
        // Red shows that the level requirement is not met; the threshold is the paddle-count
        // constant, the same one SlotSelector checks.
        if(LevelManager.Instance.currentLevel < MAX_PADDLES)
        {
            text.color = Color.red;
        }
        else
        {
            text.color = Color.white;
        }
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (ClickSelect() != null && ClickSelect().tag == "Slot")
            {
                SlotSelector(ClickSelect());
            }
            else
            {
                SceneManager.LoadScene("Main Menu");
            }
        }

    }

    GameObject ClickSelect()
    {
        Vector2 positionOrigin = new Vector2(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y);
        // A zero-length ray in a zero direction returns the collider that contains the point under
        // the cursor.
        RaycastHit2D hit = Physics2D.Raycast(positionOrigin, Vector2.zero, 0f);
        if (hit) //ray hits something
        {
            return hit.transform.gameObject;
        }
        return null;
    }

    void SlotSelector(GameObject slot) //has slot; select/swap
    {
        GameObject locked = slot.transform.GetChild(0).gameObject;
        GameObject border = slot.transform.GetChild(1).gameObject;

        LevelManager level = LevelManager.Instance;
        // Unlocking spends progress: SaveUnlocked resets XP to level 1, so each further unlock
        // needs the level reached again.
        if (locked.activeSelf && level.CurrentLevel >= MAX_PADDLES) //can unlock next paddle
        {
            SaveUnlocked(slot);
            SaveSelected(slot);
        }
        else if(!locked.activeInHierarchy)
        {
            SaveSelected(slot);
        }
    }

    void ClearBorders()
    {
        GameObject[] borders = GameObject.FindGameObjectsWithTag("Border");
        foreach (GameObject border in borders)
        {
            border.SetActive(false);
        }
    }

    void SaveSelected(GameObject slot)
    {
        GameObject border = slot.transform.GetChild(1).gameObject;
        ClearBorders();
        border.SetActive(true);
        // The slot name becomes the skin index that DirectionalPaddle parses with Convert.ToInt32.
        PlayerPrefs.SetString("Selected", slot.name); //will be equal to slot number the player clicked
    }

    void LoadSelected()
    {
        GameObject[] borders = GameObject.FindGameObjectsWithTag("Border");
        string selected = PlayerPrefs.GetString("Selected");

        foreach (GameObject border in borders)
        {
            // Every border is hidden unless its parent slot is the saved selection.
            if (border.transform.parent.name != selected)
            {
                border.gameObject.SetActive(false);
            }
        }
    }

    void SaveUnlocked(GameObject slot)
    {
        GameObject locked = slot.transform.GetChild(0).gameObject;
        GameObject skin = slot.transform.GetChild(2).gameObject;
        GameObject unlocked = slot.transform.GetChild(3).gameObject;

        LevelManager level = LevelManager.Instance;
        level.ResetXpBar();
        // This runs after the reset, so the requirement label turns red at once.
        RequirementText();

        locked.SetActive(false);
        // The skin appears 0.3 seconds after the unlock.
        StartCoroutine("DelayUnlock", skin);
        unlocked.SetActive(true);

        // Only the key's existence matters, since LoadUnlocked checks HasKey for each slot number.
        PlayerPrefs.SetString(slot.name, string.Empty); //holds a blank value, key == slot number that the player unlocked
    }

    void LoadUnlocked()
    {
        // Checks slots "1" through MAX_PADDLES minus one, which is 1 to 9.
        for (int i = 1; i < MAX_PADDLES; i++)
        {
            if (PlayerPrefs.HasKey(i.ToString()))
            {
                // Hides the lock child and shows the skin child of each saved slot.
                GameObject.Find(i.ToString()).transform.GetChild(0).gameObject.SetActive(false);
                GameObject.Find(i.ToString()).transform.GetChild(2).gameObject.SetActive(true);
            }
        }
    }

    IEnumerator DelayUnlock(GameObject skin)
    {
        yield return new WaitForSeconds(0.3f);
        skin.SetActive(true);
    }
}
