// A plain stand-in for the Unity engine: the Transform, with parent and children, in world and
// local space. Only what the game's scripts and its example use.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		internal List<Transform> children = new List<Transform> ();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3 (1f, 1f, 1f);

		/// <summary>Keeps the local values, so a child moves and turns with its new parent.</summary>
		public Transform parent {
			get => parentTransform;
			// Unity's parent setter keeps the world position, rotation and scale by changing the
			// local values; this stub does the reverse.
			set {
				parentTransform?.children.Remove (this);
				parentTransform = value;
				value?.children.Add (this);
			}
		}

		public Transform GetChild (int index) => children [index];
		public IEnumerator GetEnumerator () => children.ToArray ().GetEnumerator ();

		public Vector3 position {
			get => parent == null ? localPosition : parent.TransformPoint (localPosition);
			set => localPosition = parent == null ? value : parent.InverseTransformPoint (value);
		}

		public Quaternion rotation {
			get => parent == null ? localRotation : parent.rotation * localRotation;
			set => localRotation = parent == null ? value : Quaternion.Inverse (parent.rotation) * value;
		}

		internal Vector3 lossyScale => parent == null ? localScale : Vector3.Scale (parent.lossyScale, localScale);
		public Vector3 forward => rotation * new Vector3 (0f, 0f, 1f);
		public Vector3 right => rotation * new Vector3 (1f, 0f, 0f);
		public Vector3 up => rotation * Vector3.up;

		internal Vector3 TransformPoint (Vector3 point)
		{
			var local = localPosition + localRotation * Vector3.Scale (localScale, point);
			return parent == null ? local : parent.TransformPoint (local);
		}

		public Vector3 InverseTransformPoint (Vector3 point)
		{
			if (parent != null) {
				point = parent.InverseTransformPoint (point);
			}
			var local = Quaternion.Inverse (localRotation) * (point - localPosition);
			return new Vector3 (local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
		}

		public void Translate (float x, float y, float z)
		{
			position += rotation * new Vector3 (x, y, z);
		}

		public void Rotate (float xAngle, float yAngle, float zAngle)
		{
			localRotation = localRotation * Quaternion.Euler (xAngle, yAngle, zAngle);
		}

		public void LookAt (Vector3 worldPosition)
		{
			rotation = Quaternion.LookRotation (worldPosition - position);
		}
	}
}
