// A plain stand-in for the Unity engine: vectors, rotations, colours and random numbers, with the
// engine's conventions (left-handed, y up, angles in degrees). Only what the game's scripts and its
// example use.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2 (float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero => new Vector2 (0f, 0f);
		public static Vector2 operator + (Vector2 a, Vector2 b) => new Vector2 (a.x + b.x, a.y + b.y);
		public static Vector2 operator - (Vector2 a, Vector2 b) => new Vector2 (a.x - b.x, a.y - b.y);
		public static Vector2 operator * (Vector2 a, float d) => new Vector2 (a.x * d, a.y * d);
		public static implicit operator Vector3 (Vector2 v) => new Vector3 (v.x, v.y, 0f);
		public static implicit operator Vector2 (Vector3 v) => new Vector2 (v.x, v.y);
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3 (float x, float y, float z = 0f)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero => new Vector3 (0f, 0f, 0f);
		public static Vector3 up => new Vector3 (0f, 1f, 0f);
		public float sqrMagnitude => x * x + y * y + z * z;
		public float magnitude => MathF.Sqrt (sqrMagnitude);
		public Vector3 normalized => magnitude > 1e-5f ? this * (1f / magnitude) : zero;

		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator - (Vector3 a) => new Vector3 (-a.x, -a.y, -a.z);
		public static Vector3 operator * (Vector3 a, float d) => new Vector3 (a.x * d, a.y * d, a.z * d);

		public static float Distance (Vector3 a, Vector3 b) => (a - b).magnitude;
		public static Vector3 Lerp (Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01 (t);
		internal static Vector3 Scale (Vector3 a, Vector3 b) => new Vector3 (a.x * b.x, a.y * b.y, a.z * b.z);
		internal static Vector3 Cross (Vector3 a, Vector3 b) => new Vector3 (a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion (float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity => new Quaternion (0f, 0f, 0f, 1f);

		public static Quaternion operator * (Quaternion a, Quaternion b) => new Quaternion (
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator * (Quaternion q, Vector3 v)
		{
			var u = new Vector3 (q.x, q.y, q.z);
			var t = Vector3.Cross (u, v) * 2f;
			return v + t * q.w + Vector3.Cross (u, t);
		}

		internal static Quaternion Inverse (Quaternion q) => new Quaternion (-q.x, -q.y, -q.z, q.w);

		static Quaternion AngleAxis (float angle, float x, float y, float z)
		{
			var s = MathF.Sin (angle * Mathf.Deg2Rad / 2f);
			return new Quaternion (x * s, y * s, z * s, MathF.Cos (angle * Mathf.Deg2Rad / 2f));
		}

		/// <summary>Turns z degrees about z, then x about x, then y about y, as the engine does.</summary>
		public static Quaternion Euler (float x, float y, float z) => AngleAxis (y, 0f, 1f, 0f) * AngleAxis (x, 1f, 0f, 0f) * AngleAxis (z, 0f, 0f, 1f);

		/// <summary>Faces forward with the world's up; a zero vector gives the identity.</summary>
		public static Quaternion LookRotation (Vector3 forward)
		{
			var f = forward.normalized;
			return Euler (-MathF.Asin (Math.Clamp (f.y, -1f, 1f)) * Mathf.Rad2Deg, MathF.Atan2 (f.x, f.z) * Mathf.Rad2Deg, 0f);
		}

		public static Quaternion Slerp (Quaternion a, Quaternion b, float t)
		{
			a = Normalize (a);
			b = Normalize (b);
			t = Mathf.Clamp01 (t);
			var dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
			if (dot < 0f) {
				b = new Quaternion (-b.x, -b.y, -b.z, -b.w);
				dot = -dot;
			}
			float wa = 1f - t, wb = t;
			if (dot < 0.9995f) {
				var angle = MathF.Acos (dot);
				wa = MathF.Sin (wa * angle) / MathF.Sin (angle);
				wb = MathF.Sin (wb * angle) / MathF.Sin (angle);
			}
			return Normalize (new Quaternion (a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb));
		}

		static Quaternion Normalize (Quaternion q)
		{
			var n = MathF.Sqrt (q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return n < 1e-6f ? identity : new Quaternion (q.x / n, q.y / n, q.z / n, q.w / n);
		}
	}

	public static class Mathf
	{
		public const float Infinity = float.PositiveInfinity;
		public const float Rad2Deg = 180f / MathF.PI;
		public const float Deg2Rad = MathF.PI / 180f;

		public static float Lerp (float a, float b, float t) => a + (b - a) * Clamp01 (t);
		public static float Atan2 (float y, float x) => MathF.Atan2 (y, x);
		internal static float Clamp01 (float t) => Math.Clamp (t, 0f, 1f);
	}

	public static class Random
	{
		static System.Random generator = new System.Random ();

		/// <summary>
		/// A seed repeats this stub's own System.Random sequence, not the numbers Unity gives for
		/// the same seed.
		/// </summary>
		public static void InitState (int seed)
		{
			generator = new System.Random (seed);
		}

		/// <summary>Ints leave out max; floats may return max.</summary>
		public static int Range (int min, int max) => generator.Next (min, max);
		public static float Range (float min, float max) => min + (max - min) * generator.Next (16777217) / 16777216f;

		public static Quaternion rotation => Quaternion.Euler (Range (0f, 360f), Range (0f, 360f), Range (0f, 360f));

		public static Vector3 insideUnitSphere {
			get {
				Vector3 v;
				do {
					v = new Vector3 (Range (-1f, 1f), Range (-1f, 1f), Range (-1f, 1f));
				} while (v.sqrMagnitude > 1f);
				return v;
			}
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color (float r, float g, float b, float a = 1f)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color red => new Color (1f, 0f, 0f);
		public static Color green => new Color (0f, 1f, 0f);
	}

	/// <summary>Blends evenly spaced colours that the scene gives it.</summary>
	public class Gradient
	{
		/// <summary>
		/// Unity's Gradient takes colour and alpha keys at set times. This stub instead spaces the
		/// given colours evenly over 0 to 1, so with three colours Evaluate(0.5) returns the middle
		/// one exactly.
		/// </summary>
		public Color[] colors;

		public Color Evaluate (float time)
		{
			var at = Mathf.Clamp01 (time) * (colors.Length - 1);
			var i = Math.Min ((int)at, colors.Length - 2);
			var t = at - i;
			Color a = colors [i], b = colors [i + 1];
			return new Color (a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}
	}
}
