// Stand-in for the Unity engine (headless): Physics on axis-aligned box colliders (raycasts, layer masks, OnTriggerEnter checked each frame).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = ~IgnoreRaycastLayer, AllLayers = -1;
		public static bool queriesHitTriggers = true;
		static readonly int[] ignored = new int[32];
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			if (ignore) { ignored[layer1] |= 1 << layer2; ignored[layer2] |= 1 << layer1; }
			else { ignored[layer1] &= ~(1 << layer2); ignored[layer2] &= ~(1 << layer1); }
		}
		public static bool GetIgnoreLayerCollision(int layer1, int layer2) => (ignored[layer1] & (1 << layer2)) != 0;

		static List<BoxCollider> Live()
		{
			BoxCollider.all.RemoveAll(c => c.destroyed);
			return BoxCollider.all;
		}

		// Every hit along the ray (the nearest only, if results has length 1); a box the ray starts inside is not hit, as in Unity.
		static int Cast(Vector3 o, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction q, RaycastHit[] results)
		{
			var d = direction.normalized;
			if (d == Vector3.zero) return 0;
			bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
			float far = Math.Min(maxDistance, 1e7f), ex = o.x + d.x * far, ey = o.y + d.y * far, ez = o.z + d.z * far;
			float rx0 = Math.Min(o.x, ex), rx1 = Math.Max(o.x, ex), ry0 = Math.Min(o.y, ey), ry1 = Math.Max(o.y, ey), rz0 = Math.Min(o.z, ez), rz1 = Math.Max(o.z, ez);
			int n = 0;
			var all = BoxCollider.all;
			for (int i = 0; i < all.Count; i++)
			{
				var c = all[i];
				if (c.destroyed || !c.en || (c.trig && !triggers) || !c.go.activeH || (layerMask & (1 << c.go.layer)) == 0) continue;
				c.Refresh();
				if (c.x0 > rx1 || c.x1 < rx0 || c.y0 > ry1 || c.y1 < ry0 || c.z0 > rz1 || c.z1 < rz0) continue;
				float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
				int axis = -1;
				if (!Slab(o.x, d.x, c.x0, c.x1, 0, ref tmin, ref tmax, ref axis) || !Slab(o.y, d.y, c.y0, c.y1, 1, ref tmin, ref tmax, ref axis) || !Slab(o.z, d.z, c.z0, c.z1, 2, ref tmin, ref tmax, ref axis)) continue;
				if (tmin > tmax || tmin < 0f || tmin > maxDistance) continue;
				var normal = Vector3.zero;
				normal[axis] = d[axis] > 0f ? -1f : 1f;
				var hit = new RaycastHit { m_Collider = c, m_Distance = tmin, m_Point = o + d * tmin, m_Normal = normal };
				if (results.Length == 1) { if (n == 0 || tmin < results[0].m_Distance) results[0] = hit; n = 1; }
				else if (n < results.Length) results[n++] = hit;
			}
			return n;
		}
		static bool Slab(float o, float d, float lo, float hi, int i, ref float tmin, ref float tmax, ref int axis)
		{
			if (d == 0f) return o >= lo && o <= hi;
			float t1 = (lo - o) / d, t2 = (hi - o) / d;
			if (t1 > t2) (t1, t2) = (t2, t1);
			if (t1 > tmin) { tmin = t1; axis = i; }
			if (t2 < tmax) tmax = t2;
			return true;
		}
		static readonly RaycastHit[] one = new RaycastHit[1];
		static bool Nearest(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction q)
		{
			bool hit = Cast(origin, direction, maxDistance, layerMask, q, one) > 0;
			hitInfo = hit ? one[0] : default;
			one[0] = default;
			return hit;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
			Nearest(origin, direction, out _, maxDistance, layerMask, queryTriggerInteraction);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
			Nearest(origin, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
			Nearest(start, end - start, out _, (end - start).magnitude, layerMask, queryTriggerInteraction);
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
			Nearest(start, end - start, out hitInfo, (end - start).magnitude, layerMask, queryTriggerInteraction);
		public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
			Cast(origin, direction, maxDistance, layerMask, queryTriggerInteraction, results);

		// Trigger pairs overlapping last frame, by instance ids; a pair sends OnTriggerEnter to both sides when it starts to overlap.
		// Sweep and prune along the axis where the colliders spread most; touching faces (within Skin) don't count as overlap.
		static HashSet<long> touching = new HashSet<long>(), next = new HashSet<long>();
		static readonly List<BoxCollider> act = new List<BoxCollider>();
		static readonly List<(BoxCollider, BoxCollider)> enter = new List<(BoxCollider, BoxCollider)>();
		static float[] keys = new float[64];
		static BoxCollider[] sorted = new BoxCollider[64];
		const float Skin = 1e-4f;

		/// <summary>
		/// Unity has no Physics.ProcessTriggers, because its physics step finds trigger contacts
		/// itself; here no trigger contact is found until this method is called.
		/// </summary>
		public static void ProcessTriggers()
		{
			act.Clear(); enter.Clear(); next.Clear();
			bool anyTrigger = false;
			float sx0 = float.MaxValue, sx1 = float.MinValue, sy0 = float.MaxValue, sy1 = float.MinValue;
			foreach (var c in Live())
				if (c.Live)
				{
					c.Refresh(); act.Add(c); anyTrigger |= c.isTrigger;
					sx0 = Math.Min(sx0, c.x0); sx1 = Math.Max(sx1, c.x1); sy0 = Math.Min(sy0, c.y0); sy1 = Math.Max(sy1, c.y1);
				}
			if (anyTrigger)
			{
				int n = act.Count;
				bool alongY = sy1 - sy0 > sx1 - sx0;
				if (keys.Length < n) { keys = new float[n * 2]; sorted = new BoxCollider[n * 2]; }
				for (int i = 0; i < n; i++) { sorted[i] = act[i]; keys[i] = alongY ? act[i].y0 : act[i].x0; }
				Array.Sort(keys, sorted, 0, n);
				for (int i = 0; i < n; i++)
				{
					var a = sorted[i];
					float end = (alongY ? a.y1 : a.x1) - Skin;
					for (int j = i + 1; j < n && keys[j] < end; j++)
					{
						var c = sorted[j];
						// No Rigidbody is required here, so two static colliders can start a
						// trigger pair; Unity sends trigger messages only when at least one side
						// has a Rigidbody or CharacterController.
						if ((!a.isTrigger && !c.isTrigger) || ReferenceEquals(a.go, c.go)) continue;
						if (c.x0 >= a.x1 - Skin || a.x0 >= c.x1 - Skin || c.y0 >= a.y1 - Skin || a.y0 >= c.y1 - Skin || c.z0 >= a.z1 - Skin || a.z0 >= c.z1 - Skin) continue;
						if (GetIgnoreLayerCollision(a.go.layer, c.go.layer)) continue;
						int ia = a.GetInstanceID(), ic = c.GetInstanceID();
						long key = ia < ic ? ((long)ia << 32) | (uint)ic : ((long)ic << 32) | (uint)ia;
						next.Add(key);
						if (!touching.Contains(key)) enter.Add((a, c));
					}
				}
				Array.Clear(sorted, 0, n);
			}
			(touching, next) = (next, touching);
			foreach (var (a, c) in enter)
			{
				// Only OnTriggerEnter is sent, and only while both colliders are still live; Unity
				// also sends OnTriggerStay while a pair overlaps and OnTriggerExit when it
				// separates.
				if (a.Live && c.Live) a.go.SendMessage("OnTriggerEnter", c, SendMessageOptions.DontRequireReceiver);
				if (a.Live && c.Live) c.go.SendMessage("OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
