/*
 * Plays the example's scene through xUnit facts, which drive it with text commands and then check
 * what comes back. The constructor seeds Random, zeroes Time.time and the tilt, and rebuilds the
 * scene with Example.Begin. Commands such as "pick 0", "wait 3", "drag 220 220", "jump" and
 * "release" go through Example.Run, and each returns a screen line that facts match with Contains
 * or StartsWith; other checks read the game's fields through Example.game. Land and Highest step
 * PlayerLoop.Frame one frame at a time where a fact needs frame-exact control. Parallel runs are
 * switched off for the assembly because every fact shares static state: Example.game, Time and
 * Input.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>Each test builds the example's scene and plays it with a player's commands.</summary>
public class GameTests
{
	static GAME_MANAGER game => Example.game;
	/// <summary>
	/// Read anew on each use, so it follows whatever segment is first now; the death fact copies it
	/// into a local before the segments are burst.
	/// </summary>
	static Transform head => game.worm.segments [0];

	/// <summary>
	/// xUnit makes a new instance for each fact, so this reset runs before every fact and the scene
	/// is always built from the same seed, a zero clock and no tilt.
	/// </summary>
	public GameTests ()
	{
		// With seed 7 the worm kind, spawn spots and building tints repeat from run to run, so
		// facts can expect fixed counts such as five distinct tints.
		Random.InitState (7);
		Time.time = 0f;
		Input.acceleration = Vector3.zero;
		Example.Begin ();
	}

	static string Run (string command) => Example.Run (command);

	/// <summary>Starts a juvenile worm (6 to 12 segments, mass 1 to 1.5, hull up to 20) and waits for GO.</summary>
	static void Play ()
	{
		Run ("pick 0");
		// Three seconds take the countdown from '3' through '2' and '1' to 'GO', as the start fact
		// checks; the jump-gate fact shows that a jump is refused before then.
		Run ("wait 3");
	}

	static int Count (string tag) => GameObject.FindGameObjectsWithTag (tag).Length;

	/// <summary>
	/// Compares two unit vectors: 0 when facing the point, about 1.414 at a right angle, 2 when
	/// facing away, so a smaller value means the body has turned toward it.
	/// </summary>
	static float Bearing (Transform from, Vector3 to) => Vector3.Distance (from.forward, (to - from.position).normalized);

	/// <summary>Runs frames until the worm lands.</summary>
	static void Land ()
	{
		// The 500-frame cap keeps a worm that never lands from hanging the run (10 s at a 0.02 s
		// step); the caller's later asserts then fail instead.
		for (var frames = 0; game.input.jumping && frames < 500; frames++) {
			PlayerLoop.Frame ();
		}
	}

	/// <summary>The highest a body rises over the given frames.</summary>
	static float Highest (Transform body, int frames)
	{
		// Starts from the current height, so a body that never moves returns its own y, which is 0
		// for a prop set on the ground.
		var top = body.position.y;
		for (var i = 0; i < frames; i++) {
			PlayerLoop.Frame ();
			top = System.Math.Max (top, body.position.y);
		}
		return top;
	}

	/// <summary>
	/// Takes the bomb that the horse prefab's GAME_HORSE holds, so a fact can drop one anywhere
	/// without a rider.
	/// </summary>
	static void Bomb (Vector3 at) => Object.Instantiate (game.prefabs.horse_victim.GetComponent<GAME_HORSE> ().bomb, at, Quaternion.identity);

	[Fact]
	public void MenuShowsTurnsAndTintsTheBuildings ()
	{
		var forward = game.camMan.camRot.forward;
		Assert.StartsWith ("Menu | panels: menu menu_main menu_pick |", Run ("wait 1"));
		Assert.NotEqual (forward, game.camMan.camRot.forward);
		var tints = new System.Collections.Generic.List<Color> ();
		// A building named "2" expects texture 1, and "Other" expects texture 3.
		foreach (Transform building in game.buildings) {
			var material = building.GetComponent<MeshRenderer> ().material;
			Assert.Same (game.buildingTextures [building.name == "Other" ? 3 : int.Parse (building.name) - 1], material.GetTexture ("_TEX"));
			tints.Add (material.GetColor ("_COL"));
		}
		Assert.Equal (5, tints.Distinct ().Count ());
		Assert.Contains ("panels: menu menu_options backButton |", Run ("options"));
		Assert.Contains ("panels: menu menu_main |", Run ("back"));
	}

	[Fact]
	public void StartBuildsTheWormAndTownThenCountsDown ()
	{
		Assert.Contains ("Play | panels: backButton game | countdown '3' Score 0 Health 10", Run ("pick 2"));
		Assert.Equal (wormType.spike, game.currentWorm.myType);
		var segments = game.worm.segments.Select (s => s.GetComponent<GAME_SEGMENT> ()).ToList ();
		Assert.Equal (5, segments.Count);
		Assert.True (segments [0].s_head.activeSelf && segments [2].s_body.activeSelf && segments [4].s_tail.activeSelf && segments.All (s => s.spin));
		Assert.False (segments [0].s_body.activeSelf || segments [0].j_head.activeSelf);
		Assert.Equal (game.currentWorm.col, segments [0].s_head.GetComponent<MeshRenderer> ().material.GetColor ("_COL"));
		Assert.Equal (game.currentWorm.col, segments [4].GetComponent<MeshRenderer> ().material.GetColor ("_COL"));
		Assert.Equal (30, game.Collidables.Count (v => v.name == "Victim" && v.GetComponent<MeshRenderer> ().material.GetColor ("_COL").Equals (Color.red)));
		var spin = segments [1].body.localRotation;
		// The body's turn shows that the scene kept updating through the command even though no
		// jump started before GO.
		Run ("jump");
		Assert.False (game.input.jumping);
		Assert.NotEqual (spin, segments [1].body.localRotation);
		foreach (var text in new[] { "2", "1", "GO", "" }) {
			Assert.Contains ("countdown '" + text + "'", Run ("wait 1"));
		}
		var kinds = new System.Collections.Generic.HashSet<wormType> ();
		// Random is not seeded again here, so each Begin draws further along seed 7's sequence,
		// and these eight starts must yield all three kinds.
		for (var i = 0; i < 8; i++) {
			Example.Begin ();
			Run ("start");
			kinds.Add (game.currentWorm.myType);
		}
		Assert.Equal (3, kinds.Count);
	}

	[Fact]
	public void TheStickSteersRelativeToTheCamera ()
	{
		Play ();
		var leader = game.worm.wormieLeader.transform;
		var from = leader.position;
		var tail = game.worm.segments.Last ().position;
		// Halfway between camera right and forward, the world direction that a diagonal drag such
		// as 220,220 should steer toward.
		var along = (game.camMan.camRot.right + game.camMan.camRot.forward).normalized;
		Run ("drag 220 220");
		Assert.Equal (1f, game.joystick.InputDirection.magnitude, 4);
		// The knob stops on a radius of 200/3 along the diagonal, so each axis is 66.67 × 0.7071,
		// about 47.14, even though the drag went further.
		Assert.Equal (200f / 3f * 0.7071f, game.screen.joystick.transform.GetChild (0).GetComponent<UnityEngine.UI.Image> ().rectTransform.anchoredPosition.x, 2);
		Run ("wait 1");
		Assert.True (Vector3.Distance ((leader.position - from).normalized, along) < 0.1f);
		Assert.True ((leader.position - from).magnitude > 10f);
		Assert.True (Vector3.Distance (game.worm.segments.Last ().position, tail) > 5f);
		// The swell follows the leader on the ground plane, at the leader's x and z with y fixed
		// at 0.
		Assert.Equal (new Vector3 (leader.position.x, 0f, leader.position.z), game.worm.wormSwell.transform.position);
		Assert.True (Vector3.Distance (game.camMan.camHolder.position, head.position) < 3f);
		Run ("drag 150 120");
		Assert.Equal (0.45f, game.joystick.InputDirection.x, 4);
		var heading = game.camMan.camRot.forward;
		// A swipe while the stick is held leaves the camera heading alone; after release the same
		// swipe turns it.
		Run ("swipe 50");
		Assert.True (Vector3.Distance (heading, game.camMan.camRot.forward) < 0.01f);
		Run ("release");
		Assert.Equal (Vector3.zero, game.joystick.InputDirection);
		heading = game.camMan.camRot.forward;
		Run ("swipe 50");
		// For small angles the chord between unit vectors is close to the angle: 8° gives 0.1396
		// rad against a chord of 0.1395, equal to two places.
		Assert.Equal (8f * Mathf.Deg2Rad, Vector3.Distance (heading, game.camMan.camRot.forward), 2);
		// The victim nearest the world origin must be the current target, and two seconds later
		// the camera faces it more closely.
		var nearest = GameObject.FindGameObjectsWithTag ("VICTIM").OrderBy (v => v.transform.position.sqrMagnitude).First ();
		Assert.Same (nearest, game.currentTarget);
		var bearing = Bearing (game.camMan.camRot, nearest.transform.position);
		Run ("wait 2");
		Assert.True (Bearing (game.camMan.camRot, nearest.transform.position) < bearing);
	}

	[Fact]
	public void JumpIsStiffThenLandsAndFlingsProps ()
	{
		Play ();
		Assert.Contains ("TUTORIAL", Run ("wait 4.1"));
		var screen = Run ("jump");
		Assert.DoesNotContain ("TUTORIAL", screen);
		Assert.Contains ("JUMPING", screen);
		Assert.Contains ("sounds: breach", screen);
		// Parsed with the invariant culture, so the decimal point in the power text reads the same
		// on any machine.
		Assert.InRange (float.Parse (game.screen.powerTex.text, System.Globalization.CultureInfo.InvariantCulture), 0.5f, 1f);
		Assert.True (game.worm.stiff && game.camMan.screenShake > 0f);
		Assert.Equal (1, Count ("dirt1") + Count ("dirt2"));
		for (var i = 1; i < game.worm.segments.Count; i++) {
			// While stiff the chain holds a fixed 0.1 spacing from each segment to the one before
			// it.
			Assert.Equal (0.1f, Vector3.Distance (game.worm.segments [i].position, game.worm.segments [i - 1].position), 3);
		}
		Run ("wait 0.3");
		Assert.False (game.worm.stiff);
		var barrel = game.props.Cast<Transform> ().First (p => p.name == "BARREL");
		barrel.position = new Vector3 (head.position.x + 4f, 0f, head.position.z);
		// Land runs at half the step, and the step is put back afterward because Time.deltaTime is
		// shared with later frames and later facts, and the constructor does not reset it.
		Time.deltaTime = 0.01f;
		Land ();
		Time.deltaTime = 0.02f;
		Assert.True (game.soundManager.landing.isPlaying);
		Assert.Equal (2, Count ("dirt1") + Count ("dirt2"));
		// A barrel set 4 units from the head rises above 0.5 within 20 frames of the landing.
		Assert.True (Highest (barrel, 20) > 0.5f);
	}

	[Fact]
	public void TheJumpWaitsForGoCapsSpaceAndGatesTilts ()
	{
		Run ("pick 0");
		Run ("jump");
		Assert.False (game.input.jumping);
		Run ("wait 3");
		// A tilt of 0.3 starts no jump, while -0.2 does, with the power text reading exactly 0.5.
		Run ("tilt 0.3");
		Run ("wait 0.2");
		Assert.False (game.input.jumping);
		Run ("tilt -0.2");
		Run ("wait 0.2");
		Assert.True (game.input.jumping);
		Assert.Equal ("0.5", game.screen.powerTex.text);
		Land ();
		Run ("tilt 0.3");
		Run ("wait 0.2");
		Assert.False (game.input.jumping);
		var powers = new System.Collections.Generic.List<string> ();
		// Six jumps in a row: at least one must reach power 1 and none may go above it.
		for (var i = 0; i < 6; i++) {
			Run ("jump");
			Assert.True (game.input.jumping);
			powers.Add (game.screen.powerTex.text);
			Land ();
		}
		Assert.Contains ("1", powers);
		Assert.All (powers, p => Assert.True (float.Parse (p, System.Globalization.CultureInfo.InvariantCulture) <= 1f));
	}

	[Fact]
	public void EatingScoresHealsGrowsAndRespawns ()
	{
		Play ();
		var victim = game.Collidables [0];
		victim.position = head.position;
		// A victim at the head scores nothing while the worm is grounded; the same victim during a
		// jump scores 30 and health rises from 10 to 16.
		Assert.Contains ("Score 0 Health 10", Run ("wait 0.02"));
		Run ("jump");
		victim.position = head.position;
		Assert.Contains ("Score 30 Health 16", Run ("wait 0.02"));
		// A destroyed Unity object compares as false, so this checks the victim was removed; the
		// count of 30 shows a new victim replaced it.
		Assert.False (victim);
		Assert.Equal (7, game.worm.segments.Count);
		Assert.Equal (1.05f, game.myMass, 4);
		Assert.Equal (30, game.Collidables.Count);
		Assert.Equal (1, Count ("blood"));
	}

	[Fact]
	public void KillsBringGunslingersFromTheSecondAndRidersFromTheFifth ()
	{
		Play ();
		// Each kill count from 1 to 6 is checked in turn, as the game would after every kill, so
		// spawns add up along the way.
		for (var kill = 1; kill <= 6; kill++) {
			game.killCount = kill;
			game.CheckKills ();
		}
		Assert.Contains ("gunslingers 5 riders 2", Example.Show ());
	}

	[Fact]
	public void HealthIsCappedAndDeathComesAtZero ()
	{
		Play ();
		game.giveHealth (100);
		Assert.Equal ("20", game.screen.Health.text);
		// From the cap of 20, a loss of 19 leaves 1 and play goes on; the next 1 reaches zero and
		// ends in Death.
		game.takeHealth (19);
		Assert.Equal (GameState.Play, game.gameState);
		game.takeHealth (1);
		Assert.Equal (GameState.Death, game.gameState);
	}

	[Fact]
	public void GrowthStopsAtMaxLengthAndMaximumMass ()
	{
		Play ();
		// Twenty growth calls stop at 12 segments and mass 1.5; every segment's scale matches the
		// mass, and only the last segment shows the tail joint.
		for (var i = 0; i < 20; i++) {
			game.AddSegment ();
		}
		Assert.Equal (12, game.worm.segments.Count);
		Assert.Equal (1.5f, game.myMass);
		Assert.All (game.worm.segments, s => Assert.Equal (1.5f, s.localScale.x));
		Assert.Single (game.worm.segments, s => s.GetComponent<GAME_SEGMENT> ().j_tail.activeSelf);
		Assert.True (game.worm.segments.Last ().GetComponent<GAME_SEGMENT> ().j_tail.activeSelf);
	}

	[Fact]
	public void TownsfolkFleeAndGunslingersShootTheJumpingWorm ()
	{
		Play ();
		var victim = game.Collidables [0];
		victim.position = head.position + new Vector3 (5f, 3.1f, 0f);
		Run ("wait 0.5");
		Assert.True (victim.position.x - head.position.x > 6.5f);
		game.SpawnThreat ("Slinger");
		var slinger = game.Collidables.Last ();
		slinger.position = head.position + new Vector3 (0f, 3.1f, 3f);
		Run ("jump");
		// The loop stops once hull leaves 10, or after 100 frames; the hit must take it to 9 and
		// raise the hurt overlay's alpha above 0.3.
		for (var i = 0; i < 100 && game.hull == 10; i++) {
			PlayerLoop.Frame ();
		}
		Assert.Equal ("9", game.screen.Health.text);
		Assert.True (game.hurtScreen.color.a > 0.3f);
	}

	[Fact]
	public void RidersGallopShootAndBomb ()
	{
		Play ();
		for (var i = 0; i < 6; i++) {
			game.SpawnThreat ("Horseback");
		}
		PlayerLoop.Frame ();
		var horses = game.Collidables.Select (c => c.GetComponent<GAME_HORSE> ()).Where (h => h).ToList ();
		var rifleman = horses.First (h => !h.bomber);
		var bomber = horses.First (h => h.bomber);
		var far = horses.Where (h => h != rifleman && h != bomber).ToList ();
		// Riders other than the chosen two are sent to 150,150 so that only those two can act on
		// the worm.
		foreach (var h in far) {
			h.transform.position = new Vector3 (150f, 0f, 150f);
		}
		var start = rifleman.transform.position = head.position + new Vector3 (0f, 1.8f, 4f);
		var bearing = Bearing (rifleman.transform, head.position);
		Run ("jump");
		for (var i = 0; i < 100 && game.hull == 10; i++) {
			PlayerLoop.Frame ();
		}
		Assert.Equal ("9", game.screen.Health.text);
		Land ();
		Assert.True (Bearing (rifleman.transform, head.position) < bearing);
		Assert.True (Vector3.Distance (start, rifleman.transform.position) > 2f);
		var wheel = bomber.myCart.GetComponent<GAME_CART> ().wheel1.localRotation;
		bomber.transform.position = head.position + new Vector3 (0f, 1.8f, 9f);
		rifleman.transform.position = new Vector3 (150f, 0f, 150f);
		Run ("wait 0.1");
		Assert.NotEqual (wheel, bomber.myCart.GetComponent<GAME_CART> ().wheel1.localRotation);
		Assert.True (bomber.myCart.position.y > 0f);
		// The bomb's hit takes health from 9 to 4, five points in all.
		for (var i = 0; i < 200 && game.hull == 9; i++) {
			PlayerLoop.Frame ();
		}
		Assert.Equal ("4", game.screen.Health.text);
		Assert.True (Count ("explosion") > 0);
		Time.deltaTime = 0.01f;
		bomber.Shoot ();
		Time.deltaTime = 0.02f;
		// At a 0.01 s step the newest bomb leaves at speed 7.
		Assert.Equal (7f, GameObject.FindGameObjectsWithTag ("Untagged").Last (b => b.name == "bomb").GetComponent<Rigidbody> ().velocity.magnitude, 3);
		Run ("jump");
		bomber.transform.position = head.position;
		Run ("wait 0.1");
		var cart = bomber.myCart;
		// Jumping onto the bomber eats it, and its cart is gone within five seconds.
		Assert.False (bomber);
		Run ("wait 5");
		Assert.False (cart);
	}

	[Fact]
	public void BombsHurtOnlyWithinRangeAndInPlayAndFlingProps ()
	{
		Play ();
		var barrel = game.props.Cast<Transform> ().First (p => p.name == "BARREL");
		var ground = new Vector3 (head.position.x, 0f, head.position.z);
		barrel.position = ground + new Vector3 (4f, 0f, 0f);
		Bomb (ground + new Vector3 (7f, 0f, 0f));
		Bomb (ground + new Vector3 (0f, 0f, 8f));
		Run ("wait 1.9");
		Assert.True (Highest (barrel, 20) > 0.1f);
		// Health falls from 10 to 5, one bomb's worth going by the rider fact, so only one of the
		// bombs at 7 and 8 units did damage.
		Assert.Equal ("5", game.screen.Health.text);
		barrel.position = ground + new Vector3 (10f, 0f, 0f);
		barrel.GetComponent<Rigidbody> ().velocity = Vector3.zero;
		Bomb (ground + new Vector3 (12f, 0f, 0f));
		Run ("wait 1.5");
		Run ("jump");
		// The barrel, 2 units from the third bomb, stays below 0.01 through the 40 frames after
		// the jump.
		Assert.True (Highest (barrel, 40) < 0.01f);
		Land ();
		game.gameState = GameState.Death;
		Bomb (ground);
		Run ("wait 2.1");
		// In Death a bomb right under the head leaves hull at 5.
		Assert.Equal (5, game.hull);
	}

	[Fact]
	public void DeathBurstsTheWormAndResetReturnsToTheMenu ()
	{
		Play ();
		var errors = new System.IO.StringWriter ();
		// Captures error output so the fact can check that the burst logs nothing.
		System.Console.SetError (errors);
		var ground = new Vector3 (head.position.x, 0f, head.position.z);
		Bomb (ground);
		Bomb (ground);
		var screen = Run ("wait 2.1");
		// Two bombs at the head take health from 10 to 0 and reach Death.
		Assert.Contains ("Death | panels: backButton death | countdown '' Score 0 Health 0", screen);
		Assert.Contains ("final score '0'", screen);
		var first = head;
		Assert.NotEqual (1f, first.localScale.x);
		Assert.Equal (0, Count ("wormDeath"));
		var flash = game.hurtScreen.color.a;
		Run ("drag 220 220");
		Run ("wait 3");
		// Six wormDeath effects, as many as the seeded worm's starting segments; the list empties
		// and the old head is destroyed.
		Assert.Equal (6, Count ("wormDeath"));
		Assert.Empty (game.worm.segments);
		Assert.False (first);
		Assert.True (game.hurtScreen.color.a < flash);
		Assert.Equal ("", errors.ToString ());
		Assert.StartsWith ("Menu | panels: menu menu_main menu_pick |", Run ("reset"));
		// Reset goes back to the menu and clears every victim.
		Assert.Equal (0, Count ("VICTIM"));
	}

	[Fact]
	public void PropsNearTheHeldStickStir ()
	{
		Play ();
		var props = game.props.Cast<Transform> ().ToDictionary (p => p.name);
		var ground = new Vector3 (head.position.x, 0f, head.position.z);
		// The post 1 unit east of the head, the barrel 5 units west and the cart 8 units north
		// test how far the stir reaches: the barrel rises, the post turns back toward the head,
		// and the cart stays down.
		props ["POST"].position = ground + new Vector3 (1f, 0f, 0f);
		props ["BARREL"].position = ground + new Vector3 (-5f, 0f, 0f);
		props ["CART"].position = ground + new Vector3 (0f, 0f, 8f);
		Assert.True (Highest (props ["BARREL"], 25) < 0.01f);
		Run ("drag 122 120");
		Assert.True (Highest (props ["BARREL"], 25) > 0.01f);
		Assert.True (props ["POST"].forward.x < -0.5f);
		Assert.Equal (0f, props ["CART"].position.y);
	}

	[Fact]
	public void BreachingIntoABuildingMakesDebrisSoundsAndShake ()
	{
		Play ();
		// With the camera at identity, the drag 120,220 always steers the same world direction
		// from the same spot at -40,-1,19.
		game.camMan.camRot.rotation = Quaternion.identity;
		var screens = "";
		for (var i = 0; i < 6; i++) {
			game.worm.wormieLeader.transform.position = new Vector3 (-40f, -1f, 19f);
			screens += Run ("release") + Run ("wait 0.5") + Run ("drag 120 220") + Run ("jump");
			Land ();
		}
		Assert.InRange (Count ("Debris"), 2, 12);
		Assert.True (screens.Contains ("crash1") && screens.Contains ("crash2"));
	}

	[Fact]
	public void BeyondTheBoundsTheCameraStopsFollowing ()
	{
		Play ();
		// At x 140 the camera holder stays put, and at x 100 the warning clears.
		game.worm.wormieLeader.transform.position = new Vector3 (140f, -1f, 0f);
		Assert.Contains ("OUT OF BOUNDS", Run ("wait 1"));
		var camera = game.camMan.camHolder.position;
		Run ("wait 0.5");
		Assert.Equal (camera, game.camMan.camHolder.position);
		game.worm.wormieLeader.transform.position = new Vector3 (100f, -1f, 0f);
		Assert.DoesNotContain ("OUT OF BOUNDS", Run ("wait 1"));
	}

	[Fact]
	public void TheBirdFliesOnTowardNewPoints ()
	{
		var bird = GameObject.FindGameObjectsWithTag ("bird").Single ().transform;
		var from = bird.position;
		PlayerLoop.Frame ();
		// One frame moves the bird 1.2 units per second, 0.024 at a 0.02 s step; it first heads
		// downward, then levels out within 11 s.
		Assert.Equal (1.2f * Time.deltaTime, Vector3.Distance (from, bird.position), 4);
		Assert.True (bird.forward.y < -0.2f);
		Run ("wait 11");
		Assert.True (bird.forward.y > -0.1f);
	}
}
