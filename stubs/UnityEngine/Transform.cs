// Engine stand-in (UnityEngine): 2D transforms (position, rotation about z, scale) in a hierarchy.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;
		Vector3 localPositionValue;
		float localAngle;
		Vector3 localScaleValue = Vector3.one;

		internal void attach(GameObject go) { owner = go; go.components.Add(this); }

		internal void linkParent(Transform newParent) { parentTransform = newParent; newParent.children.Add(this); }

		internal void copyLocal(Transform other)
		{
			localPositionValue = other.localPositionValue;
			localAngle = other.localAngle;
			localScaleValue = other.localScaleValue;
		}

		public Transform parent { get => parentTransform; set => SetParent(value); }
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];

		public Vector3 localPosition { get => localPositionValue; set => localPositionValue = value; }
		public Vector3 localScale { get => localScaleValue; set => localScaleValue = value; }

		public Vector3 lossyScale
		{
			get
			{
				if (parentTransform == null)
					return localScaleValue;
				Vector3 p = parentTransform.lossyScale;
				return new Vector3(p.x * localScaleValue.x, p.y * localScaleValue.y, p.z * localScaleValue.z);
			}
		}

		float worldAngle => (parentTransform == null ? 0f : parentTransform.worldAngle) + localAngle;

		public Vector3 position
		{
			get => parentTransform == null ? localPositionValue : parentTransform.TransformPoint(localPositionValue);
			set => localPositionValue = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
		}

		/// <summary>
		/// Only the z angle is kept here: x and y read as 0 and are dropped on set, unlike Unity,
		/// where a transform holds a full 3D rotation.
		/// </summary>
		public Vector3 eulerAngles
		{
			get => new Vector3(0, 0, Mathf.Repeat(worldAngle, 360));
			set => localAngle = value.z - (parentTransform == null ? 0f : parentTransform.worldAngle);
		}

		public Vector3 localEulerAngles
		{
			get => new Vector3(0, 0, Mathf.Repeat(localAngle, 360));
			set => localAngle = value.z;
		}

		public Quaternion rotation
		{
			get => Quaternion.Euler(0, 0, worldAngle);
			set => eulerAngles = value.eulerAngles;
		}

		static Vector3 rotate(Vector3 v, float degrees)
		{
			float a = degrees * Mathf.Deg2Rad, c = Mathf.Cos(a), s = Mathf.Sin(a);
			return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 p = new Vector3(point.x * localScaleValue.x, point.y * localScaleValue.y, point.z * localScaleValue.z);
			p = rotate(p, localAngle) + localPositionValue;
			return parentTransform == null ? p : parentTransform.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 p = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
			p = rotate(p - localPositionValue, -localAngle);
			return new Vector3(p.x / localScaleValue.x, p.y / localScaleValue.y, p.z / localScaleValue.z);
		}

		/// <summary>
		/// Only eulers.z is applied here; Unity's Rotate also turns about x and y.
		/// </summary>
		public void Rotate(Vector3 eulers) => localAngle += eulers.z;

		/// <summary>Moves along this transform's own axes, in world units.</summary>
		public void Translate(Vector3 translation) => position += rotate(translation, worldAngle);

		public void SetParent(Transform newParent) => SetParent(newParent, true);

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			Vector3 worldPosition = position, scale = lossyScale;
			float angle = worldAngle;
			bool wasActive = gameObject.activeInHierarchy;
			if (parentTransform != null)
				parentTransform.children.Remove(this);
			parentTransform = newParent;
			if (newParent != null)
				newParent.children.Add(this);
			if (worldPositionStays)
			{
				position = worldPosition;
				localAngle = angle - (newParent == null ? 0f : newParent.worldAngle);
				Vector3 p = newParent == null ? Vector3.one : newParent.lossyScale;
				localScaleValue = new Vector3(scale.x / p.x, scale.y / p.y, scale.z / p.z);
			}
			Engine.activeChanged(gameObject, wasActive);
		}
	}

	public class RectTransform : Transform
	{
		/// <summary>
		/// These are plain fields here, while in Unity the offsets come from the anchors and size,
		/// and setting one resizes the rect.
		/// </summary>
		public Vector2 offsetMin, offsetMax;
	}
}
