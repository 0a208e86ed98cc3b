/*
 * Runs one round of an 8x8 match-three board. Awake gathers scene objects by tag, creates twelve
 * sound channels and builds a board with no three-in-a-row, then Start and the coroutines open the
 * doors, count down and start the sand timer. Update is the frame loop: it grows the timer bar,
 * steps each stone's scale state and slide, scans for matches only once nothing is vanishing or
 * sliding, drops stones into emptied cells, and finally handles hover, selection and swaps.
 * Matched stones go onto a free pool and come back as new stones, so the 64 cell objects are
 * reused. Static score, level and door state survive scene reloads; using up the moves loads the
 * next level, and a full bar ends the game and saves the top ten.
 */
using UnityEngine;
using System.Collections;

public class Main : MonoBehaviour {
	
	/// <summary>
	/// When set, using up the moves on level 2 ends the game instead of loading another level.
	/// </summary>
	public bool demoMode = false;
	
	public GameObject stonePrefab;
	
	public AudioClip stoneSelected;
	public AudioClip stoneMoving;
	public AudioClip stoneMatch;
	public AudioClip stoneMatchAuto;
	public AudioClip stoneBroken;
	public AudioClip stoneHit;
	
	public Material stoneOverlayMaterial;
	
	/// <summary>
	/// Grid spacing in local units: row i, column j sits at (j * stoneShiftX, -i * stoneShiftY),
	/// and the same formula serves hit tests, particles and slide targets.
	/// </summary>
	public float stoneShiftX = 0.517f;
	public float stoneShiftY = 0.476f;
	
	/// <summary>
	/// Resting size of a stone; stoneScaleUp is the hover and sort pop size. Several scale states
	/// end once the x scale is within 0.002 of these values.
	/// </summary>
	public float stoneScale = 0.3f;
	public float stoneScaleUp = 0.35f;
	
	/// <summary>
	/// Slide speeds in local units per second; at 1.8 and a row height of 0.476 a falling stone
	/// covers about 3.8 rows per second.
	/// </summary>
	public float stoneSwapSpeed = 1.1f;
	public float stoneFallingSpeed = 1.8f;
	
	public AudioClip sortSound;
	public GameObject spritePrefab;
	public AudioClip[] countdownAudio;
	public GameObject particlePrefab;
	
	/// <summary>
	/// Set the first frame the bar passes 0.95 so the warning clip plays only once.
	/// </summary>
	public bool gameoverWarning = false;
	
	public AudioClip warningSound;
	public AudioClip gameoverSound;
	public AudioClip timeBonusSound;
	public AudioClip doorMoveSound;
    public AudioClip doorCloseSound;
	
	public GUISkin gui;
	
	private Transform doorLeft;
	private Transform doorRight;
	/// <summary>
	/// Static so it survives scene loads: when true, a newly loaded level places the doors open at
	/// once and skips the opening animation.
	/// </summary>
	private static bool doorsOpened = false;
	
	private AudioSource doorAudio;
	private AudioSource[] audios;
	
	/// <summary>
	/// Top index of the freeStones stack; -1 means empty.
	/// </summary>
	private int freeStonesPos = -1;
	
	/// <summary>
	/// Cells indexed row * 8 + column. A disabled cell can still hold its old hidden Stone until
	/// the drop pass overwrites it.
	/// </summary>
	private bool[] stoneMatrixEnabled;
	private Stone[] stoneMatrix;
	/// <summary>
	/// matrixScanned is cleared after a user swap so the next scan treats its match as the user's;
	/// matrixRescan asks for another scan once stones settle.
	/// </summary>
	private bool matrixScanned = false;
	private bool matrixRescan = false;
	/// <summary>
	/// Set when a stone finishes vanishing or when automatic matches are found; the drop pass runs
	/// on the next frame where nothing is moving.
	/// </summary>
	private bool shiftStonesDown = false;
	/// <summary>
	/// Its local position is the board origin; the stone container and the pointer hit test are
	/// offset by it.
	/// </summary>
	private Transform first;
	
	private bool stoneZoomEnabled = false;
	private Transform stoneZoom;
	private SpriteData stoneZoomSprite;
	private Material stoneZoomMaterial;
	
	private Transform stoneOverlay;
	/// <summary>
	/// Board index of the selected stone, or -1 when nothing is selected.
	/// </summary>
	private int stoneOverlayNumber = -1;
	private SpriteData stoneOverlaySprite;
	
	/// <summary>
	/// Stack of matched stones, shown again and reused by PopStone to fill empty cells.
	/// </summary>
	private Stone[] freeStones;
	
	private AudioSource[] audioSource;
	/// <summary>
	/// Last channel used; PlaySFX takes channels round-robin.
	/// </summary>
	private int audioSourcePos = 0;
	/// <summary>
	/// Blocks input, sorting and the game-over check while countdown, game over, exit or
	/// level-change coroutines run.
	/// </summary>
	private bool busy = false;
	/// <summary>
	/// Static, so score and level carry over when the game scene reloads for the next level.
	/// </summary>
	public static int score = 0;
	private TextMesh scoreText;
	/// <summary>
	/// Moves left on this level; Start sets 15 + 5 * level, so level 2 gives 25.
	/// </summary>
	private int counter = 0;
	private TextMesh counterText;
	public static int level = 0;
	private TextMesh levelText;
	private Transform barTrans;
	
	/// <summary>
	/// Automatic matches since the last user swap; only the first shows the extra frame 7 sprite.
	/// </summary>
	private int autoMatchCount = 0;
	/// <summary>
	/// Cell of the user's swap that formed a match; when the scan groups that cell, the group goes
	/// into userMatch so scoring can tell it from chain matches.
	/// </summary>
	private int userMatchPos = -1;
	private MatchStones userMatch;
	/// <summary>
	/// Timer bar fill, held at most 1. Starting at -0.045 keeps the bar hidden for 9 seconds at
	/// 0.005 per second, and filling to 1 takes 209 seconds.
	/// </summary>
	private float barScale = -0.045f;
	
	/// <summary>
	/// Bar growth per second. Update resets any positive value to 0.005 each frame, so a larger
	/// value lasts one frame; GameOver sets 0 to freeze the bar.
	/// </summary>
	[HideInInspector]
	public float sandValue = 0.005f;
	
	private AudioSource backgroundChannel;
	private ParticleEmitter gameoverParticle;
	private SpriteData timeSprite;
	private Material timeMaterial;
	private ParticleEmitter sand;
	private ParticleEmitter sortSand;
	private Spark sparkScript;
	
	private bool nameEntry = false;
	public static string defaultName;
	public static ArrayList entries;
	
	private ButtonControl pauseButton;
	private ButtonControl backButton;
	private ButtonControl sortButton;
	private MeshRenderer pauseRenderer;
	private TouchControl touchControl;
	
