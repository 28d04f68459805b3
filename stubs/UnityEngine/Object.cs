// A plain stand-in for the Unity engine: objects, components and the scripts' own calls
// (Instantiate, Destroy, Invoke, coroutines). Only what the game's scripts and its example use.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal static List<GameObject> all = new List<GameObject> ();
		internal static List<(GameObject obj, float time)> doomed = new List<(GameObject, float)> ();

		internal virtual bool Gone => false;

		public static implicit operator bool (Object o) => !(o is null) && !o.Gone;
		public static bool operator == (Object a, Object b) => a ? ReferenceEquals (a, b) : !b;
		public static bool operator != (Object a, Object b) => !(a == b);

		internal static List<T> Live<T> () => all.Where (g => g.activeInHierarchy).SelectMany (g => g.components.OfType<T> ()).ToList ();

		/// <summary>
		/// Copies the object with its children and components; a component's field that points inside
		/// the original points inside the copy, and each MeshRenderer gets its own Material.
		/// </summary>
		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation) where T : Object
		{
			var map = new Dictionary<Object, Object> ();
			var copy = Copy (original as GameObject, null, map);
			foreach (var c in map.Values.OfType<MonoBehaviour> ()) {
				for (var t = c.GetType (); t != typeof (Component); t = t.BaseType) {
					foreach (var f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (f.GetValue (c) is Object o && map.TryGetValue (o, out var n)) {
							f.SetValue (c, n);
						}
					}
				}
			}
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy as T;
		}

		static GameObject Copy (GameObject g, Transform parent, Dictionary<Object, Object> map)
		{
			var n = new GameObject (g.name) { tag = g.tag, layer = g.layer };
			n.SetActive (g.activeSelf);
			map [g] = n;
			map [g.transform] = n.transform;
			n.transform.parent = parent;
			n.transform.localPosition = g.transform.localPosition;
			n.transform.localRotation = g.transform.localRotation;
			n.transform.localScale = g.transform.localScale;
			foreach (var c in g.components) {
				// MemberwiseClone copies every field, private ones included, and leaves a list
				// shared with the original. Unity's Instantiate copies only serialized fields,
				// gives lists their own copy, and leaves other fields at their initial values.
				var k = (Component)c.MemberwiseClone ();
				k.gameObject = n;
				if (k is MeshRenderer r) {
					r.material = new Material { values = new Dictionary<string, object> (r.material.values) };
				}
				n.components.Add (k);
				map [c] = k;
			}
			foreach (var child in g.transform.children) {
				Copy (child.gameObject, n.transform, map);
			}
			return n;
		}

		/// <summary>Takes effect at the end of the frame, or the given seconds later.</summary>
		public static void Destroy (GameObject obj, float t = 0f)
		{
			doomed.Add ((obj, Time.time + t));
		}
	}

	public class GameObject : Object
	{
		public string name;
		public string tag = "Untagged";
		public int layer;
		public Transform transform;
		internal List<Component> components = new List<Component> ();
		internal bool destroyed;

		public GameObject (string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			all.Add (this);
		}

		internal override bool Gone => destroyed;
		public GameObject gameObject => this;
		public bool activeSelf { get; private set; } = true;
		public bool active => activeSelf;
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive (bool value)
		{
			// Only the flag changes here; Unity also calls OnEnable or OnDisable on the object's
			// scripts.
			activeSelf = value;
		}

		public T GetComponent<T> () => components.OfType<T> ().FirstOrDefault ();

		public T AddComponent<T> () where T : Component, new()
		{
			var c = new T { gameObject = this };
			components.Add (c);
			return c;
		}

		/// <summary>
		/// Any tag string works here, giving an empty array when nothing matches, unlike Unity,
		/// which throws for a tag that is not defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag (string tag) => all.Where (g => g.tag == tag && g.activeInHierarchy).ToArray ();

		internal void Kill ()
		{
			transform.parent = null;
			destroyed = true;
			all.Remove (this);
			foreach (var child in transform.children.ToArray ()) {
				child.gameObject.Kill ();
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		internal override bool Gone => gameObject.destroyed;
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;

		public string name {
			get => gameObject.name;
			set => gameObject.name = value;
		}

		public T GetComponent<T> () => gameObject.GetComponent<T> ();
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds (float seconds)
		{
			this.seconds = seconds;
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator steps;
			public float resume;
			public bool invoke;
		}

		internal static List<Routine> routines = new List<Routine> ();
		internal bool started;

		public static void print (object message)
		{
			System.Console.WriteLine (message);
		}

		/// <summary>Calls one of the script's methods by name; its exception is printed as the engine's console does.</summary>
		internal object Send (string method)
		{
			try {
				return GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (this, null);
			} catch (TargetInvocationException e) {
				System.Console.Error.WriteLine (GetType ().Name + "." + method + ": " + e.InnerException.GetType ().Name + ": " + e.InnerException.Message);
				return null;
			}
		}

		/// <summary>Runs the routine's steps that are due by now: a WaitForSeconds waits its seconds, anything else a frame.</summary>
		internal static void Step (Routine r)
		{
			while (routines.Contains (r) && r.resume <= Time.time + 0.0001f) {
				if (!r.owner || !r.steps.MoveNext ()) {
					routines.Remove (r);
					return;
				}
				r.resume += (r.steps.Current as WaitForSeconds)?.seconds ?? Time.deltaTime;
			}
		}

		IEnumerator Calls (string method, float delay, float rate)
		{
			for (var wait = delay; wait >= 0f; wait = rate) {
				yield return new WaitForSeconds (wait);
				Send (method);
			}
		}

		public void Invoke (string method, float time)
		{
			InvokeRepeating (method, time, -1f);
		}

		public void InvokeRepeating (string method, float time, float repeatRate)
		{
			var r = new Routine { owner = this, steps = Calls (method, time, repeatRate), resume = Time.time, invoke = true };
			routines.Add (r);
			Step (r);
		}

		public void CancelInvoke ()
		{
			routines.RemoveAll (r => r.owner == this && r.invoke);
		}

		/// <summary>
		/// Here a coroutine keeps running while its object is inactive and ends only when the
		/// object is destroyed. Unity also stops it when the object is deactivated.
		/// </summary>
		public void StartCoroutine (string method)
		{
			var r = new Routine { owner = this, steps = (IEnumerator)Send (method), resume = Time.time };
			routines.Add (r);
			Step (r);
		}
	}

	public class HeaderAttribute : System.Attribute
	{
		public HeaderAttribute (string header)
		{
		}
	}

	public class HideInInspectorAttribute : System.Attribute
	{
	}

	public class RangeAttribute : System.Attribute
	{
		public RangeAttribute (float min, float max)
		{
		}
	}
}
