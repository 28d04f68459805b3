/*
 * Runs one round of a worm game. Menu buttons call StartGame, which builds the worm's segments and
 * first victims, schedules WormUpdate, PitchReading, BotUpdate and PropUpdate on fixed repeats,
 * and starts the countdown that enables jumping. Joystick, tilt and space-key input feed WormJump.
 * Update detects landing, FixedUpdate drags each segment after the one ahead, and WormUpdate moves
 * the leader, eats nearby victims and spawns more. Health changes go through takeHealth and
 * giveHealth, and wormDeath cancels the repeats and breaks the worm apart. Other scripts reach the
 * game through the static manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class GAME_MANAGER : MonoBehaviour
{
	[Header ("App Settings")]
	public GameState gameState;

	[Header ("Cached Variables")]
	public UIManager screen;
	public AudioManager soundManager;
	public InputManager input;
	public WormManager worm;
	public CameraManager camMan;

	[HideInInspector]
	public GAME_JOYSTICK joystick;
	public Prefabs prefabs;
	public List<Transform> Collidables;
	public List<Transform> threats;
	public Transform buildings, props;
	public List<Texture2D> buildingTextures;
	public ParticleSystem bloodTrail;
	public float bloodEmission = 0f;
	public Image hurtScreen;


	public Gradient hurtAnimation;
	public Gradient flashAnimation;
	public GameObject Debris;
	public Gradient WormColors;

	/// <summary>
	/// Next time a building hit may spawn debris, sound and shake; WormUpdate pushes it fireRate
	/// seconds ahead.
	/// </summary>
	private float nextFire = 0.0F;
	public float fireRate = 0.2f;


	[Header ("Cached Variables")]
	public List<WormStat> wormTypes;
	public float hurtPower = 0;
	public float myMass = 0;
	public int score = 0;
	public int hull = 0;
	public int killCount = 0;
	public int wantedLevel = 0;

	public WormStat currentWorm;


	/// <summary>
	/// Assigned in Start. GAME_SEGMENT reads currentWorm through it, so it must be set before any
	/// segment is created.
	/// </summary>
	public static GAME_MANAGER manager;

	public Text countDown;
	public bool canJump = false;
	public float countShake = 0;
	public Vector2 countBase = new Vector2 (0f, 100);

	public Button pick1, pick2, pick3;
	public List<GameObject> dirt;
	public Transform dustHolder;
	public ParticleSystem dust1;
	public ParticleSystem dust2;
	public float jumpTimer = 3.1f;

	public GameObject tutorial;

	/// <summary>
	/// Time after which the tutorial appears if the worm is still underground. StartGame sets it 7
	/// seconds ahead, and each landing resets it to jumpTimer seconds ahead.
	/// </summary>
	private float lastJump;
	public bool tutorialNeeded = true;
	public Gradient variants;
	public Light targetLight;
	public GameObject outofBounds;

	public GameObject currentTarget;
	private float f = 0;
	private float h = 0;

	public Text ScoreText;
	public Transform scoreAnim;
	public Transform healthAnim;

	

	void Start ()
	{
		manager = this;
		Screen.SetResolution (460, 740, false);

		Application.targetFrameRate = 80;
		QualitySettings.vSyncCount = 0;

		// Textures are picked by child name. A building named 2 uses the second texture, and 4 and
		// Other share the fourth. Any other name keeps its texture but still gets a random tint.
		foreach (Transform child in buildings) {
			if (child.transform.name == "1") {
				child.GetComponent<MeshRenderer> ().material.SetTexture ("_TEX", buildingTextures [0]);
			}
			if (child.transform.name == "2") {
				child.GetComponent<MeshRenderer> ().material.SetTexture ("_TEX", buildingTextures [1]);
			}
			if (child.transform.name == "3") {
				child.GetComponent<MeshRenderer> ().material.SetTexture ("_TEX", buildingTextures [2]);
			}
			if (child.transform.name == "4" || child.transform.name == "Other") {
				child.GetComponent<MeshRenderer> ().material.SetTexture ("_TEX", buildingTextures [3]);
			}
			child.GetComponent<MeshRenderer> ().material.SetColor ("_COL", variants.Evaluate (Random.Range (0f, 1f)));
		}
	}

	void StartGame (int index)
	{

		// WormStat is a struct, so currentWorm is a copy, and the colour set below does not change
		// the entry in wormTypes.
		currentWorm = wormTypes [index];
		myMass = currentWorm.startingMass;

		screen.game.SetActive (true);
		worm.wormieLeader.transform.position = new Vector3 (Random.Range (-75f, 75f), 0, Random.Range (-75f, 75f));
		currentWorm.col = WormColors.Evaluate (Random.Range (0f, 1f));
		// All segments spawn on the leader and spread out as FixedUpdate drags them. The first
		// segment gets the head pieces and the last gets the tail pieces.
		for (var i = 0; i < currentWorm.startingLength; i++) {
			var segs = Instantiate (worm.segment, worm.wormieLeader.transform.position, transform.rotation);
			segs.transform.localScale = segs.transform.localScale * currentWorm.startingMass;
			segs.GetComponent<MeshRenderer> ().material.SetColor ("_COL", currentWorm.col); 
			segs.transform.name = "SEGMENT";
			worm.segments.Add (segs.transform); 
			if (i == 0) {
				segs.GetComponent<GAME_SEGMENT> ().setHead ();
			}
			if (i == currentWorm.startingLength - 1) {
				segs.GetComponent<GAME_SEGMENT> ().setTail ();
			} else {

				if (i != 0 || i == currentWorm.startingLength) {
					segs.GetComponent<GAME_SEGMENT> ().setBody ();
				}
			}
		}
		// Each victim is placed by casting down from height 20 at a random point in the 160 by 160
		// square around the origin, then sitting 1.3 above whatever is hit. With no hit it stays
		// at height 20.
		for (var i = 0; i < 30; i++) {
			var postit = new Vector3 (Random.Range (-80f, 80f), 20, Random.Range (-80f, 80f));
			RaycastHit hit;
			if (Physics.Raycast (postit, -Vector3.up, out hit)) {
				postit = hit.point + (Vector3.up * 1.3f);
			}
			var victim = Instantiate (prefabs.foot_victim, postit, transform.rotation);
			victim.GetComponent<MeshRenderer> ().material.SetColor ("_COL", Color.red);
			Collidables.Add (victim.transform);
			victim.transform.name = "Victim";
		}
		// These repeats run until wormDeath calls CancelInvoke.
		InvokeRepeating ("WormUpdate", 0.01f, 0.01f);
		InvokeRepeating ("PitchReading", 0.1f, 0.1f);
		InvokeRepeating ("BotUpdate", 0.1f, 0.1f);
		InvokeRepeating ("PropUpdate", 0.4f, 0.4f);
		// The joystick component is added only on the first game and reused afterwards.
		if (joystick == null) {
			screen.joystick.gameObject.AddComponent<GAME_JOYSTICK> ();
			joystick = screen.joystick.GetComponent<GAME_JOYSTICK> ();
		}
		gameState = GameState.Play;
		StartCoroutine ("CountDown");
		screen.Health.text = hull.ToString ();
		lastJump = Time.time + 7f;	
	}



	/// <summary>
	/// Segment 0 trails a point 0.8 below the leader along the leader's down axis. Inside
	/// FixedUpdate, Time.deltaTime is the fixed step, so with a 0.02 s step the head closes 12 ×
	/// 0.02 = 0.24 of the gap each step.
	/// </summary>
	void FixedUpdate ()
	{
		if (gameState == GameState.Play) {
			GameInput ();

			for (int i = 0; i < worm.segments.Count; i++) {
				if (i == 0) {
				
					worm.segments [i].position = Vector3.Lerp (worm.segments [i].position, worm.wormieLeader.transform.position + (-worm.wormieLeader.transform.up * 0.8f), 12f * Time.deltaTime);
					worm.segments [i].transform.LookAt (worm.wormieLeader.transform.position + (-worm.wormieLeader.transform.up * 0.8f));


				} else if (!worm.stiff) {

					// Each body segment lerps toward a spot behind the one ahead, spaced by 0.1
					// times startingMass, and slowly turns toward it. While stiff at the start of
					// a jump, segments snap to a fixed 0.1 spacing and face the one ahead at once,
					// so the body stays straight as it launches.
					worm.segments [i].position = Vector3.Lerp (worm.segments [i].position, worm.segments [i - 1].position + (-worm.segments [i - 1].transform.forward * 0.1f) * currentWorm.startingMass, 13f * Time.deltaTime);


					Vector3 vectorToTarget = worm.segments [i - 1].transform.position - worm.segments [i].position;      
					Quaternion rotation = Quaternion.LookRotation (vectorToTarget);      
					worm.segments [i].rotation = Quaternion.Slerp (worm.segments [i].rotation, rotation, 6f * Time.deltaTime);       

				} else {
					worm.segments [i].position = worm.segments [i - 1].position + (-worm.segments [i - 1].transform.forward * 0.1f);
					worm.segments [i].transform.LookAt (worm.segments [i - 1].position); 
		

				}

			}
		}		
	}

	void Update ()
	{
		// In the menu the camera rig only spins, at 5 degrees a second.
		if (gameState == GameState.Menu) {
			camMan.camRot.transform.Rotate (0f, 5f * Time.deltaTime, 0f);

		} else if (gameState == GameState.Play) {
			// The countdown label jitters by up to 5 times countShake units, and the shake decays
			// each frame.
			countDown.transform.localPosition = countBase + (new Vector2 (Random.Range (-5f, 5f), Random.Range (-5f, 5f)) * countShake);
			countShake = Mathf.Lerp (countShake, 0, 3.5f * Time.deltaTime);
			CameraUpdate ();
			UIUpdate ();

			// The leader is at or below the ground while pinned underground or after falling back
			// from a jump. A non-kinematic body here means a jump has just ended, so this block
			// runs once per landing. It sets the tutorial timer and the tilt-jump cooldown,
			// freezes the body again, plays effects and pushes nearby props.
			if (worm.wormieLeader.transform.position.y <= worm.groundData.y) {
				input.jumping = false;
				if (!worm.wormieLeader.GetComponent<Rigidbody> ().isKinematic) {
					lastJump = Time.time + jumpTimer;
					input.nextFire = Time.time + input.fireRate;
					worm.wormieLeader.GetComponent<Rigidbody> ().isKinematic = true;
					soundManager.landing.Play ();
					camMan.screenShake = 1f;
					var d = Instantiate (dirt [Random.Range (0, 2)], worm.wormieLeader.transform.position + (-Vector3.up * 1.2f), Quaternion.identity);
					Destroy (d.gameObject, 5);
					foreach (AudioSource roar in soundManager.roars) {
						roar.Stop ();
					}
					WormLand ();
				} 
				// The tutorial shows only until the first jump, since WormJump clears
				// tutorialNeeded.
				if (Time.time > lastJump) {
					if (tutorialNeeded == true) {
						tutorial.SetActive (true);
					} 
				}  
			}
		} else if (gameState == GameState.Death) {
			// After death, the hurt overlay fades using the flash gradient instead of the hurt
			// one.
			hurtPower = Mathf.Lerp (hurtPower, 0, 2f * Time.deltaTime);
			hurtScreen.color = flashAnimation.Evaluate (hurtPower);
		}
	}

	/// <summary>
	/// Runs every 0.01 s from StartGame. It moves the leader relative to the camera rig's heading,
	/// so pushing up goes where the camera faces. It then finds the ground under the leader by
	/// casting down from height 20 against groundMask; groundData keeps its old value if nothing is
	/// hit.
	/// </summary>
	public void WormUpdate ()
	{	
		worm.wormieLeader.GetComponent<Rigidbody> ().MovePosition (worm.wormieLeader.transform.position + (camMan.camRot.transform.forward * input.f * 5.5f * currentWorm.speed * Time.deltaTime) + (camMan.camRot.transform.right * input.h * 5.5f * currentWorm.speed * Time.deltaTime));
		worm.wormieLeader.transform.GetChild (1).rotation = worm.segments [0].rotation;
		worm.wormHeight.transform.position = worm.wormieLeader.transform.position;
		worm.wormHeight.transform.position = new Vector3 (worm.wormieLeader.transform.position.x, 20f, worm.wormieLeader.transform.position.z); 
		RaycastHit hit;
		if (Physics.Raycast (worm.wormHeight.transform.position, -Vector3.up, out hit, Mathf.Infinity, worm.groundMask)) {
			worm.groundData = hit.point;
		}
		// Underground, the swell marker sits on the ground and the leader is held 1 unit below it.
		// In the air, an extra downward impulse pulls the leader back.
		if (input.jumping == false) {
			worm.wormSwell.transform.position = worm.groundData;
			worm.wormSwell.gameObject.SetActive (true);
			dustHolder.position = Vector3.zero;
			targetLight.enabled = false;
		} else {
			worm.wormSwell.gameObject.SetActive (false);
			worm.wormieLeader.GetComponent<Rigidbody> ().AddForce (-Vector3.up * 5f * Time.deltaTime, ForceMode.Impulse);
			dustHolder.position = worm.segments [0].position;
			targetLight.enabled = true;
		}
		if (input.jumping == false) {
			worm.wormieLeader.transform.position = new Vector3 (worm.wormieLeader.transform.position.x, worm.groundData.y - 1f, worm.wormieLeader.transform.position.z);
		} 
		hurtPower = Mathf.Lerp (hurtPower, 0, 3f * Time.deltaTime);
		hurtScreen.color = hurtAnimation.Evaluate (hurtPower);
		// Iterates a copy because eaten victims are removed from Collidables inside the loop. Only
		// victims within 2 units of the head during a jump are eaten. Each one adds a segment,
		// heals 6, scores 30, may spawn threats and spawns a replacement victim.
		foreach (Transform victim in Collidables.ToArray ()) 
		{
			var distance = Vector3.Distance (victim.position, worm.segments [0].position);

			if (distance <= 2f && input.jumping) 
			{
				scoreAnim.transform.localScale = new Vector3 (1.5f, 1.5f, 1.5f);
				AddSegment ();
				if (victim.transform.name == "Horseback" && victim.GetComponent<GAME_HORSE> ().myCart) {
					Destroy (victim.GetComponent<GAME_HORSE> ().myCart.gameObject, 5f);
				}

				var bl = Instantiate (prefabs.blood, victim.position, Random.rotation);
				Destroy (bl.gameObject, 3f);
				giveHealth (6);
				bloodEmission = bloodEmission + 150;					
				Collidables.Remove (victim.transform);
				score += 30;
				killCount += 1;
				Destroy (victim.gameObject);	
			
				CheckKills ();
				SpawnVictim ();
			}
		}
		// Blood trail emission rises by 150 per kill and decays toward zero.
		bloodTrail.emissionRate = bloodEmission;
		bloodEmission = Mathf.Lerp (bloodEmission, 0f, 2f * Time.deltaTime);
		if (input.jumping == true) {			
			// A building within 1 unit ahead of the head while airborne throws debris at most once
			// per fireRate seconds.
			if (Physics.Raycast (worm.segments[0].position, worm.segments[0].forward, out hit, 1)) {
				if (hit.transform.tag == "BUILDING") {
				

					if (Time.time > nextFire) {
						var p = Instantiate (Debris, worm.segments [0].position, Random.rotation);
						Destroy(p, 5);
						nextFire = Time.time + fireRate;
						soundManager.buildingD [Random.Range (0, soundManager.buildingD.Count)].Play ();
						camMan.screenShake = 0.7f;
					}
				}
			}
		}
	}

	/// <summary>
	/// The camera follows the head while it is within 130 units of the origin and slowly turns
	/// toward the target from FindClosestEnemy. Beyond that radius it stops following and shows the
	/// out-of-bounds notice.
	/// </summary>
	public void CameraUpdate ()
	{
	
		var dis = Vector3.Distance (worm.segments [0].position, Vector3.zero);
		if (dis <= 130) {
			camMan.camHolder.transform.position = Vector3.Lerp (camMan.camHolder.transform.position, worm.segments [0].position, 5f * Time.deltaTime);
			if (outofBounds.active) {
				outofBounds.SetActive (false);
			}
			currentTarget = FindClosestEnemy ();
			if (currentTarget) {					
				Vector3 vectorToTarget = currentTarget.transform.position - camMan.camRot.position;      
				Quaternion rotation = Quaternion.LookRotation (vectorToTarget);      

				rotation.x = 0f;
				rotation.z = 0f;

				camMan.camRot.rotation = Quaternion.Slerp (camMan.camRot.rotation, rotation, 0.05f * Time.deltaTime);
			}
		} else {
			if (!outofBounds.active) {
				outofBounds.SetActive (true);
			}
		}

		// Shake offsets the camera randomly inside a sphere of radius screenShake, which decays
		// each frame.
		camMan.gameCam.transform.localPosition = Random.insideUnitSphere * camMan.screenShake;
		camMan.screenShake = Mathf.Lerp (camMan.screenShake, 0, 3 * Time.deltaTime);
	}

	/// <summary>
	/// Compares squared distances from this object's own position, not the worm's, to every object
	/// tagged VICTIM. If none are found, it returns whatever currentTarget already held.
	/// </summary>
	GameObject FindClosestEnemy ()
	{
		GameObject[] gos = GameObject.FindGameObjectsWithTag ("VICTIM");
		var distance = Mathf.Infinity;
		Vector3 position = transform.position;

		foreach (GameObject go in gos) {
			Vector3 diff = go.transform.position - position;
			var curDistance = diff.sqrMagnitude;
			if (curDistance < distance) {
				

				currentTarget = go;
				distance = curDistance;
			}				
		}
		return currentTarget;
	}

	/// <summary>
	/// Runs every 0.1 s and drives only foot victims and gunslingers; horseback entries are
	/// skipped.
	/// </summary>
	public void BotUpdate ()
	{

		foreach (Transform victim in Collidables) {
			if (victim.transform.name == "Victim" || victim.transform.name == "GunSlinger") {
				victim.GetComponent<GAME_VICTIM> ().BotUpdate ();
			}
		}
	}

	/// <summary>
	/// Runs every 0.4 s and only while the joystick is deflected, so props react here only while
	/// the player steers. While underground, posts within 2.2 units turn to face the leader.
	/// Barrels and carts within 6 units get an upward impulse scaled by their mass, plus a small
	/// random spin.
	/// </summary>
	public void PropUpdate ()
	{
		if (joystick.InputDirection.x != 0 || joystick.InputDirection.y != 0) {
			foreach (Transform prop in props) {
				if (prop.transform.name == "POST") {
					var distance = Vector3.Distance (worm.segments [0].transform.position, prop.position);
					if (distance <= 2.2f && !input.jumping) {
						prop.transform.LookAt (worm.wormieLeader.transform.position);
					}
				} else if (prop.transform.name == "BARREL") {
					var distance = Vector3.Distance (worm.segments [0].transform.position, prop.position);
					if (distance <= 6f && !input.jumping) {
						prop.GetComponent<Rigidbody> ().AddForce (Vector3.up * prop.GetComponent<Rigidbody> ().mass * 100f * Time.fixedDeltaTime, ForceMode.Impulse);
						prop.GetComponent<Rigidbody> ().AddTorque (new Vector3 (Random.Range (-1f, 1f), Random.Range (-1f, 1f), Random.Range (-1f, 1f)) * prop.GetComponent<Rigidbody> ().mass * 1f * Time.fixedDeltaTime, ForceMode.Impulse);
					}
				} else if (prop.transform.name == "CART") {
					var distance = Vector3.Distance (worm.segments [0].transform.position, prop.position);
					if (distance <= 6f && !input.jumping) {

						prop.GetComponent<Rigidbody> ().AddForce (Vector3.up * prop.GetComponent<Rigidbody> ().mass * 100f * Time.fixedDeltaTime, ForceMode.Impulse);
						prop.GetComponent<Rigidbody> ().AddTorque (new Vector3 (Random.Range (-1f, 1f), Random.Range (-1f, 1f), Random.Range (-1f, 1f)) * prop.GetComponent<Rigidbody> ().mass * 1f * Time.fixedDeltaTime, ForceMode.Impulse);
					}
				}
			}
		}
	}

	/// <summary>
	/// Eases the score and health icons back to normal size after takeHealth, giveHealth or a kill
	/// changes their scale.
	/// </summary>
	public void UIUpdate ()
	{
		scoreAnim.transform.localScale = Vector3.Lerp (scoreAnim.transform.localScale, new Vector3 (1f, 1f, 1f), 2f * Time.deltaTime);
		healthAnim.transform.localScale = Vector3.Lerp (healthAnim.transform.localScale, new Vector3 (1f, 1f, 1f), 2f * Time.deltaTime);
	}

	/// <summary>
	/// Called after each kill, once killCount has already risen. From the second kill on, each kill
	/// adds a gunslinger, and from the fifth on a horseback rider as well, so kill 5 spawns both.
	/// </summary>
	public void CheckKills ()
	{
		if (killCount > 1) {
			SpawnThreat ("Slinger");
			print ("Activity Spotted");
			if (killCount > 4) {
				print ("Calvary are inbount");
				SpawnThreat ("Horseback");
			}
		}
		screen.Score.text = score.ToString ();
	}

	/// <summary>
	/// The hurt flash is set after wormDeath, so when this hit kills the worm the death flash
	/// starts at full strength.
	/// </summary>
	public void takeHealth (int i)
	{
		hull -= i;
		healthAnim.transform.localScale = new Vector3 (0.7f, 0.7f, 0.7f);
		soundManager.hurts [Random.Range (0, soundManager.hurts.Count)].Play ();
		if (hull <= 0) {
			wormDeath ();
		}
		hurtPower = 1;
		screen.Health.text = hull.ToString ();
	}


	/// <summary>
	/// Clamps hull to the worm type's maxHull; with maxHull 20 and hull 17, healing 6 gives 20.
	/// </summary>
	public void giveHealth (int i)
	{
		hull += i;
		healthAnim.transform.localScale = new Vector3 (1.3f, 1.3f, 1.3f);
		if (hull >= currentWorm.maxHull) {
			hull = currentWorm.maxHull;
		}
		screen.Health.text = hull.ToString ();
	}

	/// <summary>
	/// CancelInvoke stops all four repeats and any pending RemoveStiff, so the worm stops moving
	/// and eating.
	/// </summary>
	public void wormDeath ()
	{
		gameState = GameState.Death;
		CancelInvoke ();
		screen.game.SetActive (false);
		screen.death.SetActive (true);
		ScoreText.text = score.ToString ();
		StartCoroutine ("wormKill");
	}

	/// <summary>
	/// Puffs each segment to a random 0.7 to 2 times its size and waits a quarter second. It then
	/// replaces each segment with a death effect that is destroyed after 15 seconds.
	/// </summary>
	IEnumerator wormKill ()
	{
	
		foreach (Transform child in worm.segments) {
			child.transform.localScale = child.transform.localScale * Random.Range (0.7f, 2f);
		}
		yield return new WaitForSeconds (0.25f);
		foreach (Transform child in worm.segments) {
			var segs = Instantiate (prefabs.wormDeath, child.position, Random.rotation);
			Destroy (segs, 15);
			Destroy (child.gameObject);

		}
		hurtPower = 1;
		worm.segments.Clear ();
	}

	/// <summary>
	/// Spawns one replacement victim the same way StartGame places its first 30, but only while
	/// threats holds fewer than 10 entries.
	/// </summary>
	public void SpawnVictim ()
	{

		if (threats.Count < 10) {
			var postit = new Vector3 (Random.Range (-80f, 80f), 20, Random.Range (-80f, 80f));
			RaycastHit hit;
			if (Physics.Raycast (postit, -Vector3.up, out hit)) {
				postit = hit.point + (Vector3.up * 1.3f);
			}
			var victim = Instantiate (prefabs.foot_victim, postit, transform.rotation);
			victim.GetComponent<MeshRenderer> ().material.SetColor ("_COL", Color.red);
			Collidables.Add (victim.transform);
			victim.transform.name = "Victim";
		}
	}

	/// <summary>
	/// Gunslingers use the foot victim prefab, tinted green and named GunSlinger so BotUpdate
	/// drives them. Riders use the horse prefab and are named Horseback, which WormUpdate checks
	/// for a cart to remove. Other type strings spawn nothing.
	/// </summary>
	public void SpawnThreat (string type)
	{

		if (type == "Slinger") {
			var postit = new Vector3 (Random.Range (-80f, 80f), 20, Random.Range (-80f, 80f));
			RaycastHit hit;
			if (Physics.Raycast (postit, -Vector3.up, out hit)) {
				postit = hit.point + (Vector3.up * 1.3f);
			}
			var victim = Instantiate (prefabs.foot_victim, postit, transform.rotation);
			victim.GetComponent<MeshRenderer> ().material.SetColor ("_COL", Color.green);
			victim.transform.name = "GunSlinger";
			Collidables.Add (victim.transform);
		} else if (type == "Horseback") {
			var postit = new Vector3 (Random.Range (-80f, 80f), 20, Random.Range (-80f, 80f));
			RaycastHit hit;
			if (Physics.Raycast (postit, -Vector3.up, out hit)) {
				postit = hit.point + (Vector3.up * 1.3f);
			}
			var victim = Instantiate (prefabs.horse_victim, postit, transform.rotation);
			victim.transform.name = "Horseback";
			Collidables.Add (victim.transform);
		}
	}



	/// <summary>
	/// Below maxLength, the current tail switches to a body piece and a new tail is cloned at its
	/// position and rotation. AddMass then runs even at maximum length and resizes every segment,
	/// including the new one.
	/// </summary>
	public void AddSegment ()
	{
		if (worm.segments.Count < currentWorm.maxLength) {
			worm.segments [worm.segments.Count - 1].GetComponent<GAME_SEGMENT> ().ChangeTail ();
			var segs = Instantiate (worm.segment, worm.segments [worm.segments.Count - 1].position, worm.segments [worm.segments.Count - 1].rotation);
			worm.segments.Add (segs.transform);
			segs.GetComponent<GAME_SEGMENT> ().setTail ();
			segs.transform.localScale = new Vector3 (1f * currentWorm.startingMass, 1f * currentWorm.startingMass, 1f * currentWorm.startingMass);
		}
		AddMass ();

	}

	/// <summary>
	/// Example: startingMass 1, growthRate 0.05 and maximumMass 2 give 1.15 after three kills and
	/// stop at 2 after twenty.
	/// </summary>
	public void AddMass ()
	{

		myMass += currentWorm.growthRate;
		if (myMass >= currentWorm.maximumMass) {			
			myMass = currentWorm.maximumMass;
		}
		foreach (Transform seg in worm.segments) {			
			seg.transform.localScale = new Vector3 (1f * myMass, 1f * myMass, 1f * myMass);
		}
	}

	/// <summary>
	/// Tilt jumps need acceleration of at least 0.4 and wait for the cooldown set on landing. The
	/// space key jumps with random power and skips that cooldown. A moving touch turns the camera
	/// only while the joystick is not held.
	/// </summary>
	public void GameInput ()
	{
			

		if (joystick) {
			input.h = joystick.InputDirection.x;
			input.f = joystick.InputDirection.y;
		}
		if (input.acceleration >= 0.4f) {
			if (!input.jumping) {
				if (Time.time > input.nextFire) {
					WormJump (input.acceleration);
				}
			}
		}
		if (Input.GetKeyDown (KeyCode.Space)) {
			if (!input.jumping) {
				WormJump (Random.Range (0.5f, 1.5f));
			}
		}
		foreach (Touch touch in Input.touches) {
			if (joystick.pressed == false) {
				if (touch.phase == TouchPhase.Moved) {
					Vector2 deltaValue = touch.deltaPosition;				
					camMan.camRot.transform.Rotate (0f, deltaValue.x * 8 * Time.deltaTime, 0f);
				}
			}
		}
	}

	/// <summary>
	/// Every 0.1 s this stores the absolute change in the negated z acceleration. A z reading going
	/// from 0.1 to -0.4 gives 0.5, enough for GameInput to jump.
	/// </summary>
	public void PitchReading ()
	{
	
		input.lastPitch = input.pitch;
		input.pitch = -Input.acceleration.z;
		input.acceleration = input.lastPitch - input.pitch;
		if (input.acceleration <= 0) {
			input.acceleration = -input.acceleration;
		}
	}


	/// <summary>
	/// Does nothing until the countdown sets canJump. Power is capped at 1 but not floored. The
	/// leader is lifted just above the ground, made non-kinematic and given an upward impulse of
	/// 1000 × power × jumpPower × deltaTime along this object's up axis. Power 0.8, jumpPower 1.5
	/// and a 0.0125 s frame give 15.
	/// </summary>
	public void WormJump (float power)
	{

		if (canJump) {
			tutorial.SetActive (false);
			tutorialNeeded = false;
			input.jumping = true;
			worm.stiff = true;
			// Stiffness lasts 0.2 × jumpPower seconds, which is 0.3 s for jumpPower 1.5.
			Invoke ("RemoveStiff", (0.2f * currentWorm.jumpPower));
			soundManager.breach.Play ();
			if (power >= 1f) {
				power = 1f;
			}
			screen.powerTex.text = power.ToString ();
			worm.wormieLeader.transform.position = worm.groundData + (worm.wormieLeader.transform.up * 0.25f);
			var d = Instantiate (dirt [Random.Range (0, 2)], worm.wormieLeader.transform.position + (-Vector3.up * 1.2f), Quaternion.identity);
			Destroy (d.gameObject, 5);
			worm.wormieLeader.GetComponent<Rigidbody> ().isKinematic = false;
			worm.wormieLeader.GetComponent<Rigidbody> ().AddForce (transform.up * 1000 * power * currentWorm.jumpPower * Time.deltaTime, ForceMode.Impulse);
			// The integer range gives -10 to 29, so a roar plays on 30 of 40 values, or three
			// jumps in four.
			int ra = Random.Range (-10, 30);
			if (ra >= 0) {
				soundManager.roars [Random.Range (0, soundManager.roars.Count)].Play ();
			}
			camMan.screenShake = 0.5f;
		}
	}

	/// <summary>
	/// Called from Update after jumping is cleared, so the jumping check passes. Barrels and carts
	/// within 7 units get a stronger push than in PropUpdate: 220 instead of 100 times mass, and
	/// three times the spin.
	/// </summary>
	public void WormLand ()
	{
		foreach (Transform prop in props) {			
			if (prop.transform.name == "BARREL" || prop.transform.name == "CART") {
				var distance = Vector3.Distance (worm.segments [0].transform.position, prop.position);
				if (distance <= 7f && !input.jumping) {

					prop.GetComponent<Rigidbody> ().AddForce (Vector3.up * prop.GetComponent<Rigidbody> ().mass * 220f * Time.fixedDeltaTime, ForceMode.Impulse);
					prop.GetComponent<Rigidbody> ().AddTorque (new Vector3 (Random.Range (-1f, 1f), Random.Range (-1f, 1f), Random.Range (-1f, 1f)) * prop.GetComponent<Rigidbody> ().mass * 3f * Time.fixedDeltaTime, ForceMode.Impulse);
				}
			}
		}
	}


	void RemoveStiff ()
	{
		worm.stiff = false;
	}

	/// <summary>
	/// Starts with a random worm type; WORM_PICK starts a chosen one.
	/// </summary>
	public void MENU_START ()
	{
		screen.menu_main.SetActive (true);
		screen.menu_pick.SetActive (true);
		screen.menu.SetActive (false);
		StartGame (Random.Range (0, wormTypes.Count));

	}

	public void MENU_OPTIONS ()
	{
		screen.menu.SetActive (true);
		screen.menu_main.SetActive (false);
		screen.menu_pick.SetActive (false);
		screen.menu_options.SetActive (true);
		screen.backButton.SetActive (true);

	}

	public void MENU_BACK ()
	{
		screen.menu.SetActive (true);
		screen.menu_main.SetActive (true);
		screen.menu_pick.SetActive (false);
		screen.menu_options.SetActive (false);
		screen.backButton.SetActive (false);

	}

	public void WORM_PICK (int index)
	{
		

		screen.menu_main.SetActive (true);
		screen.menu_pick.SetActive (true);
		screen.menu.SetActive (false);
		screen.backButton.SetActive (true);
		StartGame (index);

	}




	/// <summary>
	/// Reloads the first scene in the build to start over.
	/// </summary>
	public void MENU_RESET ()
	{
		Application.LoadLevel (0);
	}

	/// <summary>
	/// Shows 3, 2 and 1 a second apart with rising shake, enables jumping at GO, and clears the
	/// label a second later.
	/// </summary>
	IEnumerator CountDown ()
	{
		countDown.text = "3";
		countShake = 1f;
		yield return new WaitForSeconds (1f);
		countDown.text = "2";
		countShake = 2f;
		yield return new WaitForSeconds (1f);
		countDown.text = "1";
		countShake = 3f;
		yield return new WaitForSeconds (1f);
		countDown.text = "GO";
		countShake = 5f;
		soundManager.roars [Random.Range (0, soundManager.roars.Count)].Play ();
		canJump = true;
			yield return new WaitForSeconds (1f);
			countDown.text = string.Empty;

	}

}