	/// <summary>
	/// Looks up scene objects by tag; a missing tagged object makes Awake throw on the null result.
	/// The three buttons start hidden until Countdown finishes.
	/// </summary>
	void Awake () {
		pauseButton = (ButtonControl)GameObject.FindWithTag("Pause").GetComponentInChildren(typeof(ButtonControl));
		pauseButton.damp = 1000;
		pauseButton.hide = true;
		
		backButton = (ButtonControl)GameObject.FindWithTag("Back").GetComponentInChildren(typeof(ButtonControl));
		backButton.hide = true;
		
		sortButton = (ButtonControl)GameObject.FindWithTag("Sort").GetComponentInChildren(typeof(ButtonControl));
		sortButton.hide = true;
		
		touchControl = (TouchControl)GetComponent(typeof(TouchControl));
		
		sparkScript = (Spark)FindObjectOfType(typeof(Spark));
		
		sand = (ParticleEmitter)GameObject.FindWithTag("Sand").GetComponent(typeof(ParticleEmitter));
		sortSand = (ParticleEmitter)GameObject.FindWithTag("SortSand").GetComponent(typeof(ParticleEmitter));
		timeSprite = (SpriteData)GameObject.FindWithTag("Time").GetComponentInChildren(typeof(SpriteData));
		timeMaterial = ((MeshRenderer)timeSprite.GetComponentInChildren(typeof(MeshRenderer))).sharedMaterial;
		gameoverParticle = (ParticleEmitter)GameObject.FindWithTag("Particle").GetComponent(typeof(ParticleEmitter));
		backgroundChannel = (AudioSource)GameObject.FindWithTag("Music").GetComponent(typeof(AudioSource));
		barTrans = GameObject.FindWithTag("Bar").transform;
		scoreText = (TextMesh)GameObject.FindWithTag("Score").GetComponent(typeof(TextMesh));
		counterText = (TextMesh)GameObject.FindWithTag("Counter").GetComponent(typeof(TextMesh));
		levelText = (TextMesh)GameObject.FindWithTag("Level").GetComponent(typeof(TextMesh));
		first = GameObject.FindWithTag("FirstStone").transform;
		
		doorLeft = GameObject.FindWithTag("DoorLeft").transform;
		doorRight = GameObject.FindWithTag("DoorRight").transform;
		// Doors start closed at x = 0; if a previous level already opened them they jump straight
		// to ±3.4 below.
		doorLeft.localPosition = new Vector3(0, 0, doorLeft.localPosition.z);
		doorRight.localPosition = new Vector3(0, 0, doorRight.localPosition.z);
		
		doorAudio = (AudioSource)GameObject.FindWithTag("DoorAudio").GetComponent(typeof(AudioSource));
		// Snapshot of the audio sources existing now, used for door volume fades; the twelve
		// channels created below are not in it.
		audios = (AudioSource[])FindObjectsOfType(typeof(AudioSource));
		
		if (doorsOpened) {
			var pos = doorLeft.localPosition;
			doorLeft.localPosition = new Vector3(-3.4f, 0, pos.z);
			doorRight.localPosition = new Vector3(3.4f, 0, pos.z);
		}
		
		Transform sources = (new GameObject("AudioSources")).transform;
		sources.parent = transform;
		sources.localPosition = Vector3.zero;
		
		// Twelve channels let twelve clips overlap; the thirteenth PlaySFX call reuses the oldest
		// channel and cuts it off.
		audioSource = new AudioSource[12];
		for (int i = 0; i < audioSource.Length; i++) {
			var temp = new GameObject("AudioSource"+(1+i));
			var trans = temp.transform;
			trans.parent = sources;
			trans.localPosition = Vector3.zero;
			audioSource[i] = (AudioSource)temp.AddComponent(typeof(AudioSource));
		}
		
		// The zoom stone gets its own material copy so fading its alpha leaves other stones alone.
		// The handle kept is the child renderer's transform, parked at (-5, -5, -5) until a stone
		// is clicked.
		stoneZoom = ((GameObject)Instantiate(stonePrefab)).transform;
		stoneZoom.name = "StoneZoom";
		stoneZoom.parent = transform;
		stoneZoom.localPosition = first.localPosition;
		
		var meshRenderer = (MeshRenderer)stoneZoom.GetComponentInChildren(typeof(MeshRenderer));
		stoneZoomMaterial = (Material)Instantiate(stoneOverlayMaterial);
		meshRenderer.sharedMaterial = stoneZoomMaterial;
		stoneZoomSprite = (SpriteData)stoneZoom.GetComponent(typeof(SpriteData));
		stoneZoom = meshRenderer.transform;
		stoneZoom.localPosition = new Vector3(-5, -5, -5);
		
		stoneOverlayNumber = -1;
		// The overlay uses stoneOverlayMaterial itself; Update pulses that material's alpha while
		// a stone is selected.
		stoneOverlay = ((GameObject)Instantiate(stonePrefab)).transform;
		stoneOverlay.name = "StoneOverlay";
		stoneOverlay.parent = transform;
		stoneOverlay.localPosition = first.localPosition;
		stoneOverlaySprite = (SpriteData)stoneOverlay.GetComponent(typeof(SpriteData));
		meshRenderer = (MeshRenderer)stoneOverlay.GetComponentInChildren(typeof(MeshRenderer));
		meshRenderer.sharedMaterial = stoneOverlayMaterial;
		stoneOverlay = meshRenderer.transform;
		stoneOverlay.localPosition = new Vector3(-5, -5, -5);
		meshRenderer = null;
		
		var stones = (new GameObject("Stones")).transform;
		stones.parent = transform;
		stones.localPosition = first.localPosition;
		
		// 64 cells and a pool of 32 reusable stones.
		stoneMatrixEnabled = new bool[64];
		stoneMatrix = new Stone[64];
		freeStones = new Stone[32];
		for (int i = 0; i < 8; i++) {
			for (int j = 0; j < 8; j++) {
				var stone = new Stone();
				stone.ID = "simple "+(i*8+j);
				stone.trans = ((GameObject)Instantiate(stonePrefab)).transform;
				stone.trans.name = "Stone"+(1+i*8+j);
				stone.trans.parent = stones;
				stone.trans.localPosition = new Vector3(j * stoneShiftX, i * -stoneShiftY, 0);
				// Scale zero with scaleState 2 makes each stone grow in to stoneScale from Update.
				stone.trans.localScale = Vector3.zero;
				stone.sprite = (SpriteData)stone.trans.GetComponentInChildren(typeof(SpriteData));
				int frame;
				// Picks one of seven frames (0 to 6) and rejects one that equals both stones of
				// any of six earlier neighbour pairs: two left, two above, above with above-left,
				// above with above-right, left with above-left, left with above. Each check can
				// forbid only one value, so at most six of seven are ruled out and the loop always
				// ends; the first two checks keep the board free of three-in-a-row.
				while (true) {
					frame = Random.Range(0, 7);
					if (j > 1 && stoneMatrix[i*8+(j-1)].sprite.frameNumber == frame) {
						if (stoneMatrix[i*8+(j-2)].sprite.frameNumber == frame) continue;
					}
					if (i > 1 && stoneMatrix[(i-1)*8+j].sprite.frameNumber == frame) {
						if (stoneMatrix[(i-2)*8+j].sprite.frameNumber == frame) continue;
					}
					if (j > 0 && i > 0 && stoneMatrix[(i-1)*8+j].sprite.frameNumber == frame) {
						if (stoneMatrix[(i-1)*8+(j-1)].sprite.frameNumber == frame) continue;
					}
					if (j < 7 && i > 0 && stoneMatrix[(i-1)*8+j].sprite.frameNumber == frame) {
						if (stoneMatrix[(i-1)*8+(j+1)].sprite.frameNumber == frame) continue;
					}
					if (j > 0 && i > 0 && stoneMatrix[i*8+(j-1)].sprite.frameNumber == frame) {
						if (stoneMatrix[(i-1)*8+(j-1)].sprite.frameNumber == frame) continue;
					}
					if (j > 0 && i > 0 && stoneMatrix[i*8+(j-1)].sprite.frameNumber == frame) {
						if (stoneMatrix[(i-1)*8+j].sprite.frameNumber == frame) continue;
					}
					break;
				}
				stone.sprite.frameNumber = frame;
				stone.scaleState = 2;
				stoneMatrixEnabled[i*8+j] = true;
				stoneMatrix[i*8+j] = stone;
			}
		}
	}
	
