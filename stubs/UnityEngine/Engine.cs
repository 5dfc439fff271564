// Stand-in for the Unity player itself: the host's side of the engine stand-in. It keeps the
// scenes in build order, the live objects, the frame loop (Awake, Start, physics, Update,
// coroutines, destruction, level loads) and a fixed time step. The example drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		public static float FixedStep = 0.02f;
		public static Action<string> Output = Console.WriteLine;
		public static readonly List<string> Errors = new List<string>();
		public static bool QuitRequested;
		public static int Loads;

		internal static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<ValueTuple<Type, string, int>, MethodInfo> methods = new Dictionary<ValueTuple<Type, string, int>, MethodInfo>();
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		internal static int frame, loadedLevel = -1, pendingLevel = -1;
		static int prefabDepth;
		static bool building;

		public static void AddScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }
		public static IEnumerable<GameObject> Objects { get { return objects.Where(g => g.activeInHierarchy); } }

		// Forgets the scenes, the objects, the time and the input, as a new start of the player.
		public static void Reset() {
			scenes.Clear(); objects.Clear(); coroutines.Clear(); destroyQueue.Clear(); keys.Clear(); Errors.Clear();
			frame = 0; loadedLevel = pendingLevel = -1; QuitRequested = false;
			Time.time = 0; Time.timeScale = 1;
			Input.acceleration = Vector3.zero; Input.touches.Clear();
		}

		// Objects made in build are assets (prefabs): they come into the scene only when instantiated.
		public static T Prefab<T>(Func<T> build) {
			prefabDepth++;
			try { return build(); } finally { prefabDepth--; }
		}

		internal static void Created(GameObject g) {
			g.inScene = prefabDepth == 0;
			if (g.inScene) objects.Add(g);
		}

		public static void LoadLevel(int index) {
			foreach (GameObject g in objects.ToArray()) DestroyNow(g);
			objects.Clear(); coroutines.Clear(); destroyQueue.Clear();
			loadedLevel = index;
			Loads++;
			building = true;
			try { scenes[index].Value(); } finally { building = false; }
			foreach (GameObject g in objects.ToArray()) Awaken(g);
			Output("scene: " + scenes[index].Key);
		}
		internal static int LevelIndex(string name) { return scenes.FindIndex(s => s.Key == name); }

		// Awake for the behaviours of an object as it becomes active in the scene.
		internal static void Awaken(GameObject g) {
			if (building || !g.activeInHierarchy) return;
			foreach (Component c in g.components.ToArray()) {
				MonoBehaviour m = c as MonoBehaviour;
				if (m != null && !m.awoken) { m.awoken = true; Call(m, "Awake"); }
			}
			foreach (Transform t in g.transform.children.ToArray()) Awaken(t.gameObject);
		}

		static IEnumerable<MonoBehaviour> Behaviours() {
			foreach (GameObject g in objects.ToArray()) {
				foreach (Component c in g.components.ToArray()) {
					MonoBehaviour m = c as MonoBehaviour;
					if (m != null && !m.destroyed && m.awoken && m.isActiveAndEnabled) yield return m;
				}
			}
		}

		/// <summary>
		/// Each frame advances by the fixed FixedStep times timeScale, unlike Unity's measured
		/// deltaTime, and physics steps exactly once per frame. Only Start, Update and coroutines
		/// run here; FixedUpdate, LateUpdate and OnEnable are never called.
		/// </summary>
		public static void Frame() {
			frame++;
			Time.deltaTime = FixedStep * Time.timeScale;
			Time.time += Time.deltaTime;
			foreach (MonoBehaviour m in Behaviours()) {
				if (!m.started) { m.started = true; Call(m, "Start"); }
			}
			Physics.Step(Time.deltaTime);
			foreach (MonoBehaviour m in Behaviours()) {
				if (m.started) Call(m, "Update");
			}
			foreach (Coroutine c in coroutines.ToArray()) {
				if (!c.done && c.lastFrame < frame && c.resumeAt <= Time.time) Step(c);
			}
			coroutines.RemoveAll(c => c.done);
			keys.Clear();
			foreach (KeyValuePair<Object, float> d in destroyQueue.ToArray()) {
				if (d.Value <= Time.time) { destroyQueue.Remove(d); DestroyNow(d.Key); }
			}
			objects.RemoveAll(g => g.destroyed);
			if (pendingLevel >= 0) {
				int level = pendingLevel;
				pendingLevel = -1;
				LoadLevel(level);
			}
		}

		// The application goes to the background or comes back.
		public static void ApplicationPause(bool paused) {
			foreach (MonoBehaviour m in Behaviours()) Call(m, "OnApplicationPause", paused);
		}

		internal static MethodInfo FindMethod(Type type, string name, int parameters) {
			ValueTuple<Type, string, int> key = ValueTuple.Create(type, name, parameters);
			MethodInfo m;
			if (!methods.TryGetValue(key, out m)) {
				m = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parameters && x.DeclaringType != typeof(MonoBehaviour));
				methods[key] = m;
			}
			return m;
		}

		// Calls a script's method by name if it has one; an exception is logged and the frame goes on.
		internal static bool Call(MonoBehaviour m, string name, params object[] args) {
			MethodInfo method = FindMethod(m.GetType(), name, args.Length);
			if (method == null && args.Length == 1) method = FindMethod(m.GetType(), name, 0);
			if (method == null) return false;
			object[] values = args.Length == 0 ? null : method.GetParameters().Select((p, i) => Convert.ChangeType(args[i], p.ParameterType)).ToArray();
			try { method.Invoke(m, values); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return true;
		}

		internal static bool Message(GameObject g, string name, bool hasValue, object value) {
			bool received = false;
			foreach (Component c in g.components.ToArray()) {
				MonoBehaviour m = c as MonoBehaviour;
				if (m != null && !m.destroyed) received |= hasValue ? Call(m, name, value) : Call(m, name);
			}
			return received;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name) {
			Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = name };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c) {
			if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; return; }
			c.lastFrame = frame;
			try {
				if (!c.routine.MoveNext()) { c.done = true; return; }
			} catch (Exception e) {
				Debug.LogException(e);
				c.done = true;
				return;
			}
			// Only WaitForSeconds delays a routine in this stub; anything else, including a nested
			// coroutine, resumes on the next frame. Unity waits for a yielded coroutine to finish.
			WaitForSeconds w = c.routine.Current as WaitForSeconds;
			c.resumeAt = w != null ? Time.time + w.seconds : 0;
		}

		internal static void Destroy(Object obj, float t) {
			if ((object)obj != null) destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		static void DestroyNow(Object obj) {
			if (obj.destroyed) return;
			GameObject g = obj as GameObject;
			Component c = obj as Component;
			if (g == null && !(c is Transform) && c != null) {
				EndComponent(c);
				c.gameObject.components.Remove(c);
				return;
			}
			// Destroying a Transform is skipped silently here, whereas Unity refuses it with an
			// error.
			if (g == null) return;
			foreach (Transform child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
			foreach (Component k in g.components) EndComponent(k);
			g.destroyed = true;
			if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
		}

		static void EndComponent(Component c) {
			MonoBehaviour m = c as MonoBehaviour;
			if (m != null && m.awoken) Call(m, "OnDestroy");
			c.destroyed = true;
		}

		// Copies the whole hierarchy with its components; fields that referred inside the original
		// refer to the copies. The copy is named "<name>(Clone)".
		internal static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> copies = new List<Component>();
			GameObject root = Copy(source.transform, null, map, copies);
			foreach (Component c in copies) Remap(c, map);
			root.name = source.name + "(Clone)";
			root.transform.position = position;
			root.transform.rotation = rotation;
			Awaken(root);
			return map[original];
		}

		static GameObject Copy(Transform t, Transform parent, Dictionary<Object, Object> map, List<Component> copies) {
			GameObject source = t.gameObject;
			GameObject g = new GameObject(source.name, t is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			g.tag = source.tag;
			if (!source.activeSelf) g.SetActive(false);
			g.transform.localScale = t.localScale;
			if (parent != null) g.transform.SetParent(parent);
			g.transform.localPosition = t.localPosition;
			g.transform.localRotation = t.localRotation;
			map[source] = g;
			map[t] = g.transform;
			foreach (Component c in source.components) {
				if (c is Transform) continue;
				Component copy = c.CloneFor(g);
				g.components.Add(copy);
				map[c] = copy;
				copies.Add(copy);
			}
			foreach (Transform child in t.children) Copy(child, g.transform, map, copies);
			return g;
		}

		static void Remap(Component c, Dictionary<Object, Object> map) {
			for (Type type = c.GetType(); type != typeof(Object); type = type.BaseType) {
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					object value = f.GetValue(c);
					Object o = value as Object;
					Object mapped;
					if (o is object && map.TryGetValue(o, out mapped)) f.SetValue(c, mapped);
					Array a = value as Array;
					if (a != null && typeof(Object).IsAssignableFrom(a.GetType().GetElementType())) {
						Array copy = (Array)a.Clone();
						for (int i = 0; i < copy.Length; i++) {
							Object e = copy.GetValue(i) as Object;
							if (e is object && map.TryGetValue(e, out mapped)) copy.SetValue(mapped, i);
						}
						f.SetValue(c, copy);
					}
				}
			}
		}
	}
}
