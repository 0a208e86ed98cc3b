/*
 * Runs the title screen: on load it picks the texture set for the stored language, shuts the two
 * door transforms, hides the three buttons and reads ten stored highscore entries into Main.
 * StartTitle then waits, slides the doors open and reveals the buttons. Update polls each
 * ButtonControl's status and starts one coroutine at a time, with the shared busy flag blocking
 * further input until that coroutine clears it or leaves the scene. OnGUI draws the language
 * buttons and a highscore panel that slides in and out by lerping highscoreOffset.
 */
using UnityEngine;
using System.Collections;

public class title : MonoBehaviour {
	public AudioClip doorMoveSound;
	public AudioClip doorCloseSound;
	
	public  GUISkin gui;
	
	public Material spriteMaterial1;
	public Material spriteMaterial2;
	public Texture  spriteTexture1;
	public Texture  spriteTexture2;
	public Material gameMaterial;
	public Texture  gameTexture1;
	public Texture  gameTexture2;
	
    private Transform doorLeft;
    private Transform doorRight;
    private AudioSource doorAudio;
    private AudioSource[] audios;

    private bool busy = false;
    /// <summary>
    /// 0 means the panel is hidden, 1 means it is sliding in and 2 means it is shown and a mouse
    /// press closes it.
    /// </summary>
    private int  highscoreEnabled = 0;
    /// <summary>
    /// Vertical GUI offset of the panel in pixels: 400 is off to the bottom and 0 is in place.
    /// </summary>
    private float highscoreOffset = 400;

    private ButtonControl start;
    private ButtonControl score;
    private ButtonControl exit;
    
    private bool isEnglish;
	
	void Awake() {
        // Only the stored value "GERMAN" selects the second texture set, so a missing or any other
        // value gives English.
        if (PlayerPrefs.GetString("Language") == "GERMAN") {
	        isEnglish = false;
	        spriteMaterial1.mainTexture = spriteTexture2;
	        spriteMaterial2.mainTexture = spriteTexture2;
	        gameMaterial.mainTexture    = gameTexture2;
        } else {
	        isEnglish = true;
	        spriteMaterial1.mainTexture = spriteTexture1;
	        spriteMaterial2.mainTexture = spriteTexture1;
	        gameMaterial.mainTexture    = gameTexture1;
        }

        doorLeft  = GameObject.FindWithTag("DoorLeft").transform;
        doorRight = GameObject.FindWithTag("DoorRight").transform;
        // The doors start closed at x = 0, keeping their z, and OpenDoor moves them out from
        // there.
        doorLeft.localPosition  = new Vector3(0, 0, doorLeft.localPosition.z);
        doorRight.localPosition = new Vector3(0, 0, doorRight.localPosition.z);

    	doorAudio = (AudioSource)GameObject.FindWithTag("DoorAudio").GetComponent(typeof(AudioSource));
    	audios    = (AudioSource[])FindObjectsOfType(typeof(AudioSource)); 

        start     = (ButtonControl)GameObject.FindWithTag("Start"). GetComponentInChildren(typeof(ButtonControl));
        score     = (ButtonControl)GameObject.FindWithTag("Hiscore").GetComponentInChildren(typeof(ButtonControl));
        exit      = (ButtonControl)GameObject.FindWithTag("Exit").  GetComponentInChildren(typeof(ButtonControl));
        
        // The buttons stay hidden until StartTitle has opened the doors.
        start.hide = true;
        score.hide = true;
        exit.hide  = true;
        	
        Main.defaultName = PlayerPrefs.GetString("DefaultName", "Player");
        Main.entries     = new ArrayList();
        
        EntryData data;
        for (int i = 0; i < 10; i++) {
        	data = new EntryData();
        	// The format gives two-digit keys, so i = 0 reads "TopName01" and i = 9 reads
        	// "TopName10", with "Player" and 0 for any missing slot.
        	data.name  = PlayerPrefs.GetString("TopName"  + string.Format("{0:00}",  1 + i), "Player");	        
        	data.score = PlayerPrefs.GetInt   ("TopScore" + string.Format("{0:00}",  1 + i), 0);
        	Main.entries.Add(data);
        }
        Main.entries.Sort(new EntryComparer());
	}
	
	void Start() {
		StartCoroutine(StartTitle());
	}
	