	/// <summary>
	/// Shows the carried-over static score and level before the opening sequence.
	/// </summary>
	void Start() {
		counter = 15 + level * 5;
		counterText.text = counter.ToString();
		scoreText.text = score.ToString();
		levelText.text = level.ToString();
		StartCoroutine(StartGame());
	}
	
	/// <summary>
	/// Opens the doors only on the first entry after the title scene, then starts the countdown
	/// without waiting for it.
	/// </summary>
	IEnumerator StartGame() {
		if (!doorsOpened) {
			yield return StartCoroutine(OpenDoor());
			doorsOpened = true;
		}
		StartCoroutine(Countdown());
	}
	
	/// <summary>
	/// Each frame lerps the doors toward ±3.4 by a growing factor and raises the other sources'
	/// volume. At a steady frame rate val reaches 0.075 after about 1.8 seconds (0.075 / 0.042),
	/// with volume near 0.9; then doors snap to the end and every volume is set to 1.
	/// </summary>
	IEnumerator OpenDoor() {
		doorAudio.loop = false;
		doorAudio.clip = doorMoveSound;
		doorAudio.Play();
		var pos = doorLeft.localPosition;
		float damp = 1;
		float val = 0;
		float vol = 0;
		while (true) {
			doorLeft.localPosition = Vector3.Lerp(doorLeft.localPosition, new Vector3(-3.4f, 0, pos.z), val);
			doorRight.localPosition = Vector3.Lerp(doorRight.localPosition, new Vector3(3.4f, 0, pos.z), val);
			foreach (AudioSource x in audios) {
				if (x.tag != "DoorAudio") x.volume = vol;
			}
			yield return null;
			val += 0.042f * damp * Time.smoothDeltaTime;
			vol += 0.5f * damp * Time.smoothDeltaTime;
			if (val >= 0.075 * damp) break;
		}
		foreach (AudioSource x in audios) x.volume = 1;
		doorLeft.localPosition = new Vector3(-3.4f, 0, pos.z);
		doorRight.localPosition = new Vector3(3.4f, 0, pos.z);
	}
	
	/// <summary>
	/// Doors slide to 0 over about 1.55 seconds (0.11 / 0.071) while other volumes drop from 1,
	/// then are forced to 0; the close clip plays and one more second passes so callers load the
	/// next scene after it.
	/// </summary>
	IEnumerator CloseDoor() {
		doorAudio.clip = doorMoveSound;
		doorAudio.Play();
		var pos = doorLeft.localPosition;
		float damp = 1;
		float val = 0;
		float vol = 1;
		while (true) {
			doorLeft.localPosition = Vector3.Lerp(doorLeft.localPosition, new Vector3(0, 0, pos.z), val);
			doorRight.localPosition = Vector3.Lerp(doorRight.localPosition, new Vector3(0, 0, pos.z), val);
			foreach (AudioSource x in audios) {
				if (x.tag != "DoorAudio") x.volume = vol;
			}
			yield return null;
			val += 0.071f * damp * Time.smoothDeltaTime;
			vol -= 0.55f * damp * Time.smoothDeltaTime;
			if (val >= 0.11 * damp) break;
		}
		foreach (AudioSource x in audios) {
			if (x.tag != "DoorAudio") x.volume = 0;
		}
		doorLeft.localPosition = new Vector3(0, 0, pos.z);
		doorRight.localPosition = new Vector3(0, 0, pos.z);
		doorAudio.Stop();
		doorAudio.clip = doorCloseSound;
		doorAudio.Play();
		yield return new WaitForSeconds(1);
	}
	
	/// <summary>
	/// One sprite shows frame i with countdown clip i, so the array length sets the number of
	/// steps. Afterwards the sand starts and the back and sort buttons appear.
	/// </summary>
	IEnumerator Countdown() {
		busy = true;
		yield return new WaitForSeconds(0.2f);
		var obj = (GameObject)GameObject.Instantiate(spritePrefab);
		var trans = obj.transform;
		trans.parent = transform;
		trans.localPosition = new Vector3(0.72f, 0, -3);
		trans.localScale = Vector3.zero;
		for (int i = 0; i < countdownAudio.Length; i++) {
			yield return new WaitForSeconds(0.4f);
			PlaySFX(countdownAudio[i]);
			yield return StartCoroutine(ShowLabelZoom(trans, i, 1, new Vector3(2f, 2f, 1f)));
		}
		sand.emit = true;
		Destroy(obj, 2);
		busy = false;
		backButton.hide = false;
		sortButton.hide = false;
	}
	
	/// <summary>
	/// Freezes the bar, silences music and this object's audio, and zooms in frame 8. With a
	/// positive score it waits until OnGUI accepts a name; with zero score the current defaultName
	/// is recorded without asking. The entry is added, entries sorted and its last element removed
	/// so the length stays, and the first ten are written as TopName01 to TopName10 and TopScore01
	/// to TopScore10 before the doors close and the title loads.
	/// </summary>
	IEnumerator GameOver() {
		busy = true;
		sandValue = 0;
		sand.emit = false;
		backgroundChannel.volume = 0;
		backgroundChannel.Stop();
		audio.volume = 0;
		audio.Stop();
		var obj = (GameObject)Instantiate(spritePrefab);
		var trans = obj.transform;
		trans.parent = transform;
		trans.localPosition = new Vector3(0.72f, 0, -3);
		var sprite = (SpriteData)trans.GetComponent(typeof(SpriteData));
		sprite.Hide();
		var material = ((MeshRenderer)trans.GetComponentInChildren(typeof(MeshRenderer))).material;
		yield return new WaitForSeconds(0.2f);
		PlaySFX(gameoverSound);
		trans.localScale = Vector3.zero;
		material.color = Color.gray;
		sprite.frameNumber = 8;
		sprite.Show();
		float scale = 0;
		// The zoom grows until scale reaches 0.03 (0.3 s at 0.1 per second), then particles start
		// and it grows on to 0.13, one more second.
		while (true) {
			trans.localScale = Vector3.Lerp(trans.localScale, Vector3.one, scale);
			scale += 0.1f * Time.smoothDeltaTime;
			yield return false;
			if (scale >= 0.03) break;
		}
		gameoverParticle.emit = true;
		while (true) {
			trans.localScale = Vector3.Lerp(trans.localScale, Vector3.one, scale);
			scale += 0.1f * Time.smoothDeltaTime;
			yield return false;
			if (scale >= 0.13) break;
		}
		if (score > 0) nameEntry = true;
		yield return new WaitForSeconds(2);
		gameoverParticle.emit = false;
		while (nameEntry) yield return false;
		PlayerPrefs.SetString("DefaultName", defaultName);
		var entry = new EntryData();
		entry.name = defaultName;
		entry.score = score;
		entries.Add(entry);
		entries.Sort(new EntryComparer());
		entries.RemoveAt(entries.Count-1);
		for (int i = 0; i < 10; i++) {
			entry = (EntryData)entries[i];
			PlayerPrefs.SetString("TopName"+string.Format("{0:00}", 1+i), entry.name);
			PlayerPrefs.SetInt("TopScore"+string.Format("{0:00}", 1+i), entry.score);
		}
		yield return StartCoroutine(CloseDoor());
		doorsOpened = false;
		Application.LoadLevel("title");
	}

