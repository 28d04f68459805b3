// A plain stand-in for the Unity engine's physics: bodies that fall, move and come to rest on
// axis-aligned box colliders, and rays against those boxes. Only what the game's scripts use.
using System;

namespace UnityEngine
{
	public enum ForceMode { Impulse }

	public class Rigidbody : Component
	{
		public float mass = 1f;
		public float drag;
		public bool isKinematic;
		public Vector3 velocity;
		Vector3 angularVelocity;

		public void AddForce (Vector3 force, ForceMode mode)
		{
			velocity += force * (1f / mass);
		}

		public void AddTorque (Vector3 torque, ForceMode mode)
		{
			angularVelocity += torque * (1f / mass);
		}

		public void MovePosition (Vector3 position)
		{
			transform.position = position;
		}

		/// <summary>Falls under gravity, moves by its velocity, and rests on top of a box it falls into.</summary>
		internal void Step (float dt)
		{
			if (isKinematic) {
				velocity = angularVelocity = Vector3.zero;
				return;
			}
			velocity = (velocity + new Vector3 (0f, -9.81f, 0f) * dt) * Math.Max (0f, 1f - drag * dt);
			var from = transform.position;
			var to = from + velocity * dt;
			foreach (var box in Object.Live<BoxCollider> ()) {
				var c = box.transform.position;
				var e = box.transform.lossyScale * 0.5f;
				if (box.gameObject != gameObject && from.y >= c.y + e.y && to.y < c.y + e.y && Math.Abs (to.x - c.x) <= e.x && Math.Abs (to.z - c.z) <= e.z) {
					to.y = c.y + e.y;
					velocity.y = 0f;
					angularVelocity = Vector3.zero;
				}
			}
			transform.position = to;
			var turn = angularVelocity * (dt * Mathf.Rad2Deg);
			transform.rotation = Quaternion.Euler (turn.x, turn.y, turn.z) * transform.rotation;
		}
	}

	/// <summary>An axis-aligned box from its transform's position and scale.</summary>
	public class BoxCollider : Component
	{
		internal bool Hit (Vector3 origin, Vector3 direction, out float distance)
		{
			var c = transform.position;
			var e = transform.lossyScale * 0.5f;
			float[] o = { origin.x - c.x, origin.y - c.y, origin.z - c.z }, d = { direction.x, direction.y, direction.z }, h = { e.x, e.y, e.z };
			float near = 0f, far = Mathf.Infinity;
			var inside = true;
			for (var i = 0; i < 3; i++) {
				inside &= Math.Abs (o [i]) <= h [i];
				if (d [i] == 0f) {
					far = Math.Abs (o [i]) <= h [i] ? far : -1f;
				} else {
					float a = (-h [i] - o [i]) / d [i], b = (h [i] - o [i]) / d [i];
					near = Math.Max (near, Math.Min (a, b));
					far = Math.Min (far, Math.Max (a, b));
				}
			}
			distance = near;
			return !inside && near <= far;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Transform transform;
	}

	public struct LayerMask
	{
		public int value;

		public static implicit operator int (LayerMask mask) => mask.value;
		public static implicit operator LayerMask (int value) => new LayerMask { value = value };
	}

	public static class Physics
	{
		/// <summary>The nearest box within the distance and the layer mask; none for a box that holds the origin.</summary>
		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -1)
		{
			hitInfo = new RaycastHit ();
			direction = direction.normalized;
			foreach (var box in Object.Live<BoxCollider> ()) {
				if ((layerMask & 1 << box.gameObject.layer) != 0 && box.Hit (origin, direction, out var d) && d <= maxDistance) {
					maxDistance = d;
					hitInfo = new RaycastHit { point = origin + direction * d, transform = box.transform };
				}
			}
			return hitInfo.transform != null;
		}
	}
}