	void Update() {
		// HideHighscore sets highscoreEnabled to 0 at once, so a held button starts it only once.
		if (highscoreEnabled == 2 && Input.GetMouseButton(0)) {
			StartCoroutine(HideHighscore());
		}
		
		if (busy) return;
		
		// Any non-None status on the score button opens the panel, but the start and exit buttons
		// act only on Released; a pushed start button still blocks the exit check.
		if (score.status != ButtonStatus.None) {
    		score.status = ButtonStatus.None;
    		StartCoroutine(ShowHighscore());
		} else if (start.status != ButtonStatus.None) {
			if (start.status == ButtonStatus.Released) {
			    StartCoroutine(StartGame());
			}
		} else if (exit.status  == ButtonStatus.Released) { 
		    StartCoroutine(ExitGame());
		}
	}
	
    private IEnumerator StartTitle() {
    	busy = true;
    	yield return new WaitForSeconds(2);
        yield return StartCoroutine(OpenDoor());
    	start.status = ButtonStatus.None;
    	score.status = ButtonStatus.None;
    	exit.status  = ButtonStatus.None;
    	start.hide   = false;
        score.hide   = false;
        exit.hide    = false;
    	busy         = false;
    }

    private IEnumerator StartGame() {
    	busy       = true;
        Main.score = 0;
        Main.level = 1;
        yield return StartCoroutine(CloseDoor());
        Application.LoadLevel("game");
    }
    
    private IEnumerator ShowHighscore() {
    	busy = true;
    	start.hide = true;
        score.hide = true;
        exit.hide  = true;
        highscoreEnabled = 1;
        yield return new WaitForSeconds(1);
        highscoreEnabled = 2;
    }
    
    private IEnumerator HideHighscore() {
    	// busy stays true from ShowHighscore until here, so the buttons ignore input while the
    	// panel is up.
    	busy = false;
        highscoreEnabled = 0;
        yield return new WaitForSeconds(.25f);
    	start.hide = false;
        score.hide = false;
        exit.hide  = false;
    }

    void OnGUI() {
    	if (!busy) {
	    	Rect countryRect1 = new Rect(9, 556, 49, 34);
	    	if (GUI.Button(countryRect1, "")) {
	            isEnglish = true;
	            PlayerPrefs.SetString("Language", "ENGLISH");
		        spriteMaterial1.mainTexture = spriteTexture1;
		        spriteMaterial2.mainTexture = spriteTexture1;
	    	    gameMaterial.mainTexture    = gameTexture1;
	    	}
	    
	    	Rect countryRect2 = new Rect(69, 556, 49, 34);
	    	if (GUI.Button(countryRect2, "")) {
	            isEnglish = false;
		        PlayerPrefs.SetString("Language", "GERMAN");
		        spriteMaterial1.mainTexture = spriteTexture2;
	    	    spriteMaterial2.mainTexture = spriteTexture2;
	    	    gameMaterial.mainTexture    = gameTexture2;
	    	}
    	}
 			
    	// Eases the offset toward its target by 3 × smoothDeltaTime of the rest each frame, e.g.
    	// about 5% of the distance per frame at 60 fps.
    	highscoreOffset = Mathf.Lerp(highscoreOffset, highscoreEnabled == 0 ? 400 : 0, 3 * Time.smoothDeltaTime);
    	
        GUI.skin   = gui;
        GUI.matrix = Matrix4x4.TRS(new Vector3(0, highscoreOffset, 0), Quaternion.identity, Vector3.one);
 
        // The 400 × 340 panel is centred horizontally, and its top sits 100 pixels above the
        // screen's middle before the offset is added.
        Rect group = new Rect(Screen.width * .5f - 200, Screen.height * .5f - 100, 400, 340); 
        GUI.BeginGroup(group);

        Rect rect1 = new Rect(0, 0, 400, 340);
        GUI.Box(rect1, isEnglish ? "HIGHSCORE" : "RANGLISTE");
        Rect rect2 = new Rect(8, 35, 384, 297);
        GUI.Box(rect2, "");
        // m is the skin's own label style, so changing its alignment also affects the name labels,
        // which are drawn with the default label style of the skin set above.
        GUIStyle m = gui.label;
        m.alignment = TextAnchor.UpperLeft;
        for (int i = 0; i < 10; i++) {
            Rect rect3 = new Rect(16, 45 + i * 28, 250, 35);
        	// Ranks 1 to 9 get two leading spaces so they line up with "10.", and entries must
        	// hold at least ten items, as Awake ensures.
        	GUI.Label(rect3, (i < 9 ? "  " : "") + (i + 1) + ". " + ((EntryData)Main.entries[i]).name);
        }
        m.alignment = TextAnchor.UpperRight;
        for (int i = 0; i < 10; i++) {
            Rect rect3 = new Rect(270, 45 + i * 28, 106, 35);
        	GUI.Label(rect3, ((EntryData)Main.entries[i]).score.ToString(), m);
        }
        
        GUI.EndGroup();
    }
    
