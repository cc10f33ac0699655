// Engine stand-in (UnityEngine): 2D circle colliders, overlap queries and layers.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		[SerializeField] bool isTriggerValue;

		public bool isTrigger { get => isTriggerValue; set => isTriggerValue = value; }

		internal bool active => !destroyed && enabled && gameObject.activeInHierarchy;
		internal Vector2 center => transform.position;
		internal abstract float worldRadius { get; }

		internal bool overlaps(Vector2 point, float radius) => (center - point).magnitude <= worldRadius + radius;
	}

	public class CircleCollider2D : Collider2D
	{
		[SerializeField] float radiusValue = 0.5f;

		public float radius { get => radiusValue; set => radiusValue = value; }

		internal override float worldRadius
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				return radiusValue * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
			}
		}
	}

	public static class Physics2D
	{
		/// <summary>
		/// The default mask here searches every layer, while Unity's default,
		/// Physics2D.DefaultRaycastLayers, leaves out the Ignore Raycast layer.
		/// </summary>
		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = ~0)
		{
			return Engine.colliders.Where(c => c.active && (layerMask & (1 << c.gameObject.layer)) != 0 && c.overlaps(point, radius)).ToArray();
		}
	}

	public struct LayerMask
	{
		static readonly Dictionary<string, int> layers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "CollidedBubble", 8 }, { "Collector", 9 }
		};

		public static int NameToLayer(string layerName) => layers.TryGetValue(layerName, out int layer) ? layer : -1;

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string layerName in layerNames)
				if (layers.TryGetValue(layerName, out int layer))
					mask |= 1 << layer;
			return mask;
		}
	}
}