	IEnumerator ExitGame() {
		yield return StartCoroutine(CloseDoor());
		doorsOpened = false;
		Application.LoadLevel("title");
	}
	
	/// <summary>
	/// Ignored while busy. Every stone pops up (state 6) and shrinks away (state 5) for half a
	/// second; then empty cells are refilled from the pool and each cell gets a frame under the
	/// same rules as Awake. The scale's z holds -(i + j) * 0.1, which state 7 uses as a delay: cell
	/// (3, 4) stays invisible for 0.7 / 2.5 = 0.28 s, giving a diagonal wave from the top-left.
	/// </summary>
	IEnumerator SortTable() {
		if (busy) {
			yield break;
		}
		busy = true;
		PlaySFX(sortSound);
		sortSand.emit = true;
		foreach (Stone stone in stoneMatrix) {
			if (stone != null) stone.scaleState = 6;
		}
		yield return new WaitForSeconds(0.5f);
		sortSand.emit = false;
		for (int i = 0; i < stoneMatrixEnabled.Length; i++) {
			if (!stoneMatrixEnabled[i]) {
				stoneMatrixEnabled[i] = true;
				stoneMatrix[i] = PopStone();
			}
		}
		for (int i = 0; i < 8; i++) {
			for (int j = 0; j < 8; j++) {
				var stone = stoneMatrix[i*8+j];
				stone.trans.localPosition = new Vector3(j * stoneShiftX, i * -stoneShiftY, 0);
				stone.trans.localScale = new Vector3(0, 0, (i+j)*-0.1f);
				int frame;
				while (true) {
					frame = Random.Range(0, 7);
					if (j > 1 && stoneMatrix[i*8+(j-1)].sprite.frameNumber == frame) {
						if (stoneMatrix[i*8+(j-2)].sprite.frameNumber == frame) continue;
					}
					if (i > 1 && stoneMatrix[(i-1)*8+j].sprite.frameNumber == frame) {
						if (stoneMatrix[(i-2)*8+j].sprite.frameNumber == frame) continue;
					}
					if (j > 0 && i > 0 && stoneMatrix[(i-1)*8+j].sprite.frameNumber == frame) {
						if (stoneMatrix[(i-1)*8+(j-1)].sprite.frameNumber == frame) continue;
					}
					if (j < 7 && i > 0 && stoneMatrix[(i-1)*8+j].sprite.frameNumber == frame) {
						if (stoneMatrix[(i-1)*8+(j+1)].sprite.frameNumber == frame) continue;
					}
					if (j > 0 && i > 0 && stoneMatrix[i*8+(j-1)].sprite.frameNumber == frame) {
						if (stoneMatrix[(i-1)*8+(j-1)].sprite.frameNumber == frame) continue;
					}
					if (j > 0 && i > 0 && stoneMatrix[i*8+(j-1)].sprite.frameNumber == frame) {
						if (stoneMatrix[(i-1)*8+j].sprite.frameNumber == frame) continue;
					}
					break;
				}
				stone.sprite.frameNumber = frame;
				stone.scaleState = 7;
			}
		}
		// busy clears at once; the wave finishes in Update, and hover skips stones while they are
		// in state 7.
		busy = false;
	}
	
	/// <summary>
	/// Draws the prompt only while GameOver waits; Enter accepts a name of at least three
	/// characters and clears nameEntry, which lets GameOver continue.
	/// </summary>
	void OnGUI() {
		if (!nameEntry) return;
		GUI.skin = gui;
		Rect groupRect = new Rect(Screen.width * 0.5f - 130, Screen.height * 0.5f + 80, 400, 110);
		GUI.BeginGroup(groupRect, "");
		Rect rect = new Rect(0, 0, 400, 110);
		GUI.Box(rect, "");
		GUIStyle labelStyle = gui.label;
		labelStyle.alignment = TextAnchor.UpperCenter;
		Rect labelRect = new Rect(0, 0, 400, 60);
		GUI.Label(labelRect, "You have "+score+" points\nPlease enter your name:", labelStyle);
		Rect fieldRect = new Rect(12, 65, 300, 35);
		defaultName = GUI.TextField(fieldRect, defaultName);
		Rect buttonRect = new Rect(320, 65, 70, 35);
		if (GUI.Button(buttonRect, "Enter") && defaultName.Length > 2) {
			nameEntry = false;
		}
		GUI.EndGroup();
	}
	
	/// <summary>
	/// Pre-increments, so the first clip uses channel 1, wrapping to 0 after channel 11.
	/// </summary>
	public void PlaySFX(AudioClip sound) {
		audioSourcePos++;
		if (audioSourcePos >= audioSource.Length) {
			audioSourcePos = 0;
		}
		audioSource[audioSourcePos].clip = sound;
		audioSource[audioSourcePos].Play();
	}
	
	/// <summary>
	/// A delay of exactly 0 plays at once; any other delay waits in a coroutine and picks the
	/// channel only when the wait ends.
	/// </summary>
	public void PlaySFX(AudioClip sound, float delay) {
		if (delay == 0) {
			PlaySFX(sound);
			return;
		}
		StartCoroutine(PlaySFXWithDelay(sound, delay));
	}
	
	IEnumerator PlaySFXWithDelay(AudioClip sound, float delay) {
		yield return new WaitForSeconds(delay);
		audioSourcePos++;
		if (audioSourcePos >= audioSource.Length) {
			audioSourcePos = 0;
		}
		audioSource[audioSourcePos].clip = sound;
		audioSource[audioSourcePos].Play();
	}
	
