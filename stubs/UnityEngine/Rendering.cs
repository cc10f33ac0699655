// Engine stand-in (UnityEngine): the camera, sprites, text meshes, particles, canvas state and
// audio. Nothing is drawn or heard: they keep the state that the game sets and reads.
namespace UnityEngine
{
	/// <summary>The one orthographic main camera of a portrait 720 x 1280 screen.</summary>
	public class Camera : Behaviour
	{
		internal static Camera mainCamera;

		public const float ScreenWidth = 720f, ScreenHeight = 1280f;

		public float orthographicSize = 5f;
		public float aspect => ScreenWidth / ScreenHeight;

		public static Camera main => mainCamera;

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = position - transform.position;
			return new Vector3(p.x / (2 * orthographicSize * aspect) + 0.5f, p.y / (2 * orthographicSize) + 0.5f, p.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Vector3((position.x / ScreenWidth - 0.5f) * 2 * orthographicSize * aspect + c.x,
				(position.y / ScreenHeight - 0.5f) * 2 * orthographicSize + c.y, position.z + c.z);
		}
	}

	/// <summary>A blank placeholder image with a name and a size in world units.</summary>
	public class Sprite : Object
	{
		public Bounds bounds { get; }

		public Sprite(string name, float width = 1f, float height = 1f)
		{
			this.name = name;
			bounds = new Bounds(Vector3.zero, new Vector3(width, height, 0));
		}
	}

	public class Renderer : Component
	{
		[SerializeField] bool enabledValue = true;

		public bool enabled { get => enabledValue; set => enabledValue = value; }
		public string sortingLayerName = "Default";
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;

		public override Bounds bounds
		{
			get
			{
				Vector3 size = sprite == null ? Vector3.zero : sprite.bounds.size, scale = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(size.x * Mathf.Abs(scale.x), size.y * Mathf.Abs(scale.y), 0));
			}
		}
	}

	public class TextMesh : Component
	{
		public string text = string.Empty;
		public Color color = Color.white;
		public float characterSize = 1f;
	}

	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		public bool isPlaying { get; private set; }

		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
		/// <summary>
		/// Does nothing here, while Unity's Emit spawns that many particles at once.
		/// </summary>
		public void Emit(int count) { }
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
	}

	/// <summary>Keeps a UI element's alpha, fading it over time when a cross-fade is running.</summary>
	public class CanvasRenderer : Component
	{
		float from = 1f, to = 1f, duration;
		double start;
		bool unscaled;

		static double now(bool unscaledTime) => unscaledTime ? Time.unscaledTime : Time.time;

		public float GetAlpha()
		{
			if (duration <= 0f)
				return to;
			return Mathf.Lerp(from, to, (float)((now(unscaled) - start) / duration));
		}

		public void SetAlpha(float alpha)
		{
			from = to = alpha;
			duration = 0f;
		}

		internal void fade(float alpha, float seconds, bool ignoreTimeScale)
		{
			from = GetAlpha();
			to = alpha;
			duration = seconds;
			unscaled = ignoreTimeScale;
			start = now(unscaled);
		}
	}

	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool playOnAwake = true;
		public float volume = 1f;
		public bool isPlaying { get; private set; }

		/// <summary>
		/// isPlaying stays true until Stop is called, while in Unity it turns false by itself when
		/// a clip that doesn't loop finishes.
		/// </summary>
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	public static class AudioListener
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
}