    private IEnumerator ExitGame() {
    	busy = true;
    	yield return StartCoroutine(CloseDoor());
		Application.Quit();
    }
    
    private IEnumerator OpenDoor() {
    	doorAudio.clip = doorMoveSound;
    	doorAudio.Play();

    	Vector3 from   =  doorLeft.localPosition;
    	// The doors end 3.4 units to each side, mirrored, keeping their z.
    	Vector3 to     =  new Vector3(-3.4F, 0, from.z);
    	float   factor =  1;
        float   v      =  0;    
        float   volume =  0;

        while (true) {
        	// Lerping from the current position with a growing v makes each step cover a larger
        	// share of the remaining distance, so the doors ease out.
        	doorLeft.localPosition  = Vector3.Lerp(doorLeft.localPosition,  to,                   v);
        	doorRight.localPosition = Vector3.Lerp(doorRight.localPosition, new Vector3(3.4F, 0, from.z), v);
        	
            foreach (AudioSource audio in audios) {
            	if (audio.tag != "DoorAudio") {
            		audio.volume = volume;
            	}
            }
        	yield return false;
        	
        	// At 60 fps v grows by about 0.0007 per frame and hits 0.075 after roughly 1.8
        	// seconds, while volume climbs about 0.5 per second.
        	v      += .0420F * factor * Time.smoothDeltaTime; 
        	volume += .5000F * factor * Time.smoothDeltaTime; 
        	
        	// On finishing, every source, the door source included, is set to full volume and the
        	// doors snap exactly to their end positions.
        	if (v >= .075F * factor) {
   	           	foreach (AudioSource audio in audios) {
                	audio.volume = 1;
	   	        }
   	        	
        		doorLeft.localPosition  = new Vector3(-3.4F, 0, from.z);
        		doorRight.localPosition = new Vector3(3.4F, 0, from.z);
        		break;
        	}
       	}
   	}

    private IEnumerator CloseDoor() {
    	doorAudio.clip = doorMoveSound;
    	doorAudio.Play();

    	Vector3 from   =  doorLeft.localPosition;
    	Vector3 to     =  new Vector3(0, 0, from.z);
    	float   factor =  1;
        float   v      =  0;    
        float   volume =  1;

        while (true) {
        	doorLeft.localPosition  = Vector3.Lerp(doorLeft.localPosition,  to,                   v);
        	doorRight.localPosition = Vector3.Lerp(doorRight.localPosition, new Vector3(0, 0, from.z), v);
        	
            foreach (AudioSource audio in audios) {
            	if (audio.tag != "DoorAudio") {
            		audio.volume = volume;
            	}
            }
        	yield return false;
        	
        	// At 60 fps v reaches 0.11 in about 1.55 seconds, and volume falls from 1 to about
        	// 0.15 by then.
        	v      += .07100F * factor * Time.smoothDeltaTime; 
        	volume -= .55000F * factor * Time.smoothDeltaTime; 

        	if (v >= .11F * factor) {
   	           	foreach (AudioSource audio in audios) {
                	if (audio.tag != "DoorAudio") {
	                	audio.volume = 0;
	                }
	   	        }
   	        	
        		doorLeft.localPosition  = new Vector3(0, 0, from.z);
        		doorRight.localPosition = new Vector3(0, 0, from.z);

        		doorAudio.clip = doorCloseSound;
    			doorAudio.Play();
        		
        		// The one-second wait lets the close sound play before the caller loads the game
        		// scene or quits.
        		yield return new WaitForSeconds(1);
        		break;
        	}
       	}
   	}
   	
}
