// Engine stand-in (UnityEngine): objects with the engine's "fake null", game objects, components.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	public class Object
	{
		string objectName = string.Empty;
		internal bool destroyed;

		public virtual string name { get => objectName; set => objectName = value; }

		static bool alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

		// A destroyed object equals null and converts to false, as in the engine.
		public static bool operator ==(Object a, Object b) => alive(a) ? alive(b) && ReferenceEquals(a, b) : !alive(b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => alive(o);
		public override bool Equals(object other) => other is Object o ? this == o : other == null && !alive(this);
		public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		public override string ToString() => name + " (" + GetType().Name + ")";

		public static T Instantiate<T>(T original) where T : Object => Engine.instantiate(original, null, null);

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
			=> Engine.instantiate(original, position, rotation);

		public static void Destroy(Object obj) => Engine.destroy(obj, false);

		public static void DestroyImmediate(Object obj) => Engine.destroy(obj, true);

		/// <summary>Components of type T on active game objects, in creation order.</summary>
		public static T[] FindObjectsOfType<T>() where T : Component => Engine.findObjectsOfType<T>();
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;

		/// <summary>
		/// A plain field with no range check here, while Unity's layer property only accepts layers
		/// 0 to 31.
		/// </summary>
		public int layer;

		public Transform transform { get; }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
			transform.attach(this);
			Engine.objects.Add(this);
			foreach (Type type in components)
				if (!typeof(Transform).IsAssignableFrom(type))
					AddComponent(type);
		}

		public GameObject gameObject => this;
		public bool activeSelf => activeSelfValue;
		public bool activeInHierarchy => !destroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value) => Engine.setActive(this, value);

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			Component component = Engine.createComponent(this, type);
			Engine.awakeIfActive(component);
			return component;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T t && !c.destroyed)
					return t;
			return default(T);
		}

		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy)
				return default(T);
			T own = GetComponent<T>();
			if (own != null)
				return own;
			foreach (Transform child in transform.children)
			{
				T found = child.gameObject.GetComponentInChildren<T>();
				if (found != null)
					return found;
			}
			return default(T);
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.objects)
				if (go.name == name && go.activeInHierarchy)
					return go;
			return null;
		}

		/// <summary>
		/// Calls the method on every script of this object, as a button's persistent call does; a text
		/// argument is converted to the method's parameter type.
		/// </summary>
		public void SendMessage(string methodName, object value = null)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.destroyed)
					continue;
				MethodInfo method = Engine.findMethod(c.GetType(), methodName, value == null ? 0 : 1)
					?? (value == null ? Engine.findMethod(c.GetType(), methodName, 1) : null);
				if (method == null)
					continue;
				received = true;
				object[] args = null;
				if (method.GetParameters().Length == 1)
				{
					ParameterInfo parameter = method.GetParameters()[0];
					object arg = value;
					if (arg == null && parameter.HasDefaultValue)
						arg = parameter.DefaultValue;
					else if (arg is string text && parameter.ParameterType != typeof(string))
						arg = parameter.ParameterType.IsEnum ? Enum.Parse(parameter.ParameterType, text, true)
							: Convert.ChangeType(text, parameter.ParameterType, System.Globalization.CultureInfo.InvariantCulture);
					args = new[] { arg };
				}
				Engine.invoke(c, method, args);
			}
			if (!received)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}

	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject => owner;
		public Transform transform => owner.transform;
		public override string name { get => owner.name; set => owner.name = value; }

		public T GetComponent<T>() => owner.GetComponent<T>();
		public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
	}

	public class Behaviour : Component
	{
		[SerializeField] bool enabledValue = true;

		public bool enabled
		{
			get => enabledValue;
			set
			{
				if (enabledValue == value)
					return;
				enabledValue = value;
				Engine.enabledChanged(this);
			}
		}

		public bool isActiveAndEnabled => enabledValue && !destroyed && gameObject.activeInHierarchy;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal System.Collections.IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal float resumeTime = float.NegativeInfinity;
		internal int resumeFrame;
		internal Coroutine waitingFor;
	}

	/// <summary>Scripts: the engine calls Awake, Start, Update and the rest by name, at any visibility.</summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(System.Collections.IEnumerator routine) => Engine.startCoroutine(this, routine, null);

		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo method = Engine.findMethod(GetType(), methodName, 0);
			if (method == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Engine.startCoroutine(this, (System.Collections.IEnumerator)method.Invoke(this, null), methodName);
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (c.methodName == methodName)
					Engine.stopCoroutine(c);
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
				Engine.stopCoroutine(c);
		}

		public void Invoke(string methodName, float time) => Engine.invokeLater(this, methodName, time);
	}
}
