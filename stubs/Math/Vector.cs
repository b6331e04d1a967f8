// Stand-in for Unity (UnityEngine): Vector2, Vector3 and Vector4.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Vector2
	{
		public const float kEpsilon = 1e-5f;
		public float x, y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public float this[int index]
		{
			get
			{
				switch (index) { case 0: return x; case 1: return y; }
				throw new IndexOutOfRangeException("Invalid Vector2 index!");
			}
			set
			{
				switch (index) { case 0: x = value; return; case 1: y = value; return; }
				throw new IndexOutOfRangeException("Invalid Vector2 index!");
			}
		}

		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
		public float sqrMagnitude { get { return x * x + y * y; } }

		/// <summary>
		/// This stub's Vector2 has only zero and one as named values. Unity's also has up, down,
		/// left and right.
		/// </summary>
		public static Vector2 zero { get { return new Vector2(0f, 0f); } }
		public static Vector2 one { get { return new Vector2(1f, 1f); } }

		public static float Dot(Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }
		public static Vector2 Lerp(Vector2 from, Vector2 to, float t)
		{
			t = Mathf.Clamp01(t);
			return new Vector2(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t);
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator *(float d, Vector2 a) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
		public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).sqrMagnitude < kEpsilon * kEpsilon; }
		public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }

		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

		public override bool Equals(object other)
		{
			if (!(other is Vector2)) return false;
			Vector2 v = (Vector2)other;
			return x.Equals(v.x) && y.Equals(v.y);
		}
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
		public override string ToString() { return ToString("F1"); }
		public string ToString(string format)
		{
			return "(" + x.ToString(format, CultureInfo.InvariantCulture) + ", " + y.ToString(format, CultureInfo.InvariantCulture) + ")";
		}
	}

	public struct Vector3
	{
		public const float kEpsilon = 1e-5f;
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public float this[int index]
		{
			get
			{
				switch (index) { case 0: return x; case 1: return y; case 2: return z; }
				throw new IndexOutOfRangeException("Invalid Vector3 index!");
			}
			set
			{
				switch (index) { case 0: x = value; return; case 1: y = value; return; case 2: z = value; return; }
				throw new IndexOutOfRangeException("Invalid Vector3 index!");
			}
		}

		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public Vector3 normalized { get { return Normalize(this); } }
		public void Normalize() { this = Normalize(this); }

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		/// <summary>
		/// Unity's Vector3 also has down (0, -1, 0), which this stub lacks.
		/// </summary>
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }

		public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}
		public static float Angle(Vector3 from, Vector3 to)
		{
			return (float)Math.Acos(Mathf.Clamp(Dot(from.normalized, to.normalized), -1f, 1f)) * Mathf.Rad2Deg;
		}
		public static float Magnitude(Vector3 a) { return a.magnitude; }
		public static Vector3 Normalize(Vector3 v)
		{
			float m = v.magnitude;
			return m > kEpsilon ? v / m : zero;
		}
		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		public static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z)); }
		public static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z)); }

		public static Vector3 Lerp(Vector3 from, Vector3 to, float t)
		{
			t = Mathf.Clamp01(t);
			return new Vector3(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t, from.z + (to.z - from.z) * t);
		}
		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
		{
			Vector3 d = target - current;
			float m = d.magnitude;
			if (m <= maxDistanceDelta || m == 0f) return target;
			return current + d / m * maxDistanceDelta;
		}

		// Rotates the direction by at most maxRadiansDelta and moves the length by at most maxMagnitudeDelta.
		public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
		{
			float curMag = current.magnitude, tgtMag = target.magnitude;
			if (curMag <= kEpsilon || tgtMag <= kEpsilon) return MoveTowards(current, target, maxMagnitudeDelta);
			Vector3 curDir = current / curMag, tgtDir = target / tgtMag;
			float angle = (float)Math.Acos(Mathf.Clamp(Dot(curDir, tgtDir), -1f, 1f));
			float newMag = Mathf.MoveTowards(curMag, tgtMag, maxMagnitudeDelta);
			if (angle <= maxRadiansDelta) return tgtDir * newMag;
			Vector3 axis = Cross(curDir, tgtDir);
			if (axis.sqrMagnitude < 1e-12f)
			{
				// Opposite directions: any perpendicular axis will do.
				axis = Cross(curDir, Math.Abs(curDir.y) < 0.99f ? up : right);
			}
			Vector3 dir = Quaternion.AngleAxis(maxRadiansDelta * Mathf.Rad2Deg, axis.normalized) * curDir;
			return dir.normalized * newMag;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < kEpsilon * kEpsilon; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

		public override bool Equals(object other)
		{
			if (!(other is Vector3)) return false;
			Vector3 v = (Vector3)other;
			return x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z);
		}
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
		public override string ToString() { return ToString("F1"); }
		public string ToString(string format)
		{
			CultureInfo c = CultureInfo.InvariantCulture;
			return "(" + x.ToString(format, c) + ", " + y.ToString(format, c) + ", " + z.ToString(format, c) + ")";
		}
	}

	public struct Vector4
	{
		public const float kEpsilon = 1e-5f;
		public float x, y, z, w;

		public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public float this[int index]
		{
			get
			{
				switch (index) { case 0: return x; case 1: return y; case 2: return z; case 3: return w; }
				throw new IndexOutOfRangeException("Invalid Vector4 index!");
			}
			set
			{
				switch (index) { case 0: x = value; return; case 1: y = value; return; case 2: z = value; return; case 3: w = value; return; }
				throw new IndexOutOfRangeException("Invalid Vector4 index!");
			}
		}

		public float magnitude { get { return (float)Math.Sqrt(Dot(this, this)); } }
		public float sqrMagnitude { get { return Dot(this, this); } }
		public Vector4 normalized
		{
			get { float m = magnitude; return m > kEpsilon ? this / m : zero; }
		}

		public static Vector4 zero { get { return new Vector4(0f, 0f, 0f, 0f); } }

		public static float Dot(Vector4 a, Vector4 b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

		/// <summary>
		/// Of the arithmetic operators, this stub's Vector4 has only subtraction and division by a
		/// scalar. Unity's also adds, negates and multiplies by a scalar.
		/// </summary>
		public static Vector4 operator -(Vector4 a, Vector4 b) { return new Vector4(a.x - b.x, a.y - b.y, a.z - b.z, a.w - b.w); }
		public static Vector4 operator /(Vector4 a, float d) { return new Vector4(a.x / d, a.y / d, a.z / d, a.w / d); }
		public static bool operator ==(Vector4 a, Vector4 b) { return (a - b).sqrMagnitude < kEpsilon * kEpsilon; }
		public static bool operator !=(Vector4 a, Vector4 b) { return !(a == b); }

		public static implicit operator Vector4(Vector3 v) { return new Vector4(v.x, v.y, v.z, 0f); }
		public static implicit operator Vector3(Vector4 v) { return new Vector3(v.x, v.y, v.z); }

		public override bool Equals(object other)
		{
			if (!(other is Vector4)) return false;
			Vector4 v = (Vector4)other;
			return x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z) && w.Equals(v.w);
		}
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }
		public override string ToString() { return ToString("F1"); }
		public string ToString(string format)
		{
			CultureInfo c = CultureInfo.InvariantCulture;
			return "(" + x.ToString(format, c) + ", " + y.ToString(format, c) + ", " + z.ToString(format, c) + ", " + w.ToString(format, c) + ")";
		}
	}
}