	/// <summary>
	/// Order matters: stone animations run first and set needWaiting, the match scan and drop pass
	/// run only on frames where nothing vanished or slid, and input comes last, skipped while busy.
	/// </summary>
	void Update () {
		// Min holds barScale at exactly 1 once full, which the barScale == 1 game-over check
		// relies on; Max hides the negative start.
		barScale = Mathf.Min(1, barScale + sandValue * Time.smoothDeltaTime);
		if (sandValue > 0) sandValue = 0.005f;
		barTrans.localScale = new Vector3(1, Mathf.Max(0, barScale), 1);
		// Past 0.95 the time sprite's alpha pulses between 0 and 0.7.
		if (barScale > 0.95f) {
			timeMaterial.color = new Color(0.5f, 0.5f, 0.5f, Mathf.PingPong(Time.time, 0.7f));
			if (!gameoverWarning) {
				gameoverWarning = true;
				audio.clip = warningSound;
				audio.Play();
			}
		}
		
		// Only states 4 and 3 and sliding stones set needWaiting; grow, hover and sort animations
		// do not hold back scanning or clicks.
		bool needWaiting = false;
		var scaleDown = new Vector3(stoneScale, stoneScale, 1);
		var scaleUp = new Vector3(stoneScaleUp, stoneScaleUp, 1);
		for (int i = 0; i < 8; i++) {
			for (int j = 0; j < 8; j++) {
				int num = i*8+j;
				if (!stoneMatrixEnabled[num]) continue;
				// -1 is idle. 7: sort wave grow-in; 6: sort pop up, then 5: shrink to zero; 4 and
				// 3: matched stone vanishing; 2: grow in to rest size; 1: hover grow; 0: shrink
				// back after hover.
				switch (stoneMatrix[num].scaleState) {
					case 7:
						// The z scale counts up by 2.5 per second; x and y stay 0 while it is
						// negative, then equal it until rest size is reached.
						var s = stoneMatrix[num].trans.localScale;
						if (s.x > stoneScale - 0.002f) {
							stoneMatrix[num].scaleState = -1;
							stoneMatrix[num].trans.localScale = scaleDown;
						} else {
							var y = s.z + 2.5f * Time.smoothDeltaTime;
							var v = y < 0 ? 0 : y;
							stoneMatrix[num].trans.localScale = new Vector3(v, v, y);
						}
						break;
					case 6:
						if (stoneMatrix[num].trans.localScale.x > stoneScale + 0.04f) {
							stoneMatrix[num].scaleState = 5;
						} else {
							stoneMatrix[num].trans.localScale = Vector3.Lerp(stoneMatrix[num].trans.localScale, scaleUp, 4 * Time.smoothDeltaTime);
						}
						break;
					case 5:
						var scale = stoneMatrix[num].trans.localScale;
						if (scale.x < 0.002f) {
							stoneMatrix[num].scaleState = -1;
							stoneMatrix[num].trans.localScale = Vector3.zero;
						} else {
							stoneMatrix[num].trans.localScale = Vector3.Lerp(stoneMatrix[num].trans.localScale, Vector3.zero, 6 * Time.smoothDeltaTime);
						}
						break;
					case 4:
						needWaiting = true;
						// Below 0.2 a particle spawns at the cell and state 3 finishes the shrink.
						if (stoneMatrix[num].trans.localScale.x < 0.2f) {
							stoneMatrix[num].scaleState = 3;
							var particle = (GameObject)GameObject.Instantiate(particlePrefab);
							particle.transform.parent = stoneZoom.parent;
							particle.transform.localPosition = new Vector3(j * stoneShiftX , i * -stoneShiftY, -3);
						} else {
							stoneMatrix[num].trans.localScale = Vector3.Lerp(stoneMatrix[num].trans.localScale, Vector3.zero, 9 * Time.smoothDeltaTime);
						}
						break;
					case 3:
						needWaiting = true;
						// Fully shrunk: the stone is hidden and its cell disabled, but it stays in
						// stoneMatrix and the pool; the drop pass overwrites the cell.
						if (stoneMatrix[num].trans.localScale.x < 0.005f) {
							stoneMatrix[num].scaleState = -1;
							stoneMatrix[num].trans.localPosition = new Vector3(stoneMatrix[num].trans.localPosition.x, stoneMatrix[num].trans.localPosition.y, 0);
							stoneMatrix[num].sprite.Hide();
							stoneMatrixEnabled[num] = false;
	
							shiftStonesDown = true;
						} else {
							stoneMatrix[num].trans.localScale = Vector3.Lerp(stoneMatrix[num].trans.localScale, Vector3.zero, 9 * Time.smoothDeltaTime);
						}
						break;
					case 2:
						if (stoneMatrix[num].trans.localScale.x > stoneScale - 0.002f) {
							stoneMatrix[num].scaleState = -1;
							stoneMatrix[num].trans.localScale = scaleDown;
						} else {
							stoneMatrix[num].trans.localScale = Vector3.Lerp(stoneMatrix[num].trans.localScale, scaleDown, 8 * Time.smoothDeltaTime);
						}
						break;
					case 1:
						// State 1 has no exit here; the hover code moves it to 0 when the pointer
						// leaves.
						stoneMatrix[num].trans.localScale = Vector3.Lerp(stoneMatrix[num].trans.localScale, scaleUp, 5 * Time.smoothDeltaTime);
						break;
					case 0:
						if (stoneMatrix[num].trans.localScale.x < stoneScale + 0.002f) {
							stoneMatrix[num].scaleState = -1;
							stoneMatrix[num].trans.localPosition = new Vector3(stoneMatrix[num].trans.localPosition.x, stoneMatrix[num].trans.localPosition.y, 0);
							stoneMatrix[num].trans.localScale = scaleDown;
						} else {
							stoneMatrix[num].trans.localScale = Vector3.Lerp(stoneMatrix[num].trans.localScale, scaleDown, 8 * Time.smoothDeltaTime);
						}
						break;
				}
				
				// Moves along x first and only then along y at a fixed speed clamped to the
				// target, so swaps are straight and falls vertical. Arriving clears both flags.
				if (stoneMatrix[num].updatePosition) {
					needWaiting = true;
					var pos = stoneMatrix[num].trans.localPosition;
					var newPos = new Vector3(j * stoneShiftX , i * -stoneShiftY, 0);
					var speed = (!stoneMatrix[num].isFalling ? stoneSwapSpeed : stoneFallingSpeed) * Time.smoothDeltaTime;
					if (pos.x < newPos.x) {
						pos.x = pos.x + speed;
						if (pos.x > newPos.x) pos.x = newPos.x;
					} else if (pos.x > newPos.x) {
						pos.x = pos.x - speed;
						if (pos.x < newPos.x) pos.x = newPos.x;
					} else if (pos.y < newPos.y) {
						pos.y = pos.y + speed;
						if (pos.y > newPos.y) pos.y = newPos.y;
					} else if (pos.y > newPos.y) {
						pos.y = pos.y - speed;
						if (pos.y < newPos.y) pos.y = newPos.y;
					} else {
						stoneMatrix[num].updatePosition = false;
						stoneMatrix[num].isFalling = false;
					}
					stoneMatrix[num].trans.localPosition = pos;
				}
			}
		}
		
		if (!needWaiting) {
			// Scans when a rescan was asked for or after a user swap cleared matrixScanned.
			if (matrixRescan || !matrixScanned) {
				matrixRescan = false;
				var matrix = new MatchStones[stoneMatrix.Length];
				for (int i = 0; i < 8; i++) {
					for (int j = 0; j < 8; j++) {
						int num = i*8+j;
						if (!stoneMatrixEnabled[num]) continue;
						if (stoneMatrix[num].updatePosition) continue;
						// CheckMatch reports only the first pattern; each hit joins its three
						// cells to a group, reusing one a cell already has. For four in a row in
						// cells 10 to 13, cell 10 starts group G with 10 to 12, cell 11 adds 13 to
						// G, and cells 12 and 13 find all their cells taken, so matrix holds G
						// four times.
						int dir = CheckMatch(num);
						switch (dir) {
							case 1:
								CheckNewStoneInMatch(matrix, num, num-1, num-2);
								break;
							case 2:
								CheckNewStoneInMatch(matrix, num, num+1, num+2);
								break;
							case 3:
								CheckNewStoneInMatch(matrix, num, num-8, num-16);
								break;
							case 4:
								CheckNewStoneInMatch(matrix, num, num+8, num+16);
								break;
							case 5:
								CheckNewStoneInMatch(matrix, num, num-1, num+1);
								break;
							case 6:
								CheckNewStoneInMatch(matrix, num, num-8, num+8);
								break;
							default:
								break;
						}
					}
				}
				// Collects each group once by reference, since every cell of a group points to the
				// same object.
				int count = 0;
				var matches = new MatchStones[matrix.Length];
				foreach (MatchStones m in matrix) {
					if (m == null || m.count == 0) continue;
					bool found = false;
					for (int i = 0; i < count; i++) {
						if (matches[i] == m) {
							found = true;
							break;
						}
					}
					if (found) continue;
					matches[count] = m;
					count++;
				}
				foreach (MatchStones m in matches) {
					if (m == null) continue;
					var pos = m.GetCenter();
					// Any group other than the one holding the user's swapped cell counts as
					// automatic; userMatch is cleared once its group is scored.
					if (m != userMatch) {
						autoMatchCount++;
						if (autoMatchCount == 1) {
							var obj = (GameObject)Instantiate(spritePrefab);
							var trans = obj.transform;
							trans.parent = stoneZoom.parent;
							trans.localPosition = new Vector3(pos.x, pos.y - 0.5f, -4);
							trans.localScale = new Vector3(0.8f, 0.8f, 1);
							var sprite = (SpriteData)trans.GetComponentInChildren(typeof(SpriteData));
							sprite.frameNumber = 7;
							StartCoroutine(ShowPoints(obj));
						}
					} else {
						userMatch = null;
					}
					var obj2 = (GameObject)Instantiate(spritePrefab);
					var trans2 = obj2.transform;
					trans2.parent = stoneZoom.parent;
					trans2.localPosition = new Vector3(pos.x, pos.y, -4);
					trans2.localScale = new Vector3(0.6f, 0.6f, 1);
					var sprite2 = (SpriteData)trans2.GetComponentInChildren(typeof(SpriteData));
					// A count of 3 scores 10, 4 scores 20, any other count 50.
					switch (m.count) {
						case 3:
							score += 10;
							scoreText.text = score.ToString();
							sprite2.frameNumber = 4;
							StartCoroutine(ShowPoints(obj2));
							break;
						case 4:
							score += 20;
							scoreText.text = score.ToString();
							sprite2.frameNumber = 5;
							StartCoroutine(ShowPoints(obj2));
							break;
						default:
							score += 50;
							scoreText.text = score.ToString();
							sprite2.frameNumber = 6;
							StartCoroutine(ShowPoints(obj2));
							break;
					}
				}
				// Skipped on the scan right after a user swap: that match already played its clips
				// at the click, and its vanishing stones request the drop themselves.
				if (matrixScanned && count > 0) {
					PlaySFX(stoneMatchAuto);
					shiftStonesDown = true;
				}
				matrixScanned = true;
			}
		}
		// Walks rows from the bottom. Each empty cell takes the nearest enabled stone above in its
		// column, and that source is marked empty so it is filled when the walk reaches its row.
		// With nothing above, a pooled stone with any random frame starts above the board, the
		// first one row height above row 0, the next two, and falls in; the rescan then finds
		// chain matches.
		if (!needWaiting && shiftStonesDown) {
			matrixRescan = true;
			shiftStonesDown = false;
			var rowFullness = new int[8];
			var columnFullness = new int[8];
			for (int row = 7; row >= 0; row--) {
				for (int col = 0; col < 8; col++) {
					int cur = row * 8 + col;
					if (stoneMatrixEnabled[cur]) continue;
					bool found = false;
					int i = row;
					do {
						i--;
						if (i >= 0) {
							int shift = i * 8 + col;
							if (stoneMatrixEnabled[shift]) {
								found = true;
								columnFullness[col]++;
								stoneMatrixEnabled[cur] = enabled;
								stoneMatrixEnabled[shift] = false;
								stoneMatrix[cur] = stoneMatrix[shift];
								stoneMatrix[cur].isFalling = true;
								stoneMatrix[cur].updatePosition = true;
								stoneMatrix[cur].scaleState = -1;
							}
						} else {
							found = true;
							columnFullness[col]++;
							rowFullness[col]++;
							stoneMatrixEnabled[cur] = enabled;
							stoneMatrix[cur] = PopStone();
							stoneMatrix[cur].isFalling = true;
							stoneMatrix[cur].updatePosition = true;
							stoneMatrix[cur].scaleState = -1;
							stoneMatrix[cur].sprite.frameNumber = Random.Range(0, 7);
							stoneMatrix[cur].trans.localScale = new Vector3(stoneScale, stoneScale, 1);
							stoneMatrix[cur].trans.localPosition = new Vector3(col * stoneShiftX , rowFullness[col] * stoneShiftY, 0);
						}
					} while (!found);
				}
			}
		}
		// The zoom copy grows toward 0.5 while its alpha fades from 0.7; below 0.04 it is cleared
		// and stops updating.
		if (stoneZoomEnabled) {
			stoneZoom.localScale = Vector3.Lerp(stoneZoom.localScale, new Vector3(0.5f, 0.5f, 1), 7 * Time.smoothDeltaTime);
			if (stoneZoomMaterial.color.a > 0.04f) {
				stoneZoomMaterial.color = Color.Lerp(stoneZoomMaterial.color, new Color(0.5f, 0.5f , 0.5f, 0), 7 * Time.smoothDeltaTime);
			} else {
				stoneZoomMaterial.color = Color.clear;
				stoneZoomEnabled = false;
			}
		}
		// The overlay copies the selected stone's scale so it follows hover growth.
		if (stoneOverlayNumber != -1) {
			stoneOverlayMaterial.color = new Color(0.5f, 0.5f, 0.5f, Mathf.PingPong(Time.time, 0.7f));
			stoneOverlay.localScale = stoneMatrix[stoneOverlayNumber].trans.localScale;
		}
		// P toggles pause: Time.timeScale 0 halts the time-scaled animations and waits, and touch
		// input and the back button stay off until resumed.
		if (Input.GetKeyDown(KeyCode.P)) {
			pauseButton.hide = !pauseButton.hide;
			if (pauseButton.hide) {
				touchControl.enabled = true;
				backButton.damp = 1;
				backButton.hide = false;
				sortButton.damp = 1;
				sortButton.hide = false;
				Time.timeScale = 1;
			} else {
				touchControl.enabled = false;
				backButton.damp = 0;
				backButton.hide = true;
				Time.timeScale = 0;
			}
		}
		// Everything below needs busy clear. StartCoroutine runs GameOver up to its first yield at
		// once, so busy is already set by the next frame and it starts only once.
		if (busy) return;
		if (barScale == 1) StartCoroutine(GameOver());
		if (backButton.status != ButtonStatus.None) {
			backButton.status = ButtonStatus.None;
			busy = true;
			StartCoroutine(ExitGame());
			return;
		}
		if (sortButton.status == ButtonStatus.Pushed) {
			sortButton.status = ButtonStatus.None;
			StartCoroutine(SortTable());
			return;
		}
		if (!sparkScript.enabled) {
			// The spark is asked to blink on a random stone only while its component reports
			// disabled.
			sparkScript.Blink(stoneMatrix[Random.Range(0, stoneMatrix.Length-1)].trans);
		}
		int index = -1;
		// Pointer in board space, tested against each cell centre with half sizes 0.23 by 0.2115,
		// smaller than the spacing, so gaps between stones select nothing.
		var mousePos = (Vector2)(Camera.main.ScreenToWorldPoint(Input.mousePosition) - first.localPosition);
		for (int i = 0; i < 8; i++) {
			for (int j = 0; j < 8; j++) {
				int num = i*8+j;
				// Stones in sort or vanishing states are never hovered or selected. A hovered
				// stone is lifted to z -2 and grows; the last one found sets index.
				if (stoneMatrix[num].scaleState > 2) continue;
				if (!stoneMatrix[num].updatePosition && !stoneMatrix[num].isFalling && mousePos.y > i * -stoneShiftY - 0.2115f && mousePos.y < i * -stoneShiftY + 0.2115f && mousePos.x > j*stoneShiftX - 0.23f && mousePos.x < j*stoneShiftX + 0.23f) {
					stoneMatrix[num].trans.localPosition = new Vector3(stoneMatrix[num].trans.localPosition.x, stoneMatrix[num].trans.localPosition.y, -2);
					stoneMatrix[num].scaleState = 1;
					index = num;
				} else if (stoneMatrix[num].scaleState == 1) {
					stoneMatrix[num].scaleState = 0;
				}
			}
		}
		// Clicks are ignored while anything vanishes or slides.
		if (Input.GetMouseButtonDown(0) && index != -1 && !needWaiting) {
			PlaySFX(stoneSelected);
			stoneZoomEnabled = true;
			var stonePos = (Vector2)stoneMatrix[index].trans.localPosition;
			stoneZoom.localPosition = new Vector3(stonePos.x, stonePos.y, -3);
			stoneZoom.localScale = scaleDown;
			stoneZoomSprite.frameNumber = stoneMatrix[index].sprite.frameNumber;
			stoneZoomMaterial.color = new Color(0.5f, 0.5f , 0.5f, 0.7f);
			if (stoneOverlayNumber != -1) {
				// Adjacent means one column apart in the same row, or one row apart; the row test
				// rejects 15 and 16, which are in rows 1 and 2.
				if (((index == stoneOverlayNumber+1 || index == stoneOverlayNumber-1) && index / 8 == stoneOverlayNumber / 8) || index == stoneOverlayNumber+8 || index == stoneOverlayNumber-8) {
					// Swaps only array entries; the stones keep their positions until
					// updatePosition slides them. CheckMatch is tried first at index, which now
					// holds the previously selected stone, then at the old cell, and the matching
					// cell goes into userMatchPos.
					SwapStones(stoneOverlayNumber, index);
					int match = CheckMatch(index);
					if (match == 0) {
						match = CheckMatch(stoneOverlayNumber);
						if (match != 0) {
							userMatchPos = stoneOverlayNumber;
						}
					} else {
						userMatchPos = index;
					}
					// No match: the swap is undone and the clicked stone becomes the selection.
					if (match == 0) {
						SwapStones(stoneOverlayNumber, index);
						stoneOverlay.localPosition = new Vector3(stonePos.x, stonePos.y, -3);
						stoneOverlay.localScale = stoneMatrix[index].trans.localScale;
						stoneOverlaySprite.frameNumber = stoneZoomSprite.frameNumber;
						stoneOverlayNumber = index;
					} else {
						// A successful swap uses a move; at zero the level ends through GameOver
						// in demo mode at level 2, otherwise through PlayNextLevel. It also resets
						// the automatic count, clears matrixScanned so the scan treats this match
						// as the user's, and starts both slides.
						counter--;
						if (counter < 1) {
							if (demoMode && level == 2) {
								StartCoroutine(GameOver());
							} else {
								StartCoroutine(PlayNextLevel());
							}
						}
						counterText.text = counter.ToString();
						autoMatchCount = 0;
						PlaySFX(stoneMoving);
						PlaySFX(stoneMatch, 0.5f);
						matrixScanned = false;
						stoneMatrix[stoneOverlayNumber].updatePosition = true;
						stoneMatrix[index].updatePosition = true;
						stoneOverlayNumber = -1;
						stoneOverlay.localPosition = new Vector3(-5,-5,-5);
					}
					return;
				}
			}
			// Not adjacent to a selection, or none yet: the clicked stone becomes the selection.
			var particle = (GameObject)GameObject.Instantiate(particlePrefab);
			particle.transform.parent = stoneZoom.parent;
			particle.transform.localPosition = new Vector3((index % 8) * stoneShiftX , (index / 8) * -stoneShiftY, -3);
			stoneOverlay.localPosition = new Vector3(stonePos.x, stonePos.y, -3);
			stoneOverlay.localScale = stoneMatrix[index].trans.localScale;
			stoneOverlaySprite.frameNumber = stoneZoomSprite.frameNumber;
			stoneOverlayNumber = index;
		}
	}
	
