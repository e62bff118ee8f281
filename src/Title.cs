/*
 * Drives the title screen: it shows the last and best scores from PlayerPrefs, and it shows an
 * exclamation marker at MAX_LEVEL unless all nine prestige keys exist. After half a second it
 * turns a click into a scene change.
 */
using UnityEngine.UI;
using UnityEngine;


public class Title : MonoBehaviour {

    [SerializeField] private Text best;
    [SerializeField] private Text last;
    
    public GameObject exclamation;

    bool delay = true;

    private void Start()
    {
        last.text = "Last     " + PlayerPrefs.GetInt("Last");
        best.text = PlayerPrefs.GetInt("Best").ToString();
        // Clicks are ignored until Delay clears the flag half a second later.
        Invoke("Delay", .5f);

        if(Levels.LevelManager.Instance.currentLevel == Levels.LevelManager.MAX_LEVEL && !MaxPrestige){
            exclamation.SetActive(true);
        }else{
            exclamation.SetActive(false);
        }
    }

    private void Update()
    {
        if(Input.GetMouseButtonDown(0) && !delay){
			
			
			// Clicking the Prestige object opens that scene, Level Up does nothing, and any other
			// click, including on empty space, loads the Game Board.
			if(ClickSelect() != null && ClickSelect().name == "Prestige"){
				UnityEngine.SceneManagement.SceneManager.LoadScene("Prestige");			
			}else if(ClickSelect() != null && ClickSelect().name == "Level Up"){
				
			}else{
				UnityEngine.SceneManagement.SceneManager.LoadScene("Game Board");	
			}
			

			
            
        }
    }
	
	private GameObject ClickSelect(){
		
		Vector2 target = new Vector2(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y);
		// A raycast with zero direction and zero length from the click's world point works as a
		// point test against 2D colliders.
		RaycastHit2D hit = Physics2D.Raycast(target, Vector2.zero, 0);
		
		if(hit){
			return hit.transform.gameObject;
		}else{
			return null;
		}
	}

    private void Delay()
    {
        delay = false;
    }

    private bool MaxPrestige
    {
        get
        {
            // True only when every key from "1" through "9" exists; their values are not read.
            return PlayerPrefs.HasKey("1") && PlayerPrefs.HasKey("2") && PlayerPrefs.HasKey("3") && PlayerPrefs.HasKey("4") && PlayerPrefs.HasKey("5") && PlayerPrefs.HasKey("6") && PlayerPrefs.HasKey("7") && PlayerPrefs.HasKey("8") && PlayerPrefs.HasKey("9");
        }
    }
}
