// Stand-in for the Unity engine (UnityEngine.dll): objects, game objects, components,
// transforms and behaviours with coroutines and messages, as the scripts use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;
		string objectName = "";
		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		// As in Unity, a destroyed object equals null.
		public static bool operator ==(Object a, Object b) {
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static void Destroy(Object obj, float t = 0) { Engine.Destroy(obj, t); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Engine.Instantiate(original, position, rotation);
		}
		public override string ToString() { return name; }
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool inScene;
		bool active = true;
		/// <summary>
		/// Any string can be set as a tag here, unlike Unity, which rejects a tag that is not
		/// defined.
		/// </summary>
		public string tag = "Untagged";
		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }

		// Listing typeof(RectTransform) makes a UI object, as in Unity.
		public GameObject(string name, params Type[] types) {
			this.name = name;
			transform = Array.IndexOf(types, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
			Attach(transform);
			Engine.Created(this);
			foreach (Type t in types) {
				if (t != typeof(RectTransform)) AddComponent(t);
			}
		}

		internal void Attach(Component c) { c.gameObject = this; components.Add(c); }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			Engine.Awaken(this);
			return c;
		}

		public T GetComponent<T>() {
			foreach (Component c in components) {
				if (c is T && !c.destroyed) return (T)(object)c;
			}
			return default(T);
		}

		public T[] GetComponents<T>() {
			List<T> list = new List<T>();
			foreach (Component c in components) {
				if (c is T && !c.destroyed) list.Add((T)(object)c);
			}
			return list.ToArray();
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy {
			get { return active && inScene && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		public void SetActive(bool value) {
			active = value;
			if (value) Engine.Awaken(this);
		}
		public bool CompareTag(string t) { return tag == t; }

		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		public void SendMessage(string methodName) { Send(methodName, false, null); }
		public void SendMessage(string methodName, object value) { Send(methodName, true, value); }
		void Send(string methodName, bool hasValue, object value) {
			if (!Engine.Message(this, methodName, hasValue, value)) {
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		/// <summary>
		/// Only a name equal to the whole string matches here, unlike Unity, where a name
		/// containing '/' is followed as a path through the hierarchy.
		/// </summary>
		public static GameObject Find(string name) {
			foreach (GameObject g in Engine.objects) {
				if (g.name == name && g.activeInHierarchy) return g;
			}
			return null;
		}
		/// <summary>
		/// Any tag is accepted here, and a tag nothing carries gives null; Unity throws for a tag
		/// that is not defined in its tag manager.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) {
			foreach (GameObject g in Engine.objects) {
				if (g.tag == tag && g.activeInHierarchy) return g;
			}
			return null;
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public bool CompareTag(string t) { return gameObject.CompareTag(t); }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
		public Collider collider { get { return gameObject.collider; } }
		public AudioSource audio { get { return gameObject.audio; } }
		public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
		// What a copy made by Instantiate starts with of the engine's own state.
		internal virtual Component CloneFor(GameObject g) {
			Component c = (Component)MemberwiseClone();
			c.gameObject = g;
			return c;
		}
	}

	public enum Space { World, Self }

	public class Transform : Component {
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return parentTransform; } set { SetParent(value); } }
		// Keeps the world position and rotation, as Unity does.
		public void SetParent(Transform p) {
			Vector3 pos = position;
			Quaternion rot = rotation;
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = p;
			if (p != null) p.children.Add(this);
			position = pos;
			rotation = rot;
		}

		public Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }
		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 s = lossyScale;
			Vector3 l = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(l.x / s.x, l.y / s.y, l.z / s.z);
		}
		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		// A direct child by name, active or not.
		public Transform FindChild(string name) {
			foreach (Transform t in children) {
				if (t.name == name) return t;
			}
			return null;
		}
		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self) {
			if (relativeTo == Space.Self) localRotation = localRotation * Quaternion.Euler(eulers);
			else rotation = Quaternion.Euler(eulers) * rotation;
		}
		public void LookAt(Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position); }
	}

	public class Behaviour : Component {
		public bool enabled = true;
		public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
	}

	public class YieldInstruction { }
	public class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal float resumeAt;
		internal int lastFrame;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;

		internal override Component CloneFor(GameObject g) {
			MonoBehaviour m = (MonoBehaviour)base.CloneFor(g);
			m.awoken = m.started = false;
			return m;
		}

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) {
			MethodInfo m = Engine.FindMethod(GetType(), methodName, 0);
			return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, null), methodName);
		}
		// By name: the coroutines started by that name; by instance: that one.
		public void StopCoroutine(string methodName) {
			foreach (Coroutine c in Engine.coroutines) {
				if (c.owner == this && c.methodName == methodName) c.done = true;
			}
		}
		public void StopCoroutine(IEnumerator routine) {
			foreach (Coroutine c in Engine.coroutines) {
				if (c.owner == this && c.routine == routine) c.done = true;
			}
		}
	}
}