	/// <summary>
	/// Raises the static level before reloading the game scene, so the new level gets 5 more moves.
	/// With fill below 0.9, frame 10 shows beside a label picked by fill: under 0.3 frame 13, under
	/// 0.6 frame 12, otherwise 11. Frame 15 follows, and the reload keeps doorsOpened true.
	/// </summary>
	IEnumerator PlayNextLevel() {
		busy = true;
		level++;
		yield return new WaitForSeconds(1);
		var spriteLevel = (GameObject)GameObject.Instantiate(spritePrefab);
		var trLevel = spriteLevel.transform;
		trLevel.parent = transform;
		trLevel.localPosition = new Vector3(0.72f, 0.3f, -3);
		if (barScale < 0.9f) {
			PlaySFX(timeBonusSound);
			StartCoroutine(ShowLabelZoom(trLevel, 10, 0.2f, new Vector3(0.9f, 0.9f, 1)));
			var spriteBonus = (GameObject)Instantiate(spritePrefab);
			var trBonus = spriteBonus.transform;
			trBonus.parent = transform;
			trBonus.localPosition = new Vector3(0.72f, -0.3f, -3);
			if (barScale < 0.3f) {
				yield return StartCoroutine(ShowLabelZoom(trBonus, 13, 0.2f, Vector3.one));
			} else if (barScale < 0.6f) {
				yield return StartCoroutine(ShowLabelZoom(trBonus, 12, 0.2f, Vector3.one));
			} else {
				yield return StartCoroutine(ShowLabelZoom(trBonus, 11, 0.2f, Vector3.one));
			}
			Destroy(spriteBonus);
		}
		yield return StartCoroutine(ShowLabelZoom(trLevel, 15, 0.2f, new Vector3(0.9f, 0.9f, 1)));
		Destroy(spriteLevel);
		yield return new WaitForSeconds(0.3f);
		Application.LoadLevel("game");
	}
	
