// Stand-in for the Unity engine (headless): Matrix4x4 (column-vector convention as Unity; kept as the transposed System.Numerics matrix).
using N = System.Numerics;

namespace UnityEngine
{
	public struct Matrix4x4
	{
		N.Matrix4x4 n;
		Matrix4x4(N.Matrix4x4 n) { this.n = n; }
		static N.Vector3 V(Vector3 v) => new N.Vector3(v.x, v.y, v.z);
		static Vector3 V(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);

		public static Matrix4x4 identity => new Matrix4x4(N.Matrix4x4.Identity);
		public static Matrix4x4 zero => default;
		public float this[int row, int column] { get => n[column, row]; set => n[column, row] = value; }
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) =>
			new Matrix4x4(N.Matrix4x4.CreateScale(V(s)) * N.Matrix4x4.CreateFromQuaternion(new N.Quaternion(q.x, q.y, q.z, q.w)) * N.Matrix4x4.CreateTranslation(V(pos)));
		public Matrix4x4 inverse => N.Matrix4x4.Invert(n, out var i) ? new Matrix4x4(i) : zero;
		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) => new Matrix4x4(b.n * a.n);
		public Vector3 MultiplyPoint3x4(Vector3 p) => V(N.Vector3.Transform(V(p), n));
		public Vector3 MultiplyVector(Vector3 v) => V(N.Vector3.TransformNormal(V(v), n));
		public Vector3 MultiplyPoint(Vector3 p)
		{
			var r = N.Vector4.Transform(new N.Vector4(V(p), 1f), n);
			return new Vector3(r.X / r.W, r.Y / r.W, r.Z / r.W);
		}
	}
}
