// The start: plays the engine's part for the game. It builds level 0 (the scene the scripts look up,
// its art as blank placeholders), runs the frames and hands in the player's typed commands, then
// prints the screen in a line or two, standing in for the renderer.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Example
{
	/// <summary>
	/// Returned in place of the screen for an unknown word, a blank line, a missing number or one
	/// that will not parse. Pick takes only 0, 1 or 2, so "pick 3" gets this text too.
	/// </summary>
	public const string Commands = "commands: start, pick N (0 juvenile, 1 longing, 2 spike), options, back, reset, drag X Y, release, jump, tilt Z, swipe DX, wait S";
	/// <summary>
	/// Build sets this each time level 0 is built. After a reset it points at the new scene's
	/// manager, which Run and Show then read.
	/// </summary>
	public static GAME_MANAGER game;

	/// <summary>
	/// Prints the first screen before any command, then one screen per input line until ReadLine
	/// returns null at the end of input.
	/// </summary>
	public static void Main ()
	{
		Begin ();
		System.Console.WriteLine (Show ());
		string line;
		while ((line = System.Console.ReadLine ()) != null) {
			System.Console.WriteLine (Run (line));
		}
	}

	/// <summary>Registers the scene as level 0, loads it and runs one frame, so the menu shows.</summary>
	public static void Begin ()
	{
		// Build is the only level. SceneManager.LoadScene destroys every object and calls
		// levels[index], so each load of 0, a reset included, builds the scene anew.
		SceneManager.levels = new List<System.Action> { Build };
		SceneManager.LoadScene (0);
		// This first frame calls Start on each enabled script of an active object before its
		// Update.
		PlayerLoop.Frame ();
	}

	/// <summary>Does the command, runs one frame (wait: its seconds of frames) and returns the screen.</summary>
	public static string Run (string line)
	{
		// RemoveEmptyEntries lets extra spaces through. A blank line gives an empty array whose
		// first word is null, and that ends in the default case.
		var word = line.Split (' ', System.StringSplitOptions.RemoveEmptyEntries);
		var frames = 1;
		// A button takes a press only while it shows.
		var s = game.screen;
		// Rebuilt on every call from game.screen, since a reset replaces the panels. Start and
		// options both depend on the main menu. Words not in this table, such as drag or jump, are
		// never blocked here.
		var buttons = new Dictionary<string, GameObject> { ["start"] = s.menu_main, ["options"] = s.menu_main, ["pick"] = s.menu_pick, ["back"] = s.backButton, ["reset"] = s.death };
		// The ?? "" is needed because Dictionary.TryGetValue throws on a null key, which a blank
		// line would give.
		if (buttons.TryGetValue (word.FirstOrDefault () ?? "", out var button) && !button.activeInHierarchy) {
			return "that button does not show now";
		}
		try {
			// Invariant culture reads "1.5" the same on every machine. A missing word throws
			// IndexOutOfRangeException and a bad number throws FormatException; both are caught
			// below. For example, "drag 10" fails on word[2] and returns Commands.
			float N (int i) => float.Parse (word [i], CultureInfo.InvariantCulture);
			switch (word.FirstOrDefault ()) {
			case "start": game.MENU_START (); break;
			// The guard runs before N, so "pick", "pick 7" or "pick 1.0" fall to the default case.
			// ElementAtOrDefault gives null when there is no second word. The number is passed to
			// WORM_PICK as it stands.
			case "pick" when new[] { "0", "1", "2" }.Contains (word.ElementAtOrDefault (1)): game.WORM_PICK ((int)N (1)); break;
			case "options": game.MENU_OPTIONS (); break;
			case "back": game.MENU_BACK (); break;
			case "reset":
				// The level loads at the end of the frame; a second one starts it, as the engine does
				// before a button can be pressed again.
				game.MENU_RESET ();
				frames = 2;
				break;
			case "drag":
				// One event serves both calls, so the press and the drag to (X, Y) land in the
				// same frame. The ?. skips both calls when the manager has no joystick reference.
				var press = new PointerEventData { position = new Vector2 (N (1), N (2)) };
				game.joystick?.OnPointerDown (press);
				game.joystick?.OnDrag (press);
				break;
			case "release": game.joystick?.OnPointerUp (new PointerEventData ()); break;
			// PlayerLoop.Frame clears pressed keys at the end of each frame, so a jump reads as
			// down for exactly one frame.
			case "jump": Input.Press (KeyCode.Space); break;
			// Unlike keys and touches, acceleration is not cleared by a frame. A tilt holds until
			// the next tilt, and "tilt 0" levels it again.
			case "tilt": Input.acceleration = new Vector3 (0f, 0f, N (1)); break;
			// Touches are emptied at the end of the frame, so a swipe acts for one frame only. DX
			// is the sideways delta.
			case "swipe": Input.touches = new[] { new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2 (N (1), 0f) } }; break;
			// With a deltaTime of 0.02, "wait 1" runs 50 frames and "wait 0.5" runs 25. A value
			// that rounds to 0, or a negative one, runs no frame, so the screen shows without time
			// passing.
			case "wait": frames = (int)System.MathF.Round (N (1) / Time.deltaTime); break;
			default: return Commands;
			}
		} catch (System.Exception e) when (e is System.FormatException || e is System.IndexOutOfRangeException) {
			return Commands;
		}
		// The command takes effect before the first of these frames.
		for (var i = 0; i < frames; i++) {
			PlayerLoop.Frame ();
		}
		return Show ();
	}

	/// <summary>
	/// One decimal in invariant culture, so 12.34 prints as "12.3".
	/// </summary>
	static string P (float v) => v.ToString ("0.0", CultureInfo.InvariantCulture);
	static string P (Vector3 v) => "(" + P (v.x) + ", " + P (v.y) + ", " + P (v.z) + ")";

	/// <summary>
	/// Gives the compass angle of the forward vector in degrees, from -180 to 180. 0 faces +z and
	/// 90 faces +x, so forward (1, 0, 0) gives 90 and (0, 0, -1) gives 180.
	/// </summary>
	static string Heading (Transform t) => P (Mathf.Atan2 (t.forward.x, t.forward.z) * Mathf.Rad2Deg);

	/// <summary>The screen. Sounds have no length here: each shows once, after the command that played it.</summary>
	public static string Show ()
	{
		var g = game;
		var s = g.screen;
		// Collects the playing sources in a fixed order: breach, landing, then the roars, hurts
		// and building crashes. Their object names are what gets printed.
		var sounds = new[] { g.soundManager.breach, g.soundManager.landing }.Concat (g.soundManager.roars).Concat (g.soundManager.hurts).Concat (g.soundManager.buildingD).Where (a => a.isPlaying).ToList ();
		sounds.ForEach (a => a.Stop ());
		// Takes the first active object tagged bird. Build makes exactly one, and the index needs
		// at least one to exist.
		var bird = GameObject.FindGameObjectsWithTag ("bird") [0].transform;
		// Props are listed in child order, which is POST, BARREL, CART as Build adds them.
		var world = "\n  sounds: " + string.Join (" ", sounds.Select (a => a.name)) + " | shake " + P (g.camMan.screenShake) + " | "
			+ string.Join (", ", g.props.Cast<Transform> ().Select (p => p.name + " heading " + Heading (p) + " height " + P (p.position.y))) + " | bird " + P (bird.position) + " heading " + Heading (bird);
		// activeInHierarchy leaves out a panel whose parent is hidden, so menu_main is not listed
		// while menu is off.
		var panels = new[] { s.menu, s.menu_main, s.menu_pick, s.menu_options, s.backButton, s.game, s.death }.Where (p => p.activeInHierarchy).Select (p => p.name);
		var text = g.gameState + " | panels: " + string.Join (" ", panels) + " | countdown '" + g.countDown.text + "' Score " + s.Score.text + " Health " + s.Health.text
			+ " power '" + s.powerTex.text + "' final score '" + g.ScoreText.text + "'" + (g.tutorial.activeInHierarchy ? " | TUTORIAL: jump!" : "") + (g.outofBounds.activeInHierarchy ? " | OUT OF BOUNDS" : "");
		// With no segments yet, only the state and world lines are shown. Below this, index 0 is
		// treated as the head.
		if (g.worm.segments.Count == 0) {
			return text + world;
		}
		var head = g.worm.segments [0].position;
		// Straight-line distance to the head picks the nearest. An empty list gives null, and the
		// bool test below also counts a destroyed object as missing; either way it prints none.
		var near = g.Collidables.OrderBy (c => Vector3.Distance (c.position, head)).FirstOrDefault ();
		// Gunslingers and riders are counted by exact object name.
		return text + "\n  worm " + g.currentWorm.myType + " x" + g.worm.segments.Count + " head " + P (head) + (g.input.jumping ? " JUMPING" : " underground")
			+ " | camera heading " + Heading (g.camMan.camRot) + " | nearest " + (near ? near.name + " at " + P (near.position - head) : "none")
			+ " | gunslingers " + g.Collidables.Count (c => c.name == "GunSlinger") + " riders " + g.Collidables.Count (c => c.name == "Horseback") + world;
	}

	/// <summary>
	/// An inactive object, or one under an inactive parent, gets no Start or Update and is skipped
	/// by tag searches.
	/// </summary>
	static GameObject Obj (string name, Transform parent = null, bool active = true)
	{
		var o = new GameObject (name);
		o.transform.parent = parent;
		o.SetActive (active);
		return o;
	}

	/// <summary>
	/// Each call makes a new object with the given name, holding only that one added component.
	/// </summary>
	static T Add<T> (string name, Transform parent = null, bool active = true) where T : Component, new() => Obj (name, parent, active).AddComponent<T> ();

	/// <summary>
	/// The size becomes the scale and the position is in world space. Box sets no layer or tag, so
	/// callers set those on the returned object.
	/// </summary>
	static GameObject Box (string name, Transform parent, Vector3 position, Vector3 size)
	{
		var box = Add<BoxCollider> (name, parent).gameObject;
		box.AddComponent<MeshRenderer> ();
		box.transform.position = position;
		box.transform.localScale = size;
		return box;
	}

	/// <summary>A blank effect or piece, tagged with its name so that its copies can be found.</summary>
	static GameObject Piece (string name, Transform parent)
	{
		var piece = Obj (name, parent);
		// Instantiate copies the tag, so every copy of a piece can be found by the template's
		// name.
		piece.tag = name;
		return piece;
	}

	static Gradient Blend (params Color[] colors) => new Gradient { colors = colors };

	/// <summary>Level 0: the scene, with GAME_MANAGER at the origin.</summary>
	public static void Build ()
	{
		// Assigned first so that game already points at this manager while the rest of the scene
		// is wired to it.
		var g = game = Add<GAME_MANAGER> ("GAME_MANAGER");

		var canvas = Obj ("canvas").transform;
		// Only menu starts visible; game, death and backButton start hidden. So the first screen
		// is the menu, and the button check in Run refuses back and reset.
		var s = new UIManager { menu = Obj ("menu", canvas), game = Obj ("game", canvas, false), death = Obj ("death", canvas, false), backButton = Obj ("backButton", canvas, false) };
		s.menu_main = Obj ("menu_main", s.menu.transform);
		s.menu_pick = Obj ("menu_pick", s.menu.transform);
		s.menu_options = Obj ("menu_options", s.menu.transform, false);
		s.Score = Add<Text> ("Score", s.game.transform);
		s.Score.text = "0";
		s.Health = Add<Text> ("Health", s.game.transform);
		s.jumpTex = Add<Text> ("jumpTex", s.game.transform);
		s.powerTex = Add<Text> ("powerTex", s.game.transform);
		s.joystick = Add<Image> ("joystick", s.game.transform);
		s.joystick.rectTransform.sizeDelta = new Vector2 (200f, 200f);
		s.joystick.rectTransform.anchoredPosition = new Vector2 (20f, 20f);
		Add<Image> ("knob", s.joystick.transform);
		g.screen = s;
		g.countDown = Add<Text> ("countDown", s.game.transform);
		g.ScoreText = Add<Text> ("ScoreText", s.death.transform);
		g.tutorial = Obj ("tutorial", s.game.transform, false);
		g.outofBounds = Obj ("outofBounds", s.game.transform, false);
		g.hurtScreen = Add<Image> ("hurtScreen", canvas);
		g.scoreAnim = Obj ("scoreAnim", s.game.transform).transform;
		g.healthAnim = Obj ("healthAnim", s.game.transform).transform;
		g.pick1 = Add<Button> ("pick1", s.menu_pick.transform);
		g.pick2 = Add<Button> ("pick2", s.menu_pick.transform);
		g.pick3 = Add<Button> ("pick3", s.menu_pick.transform);

		var sound = Obj ("soundManager").transform;
		g.soundManager = new AudioManager {
			breach = Add<AudioSource> ("breach", sound), landing = Add<AudioSource> ("landing", sound),
			roars = new List<AudioSource> { Add<AudioSource> ("roar1", sound), Add<AudioSource> ("roar2", sound) },
			hurts = new List<AudioSource> { Add<AudioSource> ("hurt", sound) },
			buildingD = new List<AudioSource> { Add<AudioSource> ("crash1", sound), Add<AudioSource> ("crash2", sound) }
		};
		g.input.fireRate = 1f;

		// The templates sit under an inactive root, so they never run or count in tag searches.
		// Instantiate gives each copy no parent and the template's own active flag, so the copies
		// are live.
		var prefabs = Obj ("prefabs", null, false).transform;
		var segment = Add<GAME_SEGMENT> ("segment", prefabs);
		segment.gameObject.AddComponent<MeshRenderer> ();
		segment.body = Obj ("body", segment.transform).transform;
		// Each of the nine part meshes starts hidden under body.
		GameObject Mesh (string name) => Add<MeshRenderer> (name, segment.body, false).gameObject;
		segment.j_head = Mesh ("j_head");
		segment.j_body = Mesh ("j_body");
		segment.j_tail = Mesh ("j_tail");
		segment.l_head = Mesh ("l_head");
		segment.l_body = Mesh ("l_body");
		segment.l_tail = Mesh ("l_tail");
		segment.s_head = Mesh ("s_head");
		segment.s_body = Mesh ("s_body");
		segment.s_tail = Mesh ("s_tail");
		var leader = Add<Rigidbody> ("wormieLeader");
		leader.isKinematic = true;
		leader.mass = 2f;
		Obj ("leaderBody", leader.transform);
		Obj ("leaderHead", leader.transform);
		// Bit 8 of groundMask is the layer given to the ground box below, so the two must change
		// together.
		g.worm = new WormManager { segments = new List<Transform> (), segment = segment.gameObject, wormieLeader = leader.gameObject, wormHeight = Obj ("wormHeight"), wormSwell = Obj ("wormSwell"), groundMask = 1 << 8 };
		var holder = Obj ("camHolder").transform;
		var rot = Obj ("camRot", holder).transform;
		g.camMan = new CameraManager { camHolder = holder, camRot = rot, gameCam = Add<Camera> ("gameCam", rot).transform };

		// Centred at y -5 with a height of 10, its top is at y 0, and it spans x and z from -200
		// to 200.
		Box ("ground", null, new Vector3 (0f, -5f, 0f), new Vector3 (400f, 10f, 400f)).layer = 8;
		g.buildings = Obj ("buildings").transform;
		foreach (var (name, i) in new[] { "1", "2", "3", "4", "Other" }.Select ((n, i) => (n, i))) {
			// For i from 0 to 4 the x is -40, -20, 0, 20, 40. Centred at y 3 with a height of 6,
			// each building stands on the ground from y 0 to 6.
			Box (name, g.buildings, new Vector3 (-40f + 20f * i, 3f, 30f), new Vector3 (8f, 6f, 8f)).tag = "BUILDING";
		}
		g.props = Obj ("props").transform;
		// The three props stand 4 units apart along x, at z 10.
		Obj ("POST", g.props).transform.position = new Vector3 (-20f, 0f, 10f);
		Add<Rigidbody> ("BARREL", g.props).transform.position = new Vector3 (-16f, 0f, 10f);
		Add<Rigidbody> ("CART", g.props).transform.position = new Vector3 (-12f, 0f, 10f);

		// GAME_VICTIM adds GAME_BULLET to each copy it fires, so this template carries no script
		// of its own.
		var bullet = Piece ("bullet", prefabs);
		bullet.AddComponent<MeshRenderer> ();
		var foot = Add<GAME_VICTIM> ("foot_victim", prefabs);
		foot.gameObject.AddComponent<MeshRenderer> ();
		foot.gameObject.tag = "VICTIM";
		foot.bullet = bullet;
		var cart = Add<GAME_CART> ("cart", prefabs);
		cart.wheel1 = Obj ("wheel1", cart.transform).transform;
		cart.wheel2 = Obj ("wheel2", cart.transform).transform;
		cart.move = true;
		var bomb = Add<GAME_BOMB> ("bomb", prefabs);
		bomb.gameObject.AddComponent<Rigidbody> ();
		bomb.timer = 2f;
		bomb.explosion = Piece ("explosion", prefabs);
		var horse = Add<GAME_HORSE> ("horse_victim", prefabs);
		horse.rbody = horse.gameObject.AddComponent<Rigidbody> ();
		horse.rbody.drag = 2f;
		horse.bullet = bullet;
		horse.bomb = bomb.gameObject;
		horse.cart = cart.gameObject;
		g.prefabs = new Prefabs { blood = Piece ("blood", prefabs), wormDeath = Piece ("wormDeath", prefabs), foot_victim = foot.gameObject, horse_victim = horse.gameObject };
		g.Debris = Piece ("Debris", prefabs);
		g.dirt = new List<GameObject> { Piece ("dirt1", prefabs), Piece ("dirt2", prefabs) };

		g.dustHolder = Obj ("dustHolder").transform;
		g.bloodTrail = Add<ParticleSystem> ("bloodTrail");
		g.targetLight = Add<Light> ("targetLight");
		// Each Blend spaces its colours evenly from 0 to 1. The hurt blend runs from clear red to
		// red at 0.6 alpha.
		g.hurtAnimation = Blend (new Color (1f, 0f, 0f, 0f), new Color (1f, 0f, 0f, 0.6f));
		g.flashAnimation = Blend (new Color (1f, 1f, 1f, 0f), new Color (1f, 1f, 1f, 1f));
		g.WormColors = Blend (new Color (0.8f, 0.6f, 0.4f), new Color (0.5f, 0.3f, 0.3f), new Color (0.4f, 0.5f, 0.3f));
		g.variants = Blend (new Color (0.9f, 0.8f, 0.6f), new Color (0.6f, 0.4f, 0.3f));
		g.buildingTextures = new List<Texture2D> { new Texture2D (), new Texture2D (), new Texture2D (), new Texture2D () };
		// The list order matches the numbers in Commands: 0 Juvenile, 1 Longing, 2 Spike.
		g.wormTypes = new List<WormStat> {
			new WormStat { name = "Juvenile", myType = wormType.juvinile, startingMass = 1f, maximumMass = 1.5f, startingLength = 6, maxLength = 12, maxHull = 20, growthRate = 0.05f, speed = 1.2f, jumpPower = 1f },
			new WormStat { name = "Longing", myType = wormType.longing, startingMass = 0.8f, maximumMass = 1.2f, startingLength = 10, maxLength = 20, maxHull = 25, growthRate = 0.02f, speed = 1.5f, jumpPower = 0.8f },
			new WormStat { name = "Spike", myType = wormType.spike, startingMass = 1.2f, maximumMass = 2f, startingLength = 5, maxLength = 10, maxHull = 30, growthRate = 0.1f, speed = 0.9f, jumpPower = 1.3f }
		};
		g.Collidables = new List<Transform> ();
		g.threats = new List<Transform> ();
		g.hull = 10;
		// Show finds this bird by the tag that Piece gives it.
		Piece ("bird", null).AddComponent<GAME_BIRD> ().transform.position = new Vector3 (60f, 21f, 60f);
	}
}
