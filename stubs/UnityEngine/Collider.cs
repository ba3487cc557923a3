// Stand-in for the Unity engine (headless): Collider and BoxCollider (world AABB from the transform; live ones kept for Physics).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Bounds bounds => WorldBounds();
		internal virtual Bounds WorldBounds() => new Bounds(transform.position, Vector3.zero);
		public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);
		internal bool Live => !destroyed && enabled && go is not null && go.activeH;
	}

	public class BoxCollider : Collider
	{
		internal static readonly List<BoxCollider> all = new List<BoxCollider>();
		public BoxCollider() { all.Add(this); }
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override Bounds WorldBounds()
		{
			Vector3 p = center, a = new Vector3(size.x * 0.5f, 0f, 0f), b = new Vector3(0f, size.y * 0.5f, 0f), c = new Vector3(0f, 0f, size.z * 0.5f);
			bool rotated = false;
			for (var t = go._transform; t is not null; t = t._parent)
			{
				Vector3 s = t.ls; Quaternion q = t.lr;
				p = Vector3.Scale(p, s); a = Vector3.Scale(a, s); b = Vector3.Scale(b, s); c = Vector3.Scale(c, s);
				if (q.x != 0f || q.y != 0f || q.z != 0f) { p = q * p; a = q * a; b = q * b; c = q * c; rotated = true; }
				p += t.LP;
			}
			var h = rotated ? new Vector3(Math.Abs(a.x) + Math.Abs(b.x) + Math.Abs(c.x), Math.Abs(a.y) + Math.Abs(b.y) + Math.Abs(c.y), Math.Abs(a.z) + Math.Abs(b.z) + Math.Abs(c.z))
				: new Vector3(Math.Abs(a.x), Math.Abs(b.y), Math.Abs(c.z));
			return new Bounds(p, h * 2f);
		}
	}
}