	/// <summary>
	/// Shows the frame on a per-object material copy, grows toward scale until val reaches 0.1,
	/// then fades alpha over the same span. The exit test ignores damp while the step uses it, so
	/// damp 1 gives 0.2 s per phase and damp 0.2 gives 1 s. The local timeMaterial and timeSprite
	/// shadow the fields, which stay untouched.
	/// </summary>
	IEnumerator ShowLabelZoom(Transform trans, int frame, float damp, Vector3 scale) {
		trans.localScale = Vector3.zero;
		yield return new WaitForSeconds(0.2f);
		var timeMaterial = ((MeshRenderer)trans.GetComponentInChildren(typeof(MeshRenderer))).material;
		timeMaterial.color = Color.gray;
		var timeSprite = (SpriteData)trans.GetComponent(typeof(SpriteData));
		timeSprite.frameNumber = frame;
		timeSprite.Show();
		var damp2 = 1;
		float val = 0;
		while (true) {
			trans.localScale = Vector3.Lerp(trans.localScale, scale, val);
			yield return null;
			val += 0.5f * damp * Time.smoothDeltaTime;
			if (val >= 0.1f * damp2) break;
		}
		float val2 = 0;
		while (true) {
			trans.localScale = Vector3.Lerp(trans.localScale, scale, val);
			timeMaterial.color = Color.Lerp(timeMaterial.color, new Color(0.5f, 0.5f, 0.5f, 0), val2);
			yield return null;
			val += 0.5f * damp * Time.smoothDeltaTime;
			val2 += 0.5f * damp * Time.smoothDeltaTime;
			if (val2 >= 0.1f * damp2) break;
		}
		timeMaterial.color = Color.clear;
	}
	
