// Stand-in for the Unity engine (UnityEngine.dll): vectors, rotations, colours and Mathf,
// as Unity defines them (left-handed: +X right, +Y up, +Z forward; Euler angles in degrees
// applied Z, then X, then Y). System.Numerics does the arithmetic.
using System;
using N = System.Numerics;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1})", x, y); }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
		public static Vector3 right { get { return new Vector3(1, 0, 0); } }
		public static Vector3 left { get { return new Vector3(-1, 0, 0); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		public void Normalize() { this = normalized; }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return a * d; }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-5f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
		/// <summary>
		/// Equals here uses the approximate ==, so vectors less than 1e-5 apart count as equal.
		/// Unity's Equals compares the components exactly, and only its == allows the tolerance.
		/// </summary>
		public override bool Equals(object o) { return o is Vector3 && this == (Vector3)o; }
		public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode(); }
		public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta) {
			Vector3 d = target - current;
			float m = d.magnitude;
			if (m <= maxDistanceDelta || m == 0) return target;
			return current + d / m * maxDistanceDelta;
		}
		// Turns the direction spherically and the length linearly.
		public static Vector3 Slerp(Vector3 a, Vector3 b, float t) {
			t = Mathf.Clamp01(t);
			float la = a.magnitude, lb = b.magnitude;
			if (la < 1e-5f || lb < 1e-5f) return Lerp(a, b, t);
			Vector3 ua = a / la, ub = b / lb;
			float angle = (float)Math.Acos(Mathf.Clamp(Dot(ua, ub), -1, 1));
			if (angle < 1e-4f) return Lerp(a, b, t);
			Vector3 dir;
			if (Math.PI - angle < 1e-4f) {
				Vector3 axis = Cross(ua, Math.Abs(ua.y) < 0.9f ? up : right).normalized;
				dir = Quaternion.AngleAxis(180 * t, axis) * ua;
			} else {
				float s = (float)Math.Sin(angle);
				dir = ua * ((float)Math.Sin((1 - t) * angle) / s) + ub * ((float)Math.Sin(t * angle) / s);
			}
			return dir * (la + (lb - la) * t);
		}
		internal N.Vector3 N { get { return new N.Vector3(x, y, z); } }
		internal static Vector3 From(N.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
	}

	public struct Quaternion {
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		static Quaternion From(N.Quaternion q) { return new Quaternion(q.X, q.Y, q.Z, q.W); }
		N.Quaternion N { get { return new N.Quaternion(x, y, z, w); } }
		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		public static Quaternion Euler(float x, float y, float z) {
			return From(System.Numerics.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad));
		}
		public static Quaternion Euler(Vector3 e) { return Euler(e.x, e.y, e.z); }
		public Vector3 eulerAngles {
			get {
				Vector3 f = this * Vector3.forward, r = this * Vector3.right, u = this * Vector3.up;
				float ex, ey, ez;
				if (Math.Abs(f.y) > 0.99999f) {
					ex = f.y > 0 ? -90 : 90; ez = 0;
					ey = (float)Math.Atan2(-r.z, r.x) * Mathf.Rad2Deg;
				} else {
					ex = (float)Math.Asin(-f.y) * Mathf.Rad2Deg;
					ey = (float)Math.Atan2(f.x, f.z) * Mathf.Rad2Deg;
					ez = (float)Math.Atan2(r.y, u.y) * Mathf.Rad2Deg;
				}
				return new Vector3(Mathf.Repeat(ex, 360), Mathf.Repeat(ey, 360), Mathf.Repeat(ez, 360));
			}
			set { this = Euler(value); }
		}
		public static Quaternion AngleAxis(float angle, Vector3 axis) {
			return From(System.Numerics.Quaternion.CreateFromAxisAngle(System.Numerics.Vector3.Normalize(axis.N), angle * Mathf.Deg2Rad));
		}
		// The rotation whose forward looks along the direction, with +Y up.
		public static Quaternion LookRotation(Vector3 forward) {
			// A zero direction silently gives identity in this stub; Unity also returns identity
			// but logs that the viewing vector is zero.
			if (forward.magnitude < 1e-5f) return identity;
			Vector3 f = forward.normalized;
			return Euler((float)Math.Asin(Mathf.Clamp(-f.y, -1, 1)) * Mathf.Rad2Deg, (float)Math.Atan2(f.x, f.z) * Mathf.Rad2Deg, 0);
		}
		public static Quaternion Inverse(Quaternion q) { return From(System.Numerics.Quaternion.Inverse(q.N)); }
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) { return From(System.Numerics.Quaternion.Slerp(a.N, b.N, Mathf.Clamp01(t))); }
		public static float Angle(Quaternion a, Quaternion b) {
			float d = Math.Min(Math.Abs(System.Numerics.Quaternion.Dot(a.N, b.N)), 1f);
			return (float)Math.Acos(d) * 2 * Mathf.Rad2Deg;
		}
		public static Quaternion operator *(Quaternion a, Quaternion b) { return From(System.Numerics.Quaternion.Concatenate(b.N, a.N)); }
		public static Vector3 operator *(Quaternion q, Vector3 v) { return Vector3.From(System.Numerics.Vector3.Transform(v.N, q.N)); }
	}

	public static class Mathf {
		public const float Deg2Rad = (float)(Math.PI / 180);
		public const float Rad2Deg = (float)(180 / Math.PI);
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Tan(float f) { return (float)Math.Tan(f); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
		public static float Clamp01(float v) { return Clamp(v, 0, 1); }
		public static float MoveTowards(float current, float target, float maxDelta) {
			return Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
		}
		/// <summary>
		/// Where rounding leaves the full length, this stub gives 0. Repeat(-1e-8, 360) computes
		/// 360 here and returns 0, while Unity clamps into 0 to length and returns 360.
		/// </summary>
		public static float Repeat(float t, float length) { float r = t - (float)Math.Floor(t / length) * length; return r >= length ? 0 : r; }
	}

	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1) { }
		public static Color green { get { return new Color(0, 1, 0); } }
		public override string ToString() { return string.Format("RGBA({0:F2}, {1:F2}, {2:F2}, {3:F2})", r, g, b, a); }
	}
}
