// Stand-in for the Unity engine (headless): Collider and BoxCollider (world AABB from the transform chain, cached until it moves; live ones kept for Physics).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		internal bool en = true, trig;
		public bool enabled { get => en; set => en = value; }
		public bool isTrigger { get => trig; set => trig = value; }
		public Bounds bounds => WorldBounds();
		internal virtual Bounds WorldBounds() => new Bounds(transform.position, Vector3.zero);
		public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);
		internal bool Live => !destroyed && en && go is not null && go.activeH;
	}

	public class BoxCollider : Collider
	{
		internal static readonly List<BoxCollider> all = new List<BoxCollider>();
		public BoxCollider() { all.Add(this); }
		Vector3 c, s = Vector3.one;
		public Vector3 center { get => c; set { c = value; depth = -1; } }
		public Vector3 size { get => s; set { s = value; depth = -1; } }

		// World AABB (min x0,y0,z0; max x1,y1,z1), recomputed only when a transform up the chain changed since the last time.
		internal float x0, y0, z0, x1, y1, z1;
		Transform[] chain = new Transform[4];
		float[] snap = new float[40];
		int depth = -1;
		bool rect;

		/// <summary>
		/// Unity gives empty bounds for a disabled collider or an inactive object; this stub builds
		/// the box from the transforms either way.
		/// </summary>
		internal override Bounds WorldBounds() { Refresh(); var b = new Bounds(); b.SetMinMax(new Vector3(x0, y0, z0), new Vector3(x1, y1, z1)); return b; }

		internal void Refresh()
		{
			int k = 0, o = 0;
			var t = go._transform;
			var sn = snap;
			for (; t is not null && k < depth; t = t._parent, k++, o += 10)
				if ((object)chain[k] != t || t.lp.x != sn[o] || t.lp.y != sn[o + 1] || t.lp.z != sn[o + 2]
					|| t.lr.x != sn[o + 3] || t.lr.y != sn[o + 4] || t.lr.z != sn[o + 5] || t.lr.w != sn[o + 6]
					|| t.ls.x != sn[o + 7] || t.ls.y != sn[o + 8] || t.ls.z != sn[o + 9]) break;
			if (t is null && k == depth && !rect) return;
			rect = false;
			Vector3 p = c, a = new Vector3(s.x * 0.5f, 0f, 0f), b = new Vector3(0f, s.y * 0.5f, 0f), e = new Vector3(0f, 0f, s.z * 0.5f);
			bool rotated = false;
			k = 0; o = 0;
			for (t = go._transform; t is not null; t = t._parent, k++, o += 10)
			{
				if (k == chain.Length) { Array.Resize(ref chain, k * 2); Array.Resize(ref snap, k * 20); }
				chain[k] = t;
				rect |= t is RectTransform;
				Vector3 ls = t.ls, lp = t.lp; Quaternion q = t.lr;
				snap[o] = lp.x; snap[o + 1] = lp.y; snap[o + 2] = lp.z; snap[o + 3] = q.x; snap[o + 4] = q.y; snap[o + 5] = q.z; snap[o + 6] = q.w; snap[o + 7] = ls.x; snap[o + 8] = ls.y; snap[o + 9] = ls.z;
				p = Vector3.Scale(p, ls); a = Vector3.Scale(a, ls); b = Vector3.Scale(b, ls); e = Vector3.Scale(e, ls);
				if (q.x != 0f || q.y != 0f || q.z != 0f) { p = q * p; a = q * a; b = q * b; e = q * e; rotated = true; }
				p += t.LP;
			}
			depth = k;
			float hx = Math.Abs(a.x), hy = Math.Abs(b.y), hz = Math.Abs(e.z);
			if (rotated) { hx += Math.Abs(b.x) + Math.Abs(e.x); hy += Math.Abs(a.y) + Math.Abs(e.y); hz += Math.Abs(a.z) + Math.Abs(b.z); }
			x0 = p.x - hx; y0 = p.y - hy; z0 = p.z - hz; x1 = p.x + hx; y1 = p.y + hy; z1 = p.z + hz;
		}
	}
}