	/// <summary>
	/// Returns at once if all three cells already have groups. Otherwise it reuses the first
	/// existing group among them, or a new one, so lines sharing a cell, such as an L, join one
	/// group.
	/// </summary>
	void CheckNewStoneInMatch(MatchStones[] matrix, int pos1, int pos2, int pos3) {
		if (matrix[pos1] != null && matrix[pos2] != null && matrix[pos3] != null) return;
		MatchStones stoneMatch;
		if (matrix[pos1] != null) {
			stoneMatch = matrix[pos1];
		} else if (matrix[pos2] != null) {
			stoneMatch = matrix[pos2];
		} else if (matrix[pos3] != null) {
			stoneMatch = matrix[pos3];
		} else {
			stoneMatch = new MatchStones();
		}
		stoneMatch.AddNewStone(pos1, stoneMatrix[pos1].trans.localPosition);
		stoneMatch.AddNewStone(pos2, stoneMatrix[pos2].trans.localPosition);
		stoneMatch.AddNewStone(pos3, stoneMatrix[pos3].trans.localPosition);
		matrix[pos1] = stoneMatch;
		matrix[pos2] = stoneMatch;
		matrix[pos3] = stoneMatch;
		PushStone(pos1);
		PushStone(pos2);
		PushStone(pos3);
		// Found matches ask for another scan once the board settles.
		matrixRescan = true;
		if (userMatchPos != -1) {
			if (userMatchPos == pos1 || userMatchPos == pos2 || userMatchPos == pos3) {
				userMatchPos = -1;
				userMatch = stoneMatch;
			}
		}
	}
	
	/// <summary>
	/// Floats the sprite 0.5 up: until val reaches 0.05 (0.5 s), then on to 0.5 (4.5 s more) while
	/// alpha reaches 0 in the first 0.5 s of that phase; then the object is destroyed.
	/// </summary>
	IEnumerator ShowPoints(GameObject obj) {
		var trans = obj.transform;
		var material = ((MeshRenderer)trans.GetComponentInChildren(typeof(MeshRenderer))).material;
		var endPos = trans.localPosition + new Vector3(0, 0.5f, 0);
		float val = 0;
		while (true) {
			trans.localPosition = Vector3.Lerp(trans.localPosition, endPos, val);
			yield return null;
			val += 0.1f * Time.smoothDeltaTime;
			if (val >= 0.05) break;
		}
		float val1 = 0;
		while (true) {
			trans.localPosition = Vector3.Lerp(trans.localPosition, endPos, val);
			material.color = Color.Lerp(Color.gray, new Color(0.5f, 0.5f, 0.5f, 0), val1);
			yield return null;
			val += 0.1f * Time.smoothDeltaTime;
			val1 += 2 * Time.smoothDeltaTime;
			if (val >= 0.5f) break;
		}
		Destroy(obj);
	}
	
	void SwapStones(int stone1, int stone2) {
		var temp = stoneMatrix[stone1];
		stoneMatrix[stone1] = stoneMatrix[stone2];
		stoneMatrix[stone2] = temp;
	}
		
	/// <summary>
	/// Skips disabled cells and stones already past state 2, so a stone in two matches, or being
	/// sorted, is pushed only once.
	/// </summary>
	void PushStone(int pos) {
		if (!stoneMatrixEnabled[pos] || stoneMatrix[pos].scaleState > 2) return;
		freeStonesPos++;
		freeStones[freeStonesPos] = stoneMatrix[pos];
		freeStones[freeStonesPos].scaleState = 4;
	}
	
	/// <summary>
	/// Shows the top stone and pops it; the caller places and sizes it.
	/// </summary>
	Stone PopStone() {
		freeStones[freeStonesPos].sprite.Show();
		freeStonesPos--;
		return freeStones[freeStonesPos+1];
	}
	
	bool Validate(int pos, int frame) {
		return stoneMatrix[pos].sprite.frameNumber == frame;
	}
	
	/// <summary>
	/// Returns the first pattern the stone at pos completes with two same-frame neighbours: 1 two
	/// left, 2 two right, 3 two above, 4 two below, 5 left and right, 6 above and below, 0 none.
	/// The x and y bounds keep horizontal checks inside the row.
	/// </summary>
	int CheckMatch(int pos) {
		int frame = stoneMatrix[pos].sprite.frameNumber;
		int x = pos % 8;
		int y = pos / 8;
		if (x > 1 && Validate(pos - 1, frame) && Validate(pos - 2, frame)) {
			return 1;		
		}
		if (x < 6 && Validate(pos + 1, frame) && Validate(pos + 2, frame)) {
			return 2;
		}
		if (y > 1 && Validate(pos - 8, frame) && Validate(pos - 16, frame)) {
			return 3;
		}
		if (y < 6 && Validate(pos + 8, frame) && Validate(pos + 16, frame)) {
			return 4;
		}
		if (x > 0 && x < 7 && Validate(pos - 1, frame) && Validate(pos + 1, frame)) {
			return 5;
		}
		if (y > 0 && y < 7 && Validate(pos - 8, frame) && Validate(pos + 8, frame)) {
			return 6;
		}
		return 0;
	}
}
