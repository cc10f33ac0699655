// Engine stand-in (UnityEngine): the host loop that the start and the tests drive. It loads a scene
// (objects built and wired, then every Awake), runs fixed 1/60 s frames (physics, Update,
// coroutines, LateUpdate, end-of-frame destruction) and copies prefabs as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>
		/// Every frame here lasts exactly this long, so Time advances in even steps. In Unity the
		/// frame time follows the real time each frame took.
		/// </summary>
		public const float FrameTime = 1f / 60f;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Collider2D> colliders = new List<Collider2D>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(MonoBehaviour owner, string method, double time)> invokes = new List<(MonoBehaviour, string, double)>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>(new PairComparer());
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static bool loading;

		/// <summary>Set by Application.Quit; the start ends the run when it sees it.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>A fresh launch: every object, the clock, input, prefs in memory and resources are cleared.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects)
				markDestroyed(go);
			objects.Clear();
			behaviours.Clear();
			colliders.Clear();
			coroutines.Clear();
			invokes.Clear();
			pendingDestroy.Clear();
			contacts.Clear();
			Time.reset();
			Input.reset();
			PlayerPrefs.reset();
			Resources.assets.Clear();
			Camera.mainCamera = null;
			AudioListener.volume = 1f;
			AudioListener.pause = false;
			QuitRequested = false;
		}

		/// <summary>Loads a scene as the engine does: build wires the objects, then every Awake runs in creation order.</summary>
		public static void LoadScene(Action build)
		{
			loading = true;
			try
			{
				build();
			}
			finally
			{
				loading = false;
			}
			// In this stub, Awake (with OnEnable straight after it) runs in the order the
			// components were created. Unity promises no order of Awake between objects.
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed && !mb.awoken && mb.gameObject.activeInHierarchy)
					awaken(mb);
		}

		public static void RunSeconds(float seconds)
		{
			int frames = (int)Math.Round(seconds / FrameTime);
			for (int i = 0; i < frames && !QuitRequested; i++)
				Frame();
		}

		public static void Frame()
		{
			Time.advance();
			Input.beginFrame();

			for (int i = 0; i < behaviours.Count; i++)
			{
				MonoBehaviour mb = behaviours[i];
				if (ready(mb) && !mb.started)
				{
					mb.started = true;
					call(mb, "Start");
				}
			}

			// This stub steps physics once per frame, before Update. Unity steps it on its own
			// fixed timestep, which can run zero or several times in a frame; as here, it does not
			// step while timeScale is 0.
			if (Time.timeScale > 0f)
				physicsStep();

			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (ready(mb) && mb.started)
					call(mb, "Update");

			runCoroutines();
			runInvokes();

			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (ready(mb) && mb.started)
					call(mb, "LateUpdate");

			for (int i = 0; i < pendingDestroy.Count; i++)
				destroyNow(pendingDestroy[i]);
			pendingDestroy.Clear();

			Input.endFrame();
			objects.RemoveAll(o => o.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			colliders.RemoveAll(c => c.destroyed);
		}

		/// <summary>The app goes to the background (true) or comes back (false).</summary>
		public static void ApplicationPause(bool paused)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (ready(mb))
					call(mb, "OnApplicationPause", paused);
		}

		static bool ready(MonoBehaviour mb) => !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy;

		// ---- lifecycle

		internal static MethodInfo findMethod(Type type, string name, int parameterCount)
		{
			if (methods.TryGetValue((type, name, parameterCount), out MethodInfo found))
				return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount);
				if (found != null)
					break;
			}
			methods[(type, name, parameterCount)] = found;
			return found;
		}

		internal static void invoke(object target, MethodInfo method, object[] args)
		{
			try
			{
				method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		static void call(MonoBehaviour mb, string name, params object[] args)
		{
			MethodInfo method = findMethod(mb.GetType(), name, args.Length);
			if (method != null)
				invoke(mb, method, args.Length == 0 ? null : args);
		}

		static void awaken(MonoBehaviour mb)
		{
			mb.awoken = true;
			call(mb, "Awake");
			if (!mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy)
				call(mb, "OnEnable");
		}

		internal static Component createComponent(GameObject go, Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.owner = go;
			fillSerialisedFields(c);
			go.components.Add(c);
			if (c is MonoBehaviour mb)
				behaviours.Add(mb);
			if (c is Collider2D collider)
				colliders.Add(collider);
			if (c is Camera camera && Camera.mainCamera == null)
				Camera.mainCamera = camera;
			return c;
		}

		internal static void awakeIfActive(Component c)
		{
			if (!loading && c is MonoBehaviour mb && c.gameObject.activeInHierarchy)
				awaken(mb);
		}

		internal static void setActive(GameObject go, bool value)
		{
			if (go.activeSelfValue == value)
				return;
			bool wasActive = go.activeInHierarchy;
			go.activeSelfValue = value;
			activeChanged(go, wasActive);
		}

		internal static void activeChanged(GameObject go, bool wasActive)
		{
			if (loading || go.destroyed || wasActive == go.activeInHierarchy)
				return;
			if (wasActive)
				deactivateTree(go);
			else
				activateTree(go);
		}

		static void activateTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.destroyed || !go.activeInHierarchy)
					continue;
				if (!mb.awoken)
					awaken(mb);
				else if (mb.enabled)
					call(mb, "OnEnable");
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf)
					activateTree(child.gameObject);
		}

		static void deactivateTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.destroyed)
					continue;
				mb.StopAllCoroutines();
				if (mb.awoken && mb.enabled)
					call(mb, "OnDisable");
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf)
					deactivateTree(child.gameObject);
		}

		internal static void enabledChanged(Behaviour b)
		{
			if (loading || b.destroyed || !(b is MonoBehaviour mb) || !b.gameObject.activeInHierarchy)
				return;
			if (!mb.awoken)
				awaken(mb);
			else
				call(mb, b.enabled ? "OnEnable" : "OnDisable");
		}

		// ---- destruction

		internal static void destroy(Object obj, bool immediate)
		{
			if (obj == null)
				return;
			if (immediate)
				destroyNow(obj);
			else if (!pendingDestroy.Any(o => ReferenceEquals(o, obj)))
				pendingDestroy.Add(obj);
		}

		static void destroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy)
					deactivateTree(go);
				foreach (MonoBehaviour mb in tree(go).SelectMany(o => o.components).OfType<MonoBehaviour>().ToArray())
					if (mb.awoken && !mb.destroyed)
						call(mb, "OnDestroy");
				Transform parent = go.transform.parent;
				if (parent != null)
					parent.children.Remove(go.transform);
				markDestroyed(go);
			}
			else if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted.");
			}
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					mb.StopAllCoroutines();
					if (mb.awoken && mb.isActiveAndEnabled)
						call(mb, "OnDisable");
					if (mb.awoken)
						call(mb, "OnDestroy");
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		static IEnumerable<GameObject> tree(GameObject go)
		{
			yield return go;
			foreach (Transform child in go.transform.children.ToArray())
				foreach (GameObject o in tree(child.gameObject))
					yield return o;
		}

		static void markDestroyed(GameObject go)
		{
			foreach (GameObject o in tree(go).ToArray())
			{
				foreach (Component c in o.components)
				{
					if (c is MonoBehaviour mb)
						mb.StopAllCoroutines();
					c.destroyed = true;
				}
				o.destroyed = true;
			}
		}

		// ---- coroutines and Invoke

		internal static Coroutine startCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
				return null;
			if (owner.destroyed || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			owner.coroutines.Add(c);
			coroutines.Add(c);
			step(c);
			return c;
		}

		static void step(Coroutine c)
		{
			bool more;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (c.done)
				return;
			if (!more)
			{
				finish(c);
				return;
			}
			object yielded = c.routine.Current;
			c.resumeFrame = Time.frameCount + 1;
			// Only WaitForSeconds and an unfinished Coroutine are treated specially; anything else
			// yielded waits one frame. Unity resumes after WaitForEndOfFrame at the end of the
			// same frame, and runs a yielded IEnumerator as a nested coroutine.
			c.resumeTime = yielded is WaitForSeconds wait ? Time.time + wait.seconds : float.NegativeInfinity;
			c.waitingFor = yielded is Coroutine child && !child.done ? child : null;
		}

		static void finish(Coroutine c)
		{
			stopCoroutine(c);
			foreach (Coroutine waiting in coroutines.ToArray())
				if (waiting.waitingFor == c && !waiting.done)
				{
					waiting.waitingFor = null;
					step(waiting);
				}
		}

		internal static void stopCoroutine(Coroutine c)
		{
			c.done = true;
			c.owner.coroutines.Remove(c);
			coroutines.Remove(c);
		}

		static void runCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && c.waitingFor == null && Time.frameCount >= c.resumeFrame && Time.time >= c.resumeTime)
					step(c);
		}

		internal static void invokeLater(MonoBehaviour owner, string methodName, float delay)
		{
			invokes.Add((owner, methodName, Time.time + delay));
		}

		static void runInvokes()
		{
			foreach (var pending in invokes.ToArray())
			{
				if (pending.owner.destroyed)
					invokes.Remove(pending);
				else if (Time.time >= pending.time)
				{
					invokes.Remove(pending);
					call(pending.owner, pending.method);
				}
			}
		}

		// ---- Instantiate: a copy of the hierarchy with fresh components and their serialised fields

		internal static T instantiate<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
		{
			GameObject source = original is GameObject g ? g : (original as Component)?.gameObject;
			// This stub throws for anything but a game object or a component. Unity can
			// instantiate any UnityEngine.Object, such as a ScriptableObject.
			if (source == null)
				throw new ArgumentException("The stand-in instantiates game objects and components only.");
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = cloneTree(source, map);
			copy.name = source.name + "(Clone)";
			copy.transform.position = position ?? source.transform.position;
			copy.transform.rotation = rotation ?? source.transform.rotation;
			foreach (var pair in map)
				if (pair.Key is Component from)
					copyFields(from, pair.Value, map);
			if (!loading && copy.activeInHierarchy)
				activateTree(copy);
			return (T)map[original];
		}

		static GameObject cloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
			go.layer = source.layer;
			go.activeSelfValue = source.activeSelfValue;
			go.transform.copyLocal(source.transform);
			map[source] = go;
			map[source.transform] = go.transform;
			foreach (Component c in source.components)
				if (!(c is Transform) && !c.destroyed)
					map[c] = createComponent(go, c.GetType());
			foreach (Transform child in source.transform.children)
				cloneTree(child.gameObject, map).transform.linkParent(go.transform);
			return go;
		}

		static void copyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (serialised(f))
						f.SetValue(to, copyValue(f.GetValue(from), map));
		}

		static bool serialised(FieldInfo f) => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute))
			&& (f.IsPublic || f.IsDefined(typeof(SerializeField))) && serialisable(f.FieldType, true);

		/// <summary>As the engine's serialiser does, a serialised string, list, array or class field is never null.</summary>
		static void fillSerialisedFields(object target)
		{
			for (Type t = target.GetType(); t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (serialised(f) && f.GetValue(target) == null && !typeof(Object).IsAssignableFrom(f.FieldType))
						f.SetValue(target, f.FieldType == typeof(string) ? string.Empty
							: f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0)
							: Activator.CreateInstance(f.FieldType, true));
		}

		static bool serialisable(Type t, bool container)
		{
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			if (container && t.IsArray)
				return serialisable(t.GetElementType(), false);
			if (container && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return serialisable(t.GetGenericArguments()[0], false);
			return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t);
		}

		static object copyValue(object value, Dictionary<Object, Object> map)
		{
			switch (value)
			{
				case null:
					return null;
				case Object o:
					return map.TryGetValue(o, out Object mapped) ? mapped : o;
				case string _:
					return value;
				case Array array:
					Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
					for (int i = 0; i < array.Length; i++)
						newArray.SetValue(copyValue(array.GetValue(i), map), i);
					return newArray;
				case IList list:
					IList newList = (IList)Activator.CreateInstance(list.GetType());
					foreach (object item in list)
						newList.Add(copyValue(item, map));
					return newList;
			}
			if (value.GetType().IsValueType)
				return value;
			object copy = Activator.CreateInstance(value.GetType(), true);
			copyFields(value, copy, map);
			return copy;
		}

		internal static T[] findObjectsOfType<T>() where T : Component
		{
			return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).Where(c => !c.destroyed).ToArray();
		}

		// ---- 2D physics: trigger messages when two colliders start to overlap and one is a trigger

		static void physicsStep()
		{
			// This stub sends only OnTriggerEnter2D, tests overlap as circles, and needs no
			// Rigidbody2D. Unity also sends Stay and Exit trigger messages and collision messages
			// for non-triggers, and sends none of them unless one of the pair has a Rigidbody2D.
			Collider2D[] live = colliders.Where(c => c.active).ToArray();
			var now = new HashSet<(Collider2D, Collider2D)>(new PairComparer());
			var entered = new List<(Collider2D, Collider2D)>();
			for (int i = 0; i < live.Length; i++)
				for (int j = i + 1; j < live.Length; j++)
				{
					Collider2D a = live[i], b = live[j];
					if ((!a.isTrigger && !b.isTrigger) || a.gameObject == b.gameObject || !a.overlaps(b.center, b.worldRadius))
						continue;
					now.Add((a, b));
					if (!contacts.Contains((a, b)))
						entered.Add((a, b));
				}
			contacts = now;
			foreach (var (a, b) in entered)
			{
				sendTrigger(a, b);
				sendTrigger(b, a);
			}
		}

		static void sendTrigger(Collider2D self, Collider2D other)
		{
			if (self.destroyed || other.destroyed || !self.gameObject.activeInHierarchy)
				return;
			foreach (Component c in self.gameObject.components.ToArray())
				if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
					call(mb, "OnTriggerEnter2D", other);
		}

		sealed class PairComparer : IEqualityComparer<(Collider2D, Collider2D)>
		{
			public bool Equals((Collider2D, Collider2D) x, (Collider2D, Collider2D) y)
				=> ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2);

			public int GetHashCode((Collider2D, Collider2D) pair)
				=> HashCode.Combine(pair.Item1.GetHashCode(), pair.Item2.GetHashCode());
		}
	}
}
