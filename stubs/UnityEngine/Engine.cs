// A plain stand-in for the Unity engine: the frame, time, input, rendering, sound and level loading.
// The host (the example) builds the scene, registers it as level 0, hands in input and runs frames.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		internal static int levelToLoad = -1;

		/// <summary>
		/// One frame, one fixed step: Start where due, FixedUpdate, physics, Update, the due invokes and
		/// coroutines, then the destroys and a requested level load.
		/// </summary>
		public static void Frame ()
		{
			Time.time += Time.deltaTime;
			Send ("FixedUpdate");
			foreach (var body in Object.Live<Rigidbody> ()) {
				body.Step (Time.deltaTime);
			}
			Send ("Update");
			foreach (var r in MonoBehaviour.routines.ToArray ()) {
				MonoBehaviour.Step (r);
			}
			foreach (var d in Object.doomed.Where (d => d.time <= Time.time + 0.0001f).ToList ()) {
				Object.doomed.Remove (d);
				d.obj.Kill ();
			}
			Input.keys.Clear ();
			Input.touches = new Touch[0];
			if (levelToLoad >= 0) {
				SceneManager.LoadScene (levelToLoad);
			}
		}

		static void Send (string method)
		{
			foreach (var b in Object.Live<MonoBehaviour> ().Where (b => b.enabled)) {
				if (!b.started) {
					b.started = true;
					b.Send ("Start");
				}
				b.Send (method);
			}
		}
	}

	public static class Time
	{
		public static float time;
		public static float deltaTime = 0.02f;
		public static float fixedDeltaTime = 0.02f;
	}

	public enum KeyCode { Space }

	public enum TouchPhase { Moved }

	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 deltaPosition;
	}

	public static class Input
	{
		internal static List<KeyCode> keys = new List<KeyCode> ();
		public static Touch[] touches = new Touch[0];
		public static Vector3 acceleration;

		/// <summary>The host presses a key; it reads as down during the next frame.</summary>
		public static void Press (KeyCode key)
		{
			keys.Add (key);
		}

		public static bool GetKeyDown (KeyCode key) => keys.Contains (key);
	}

	public static class Application
	{
		public static int targetFrameRate;

		/// <summary>Reloads the level at the end of the frame.</summary>
		public static void LoadLevel (int index)
		{
			PlayerLoop.levelToLoad = index;
		}
	}

	public static class Screen
	{
		/// <summary>There is no window here: a stand-in for the device's screen.</summary>
		public static void SetResolution (int width, int height, bool fullscreen)
		{
		}
	}

	public static class QualitySettings
	{
		public static int vSyncCount;
	}

	public class Texture2D : Object
	{
	}

	public class Material
	{
		internal Dictionary<string, object> values = new Dictionary<string, object> ();

		public void SetColor (string name, Color value) => values [name] = value;
		public void SetTexture (string name, Texture2D value) => values [name] = value;
		public Color GetColor (string name) => (Color)values [name];
		public Texture2D GetTexture (string name) => (Texture2D)values [name];
	}

	public class MeshRenderer : Component
	{
		public Material material = new Material ();
	}

	public class ParticleSystem : Component
	{
		public float emissionRate;
	}

	public class Light : Behaviour
	{
	}

	public class Camera : Behaviour
	{
	}

	/// <summary>No sound is heard here: a source only keeps whether it plays.</summary>
	public class AudioSource : Behaviour
	{
		public bool isPlaying;

		public void Play () => isPlaying = true;
		public void Stop () => isPlaying = false;
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		/// <summary>The host registers each level's builder, level 0 first.</summary>
		public static List<System.Action> levels = new List<System.Action> ();

		/// <summary>Destroys every object and what it had scheduled, then builds the level.</summary>
		public static void LoadScene (int index)
		{
			PlayerLoop.levelToLoad = -1;
			foreach (var g in Object.all.ToArray ()) {
				g.Kill ();
			}
			Object.doomed.Clear ();
			MonoBehaviour.routines.Clear ();
			levels [index] ();
		}
	}
}
