// Stand-in for the Unity engine (UnityEngine.dll): rigidbodies, box colliders, physics
// (motion by velocity, triggers, collisions, ray casts), audio, renderers, animator, camera.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Rigidbody : Component {
		public Vector3 velocity;
		public bool isKinematic;
	}

	// Box-shaped, by its world bounds.
	public class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		internal HashSet<Collider> touching = new HashSet<Collider>();

		internal override Component CloneFor(GameObject g) {
			Collider c = (Collider)base.CloneFor(g);
			c.touching = new HashSet<Collider>();
			return c;
		}

		public Rigidbody attachedRigidbody {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody r = t.GetComponent<Rigidbody>();
					if (r != null) return r;
				}
				return null;
			}
		}

		/// <summary>
		/// Bounds takes the axis-aligned box around the eight turned corners, so Overlaps and
		/// RaycastAll test that larger box; Unity's BoxCollider tests the turned box itself.
		/// </summary>
		internal void Bounds(out Vector3 min, out Vector3 max) {
			min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			max = -min;
			Vector3 p = transform.position, s = transform.lossyScale;
			Quaternion r = transform.rotation;
			for (int i = 0; i < 8; i++) {
				Vector3 corner = center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
				Vector3 w = p + r * Vector3.Scale(s, corner);
				min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
				max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
			}
		}

		internal bool Overlaps(Collider other) {
			Vector3 a0, a1, b0, b1;
			Bounds(out a0, out a1);
			other.Bounds(out b0, out b1);
			return a0.x <= b1.x && b0.x <= a1.x && a0.y <= b1.y && b0.y <= a1.y && a0.z <= b1.z && b0.z <= a1.z;
		}
	}

	public struct RaycastHit {
		public Collider collider;
		public float distance;
		public Vector3 point;
	}

	public class Collision {
		public Collider collider;
		public GameObject gameObject;
		public Vector3 relativeVelocity;
	}

	public static class Physics {
		static readonly Dictionary<Tuple<Object, Object>, Tuple<Collider, Collider>> contacts = new Dictionary<Tuple<Object, Object>, Tuple<Collider, Collider>>();

		static List<Collider> live = new List<Collider>();
		static int liveFrame = -1;

		// The enabled colliders of active objects, gathered once a frame.
		static List<Collider> Live() {
			if (liveFrame == Engine.frame) return live;
			liveFrame = Engine.frame;
			List<Collider> list = live = new List<Collider>();
			foreach (GameObject g in Engine.objects) {
				if (!g.activeInHierarchy) continue;
				foreach (Component c in g.components) {
					Collider k = c as Collider;
					if (k != null && k.enabled && !k.destroyed) list.Add(k);
				}
			}
			return list;
		}

		// Hits along the ray against the enabled colliders; a ray that starts inside one does not hit it.
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance) {
			Vector3 d = direction.normalized;
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Live()) {
				Vector3 min, max;
				c.Bounds(out min, out max);
				float near = float.MinValue, far = float.MaxValue;
				float[] o = { origin.x, origin.y, origin.z }, dir = { d.x, d.y, d.z }, lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++) {
					if (Math.Abs(dir[i]) < 1e-8f) { miss = o[i] < lo[i] || o[i] > hi[i]; continue; }
					float t1 = (lo[i] - o[i]) / dir[i], t2 = (hi[i] - o[i]) / dir[i];
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
				}
				if (miss || near > far || near < 0 || near > maxDistance) continue;
				hits.Add(new RaycastHit { collider = c, distance = near, point = origin + d * near });
			}
			return hits.ToArray();
		}

		static Object Body(Collider c) { return (Object)c.attachedRigidbody ?? c; }
		static bool Moving(Collider c) { Rigidbody r = c.attachedRigidbody; return r != null && !r.isKinematic; }

		/// <summary>
		/// Velocity is applied with no gravity, and overlapping solids are never pushed apart. A
		/// Unity Rigidbody falls under gravity by default and is kept out of other solid colliders.
		/// </summary>
		internal static void Step(float dt) {
			foreach (GameObject g in Engine.objects.ToArray()) {
				if (!g.activeInHierarchy) continue;
				Rigidbody r = g.GetComponent<Rigidbody>();
				if (r != null && !r.isKinematic) g.transform.position += r.velocity * dt;
				Animator a = g.GetComponent<Animator>();
				if (a != null) a.Move(dt);
			}
			liveFrame = -1;
			List<Collider> live = Live();
			// Triggers: a pair is watched when one side has a rigidbody.
			foreach (Collider t in live.Where(c => c.isTrigger)) {
				HashSet<Collider> now = new HashSet<Collider>(live.Where(c => c != t && c.gameObject != t.gameObject
					&& (c.attachedRigidbody != null || t.attachedRigidbody != null) && t.Overlaps(c)));
				foreach (Collider c in t.touching.ToArray()) {
					if (!now.Contains(c)) Engine.Message(t.gameObject, "OnTriggerExit", true, c);
				}
				// Trigger messages go only to the trigger's object in this stub; Unity also sends
				// them to the other collider's object.
				foreach (Collider c in now) Engine.Message(t.gameObject, t.touching.Contains(c) ? "OnTriggerStay" : "OnTriggerEnter", true, c);
				t.touching = now;
			}
			// Collisions: solid colliders of different bodies, one of them moved by physics.
			HashSet<Tuple<Object, Object>> seen = new HashSet<Tuple<Object, Object>>();
			List<Collider> solid = live.Where(c => !c.isTrigger).ToList();
			foreach (Collider a in solid.Where(Moving)) {
				foreach (Collider b in solid) {
					Object ba = Body(a), bb = Body(b);
					if (ba == bb || (Moving(b) && ba.GetHashCode() > bb.GetHashCode())) continue;
					Tuple<Object, Object> key = Tuple.Create(ba, bb);
					if (seen.Contains(key) || !a.Overlaps(b)) continue;
					seen.Add(key);
					if (!contacts.ContainsKey(key)) {
						contacts[key] = Tuple.Create(a, b);
						Notify("OnCollisionEnter", a, b);
					}
				}
			}
			foreach (KeyValuePair<Tuple<Object, Object>, Tuple<Collider, Collider>> kv in contacts.ToArray()) {
				if (seen.Contains(kv.Key)) continue;
				contacts.Remove(kv.Key);
				if (!kv.Value.Item1.destroyed && !kv.Value.Item2.destroyed) Notify("OnCollisionExit", kv.Value.Item1, kv.Value.Item2);
			}
		}

		static void Notify(string message, Collider a, Collider b) {
			Vector3 va = a.attachedRigidbody != null ? a.attachedRigidbody.velocity : Vector3.zero;
			Vector3 vb = b.attachedRigidbody != null ? b.attachedRigidbody.velocity : Vector3.zero;
			Engine.Message(Owner(a), message, true, new Collision { collider = b, gameObject = b.gameObject, relativeVelocity = va - vb });
			Engine.Message(Owner(b), message, true, new Collision { collider = a, gameObject = a.gameObject, relativeVelocity = vb - va });
		}
		static GameObject Owner(Collider c) { Rigidbody r = c.attachedRigidbody; return r != null ? r.gameObject : c.gameObject; }
	}

	public class AudioClip : Object {
		/// <summary>
		/// Every clip in this stub lasts one second, so a clip that does not loop stops playing one
		/// second after Play; Unity uses the clip's real length.
		/// </summary>
		public float length = 1;
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;
		float vol = 1;
		bool playing;
		float startTime;
		public float volume { get { return vol; } set { vol = Mathf.Clamp01(value); } }
		public void Play() { playing = true; startTime = Time.time; }
		public void Stop() { playing = false; }
		// Plays until stopped, or to the end of a clip that does not loop.
		public bool isPlaying { get { return playing && clip != null && (loop || Time.time - startTime < clip.length); } }
	}

	public class Renderer : Component {
		public bool enabled = true;
	}
	public class MeshRenderer : Renderer { }

	// Plays a walk as root motion: forward at a walking pace while "Speed" is 1.
	public class Animator : Behaviour {
		public float walkingPace = 1.4f;
		Dictionary<string, float> floats = new Dictionary<string, float>();
		internal override Component CloneFor(GameObject g) {
			Animator a = (Animator)base.CloneFor(g);
			a.floats = new Dictionary<string, float>(floats);
			return a;
		}
		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0; }
		internal void Move(float dt) {
			if (enabled && GetFloat("Speed") == 1) transform.position += transform.forward * walkingPace * dt;
		}
	}

	public class Camera : Behaviour { }

	public class Sprite : Object { }
}
