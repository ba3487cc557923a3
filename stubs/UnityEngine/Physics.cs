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
		static int Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction q, RaycastHit[] results)
		{
			var d = direction.normalized;
			bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
			int n = 0;
			if (d == Vector3.zero) return 0;
			foreach (var c in Live())
			{
				if (!c.Live || (c.isTrigger && !triggers) || (layerMask & (1 << c.go.layer)) == 0) continue;
				if (!c.WorldBounds().Enter(origin, d, out float dist, out Vector3 normal) || dist > maxDistance) continue;
				var hit = new RaycastHit { m_Collider = c, m_Distance = dist, m_Point = origin + d * dist, m_Normal = normal };
				if (results.Length == 1) { if (n == 0 || dist < results[0].m_Distance) results[0] = hit; n = 1; }
				else if (n < results.Length) results[n++] = hit;
			}
			return n;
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

		// Trigger pairs touching last frame, by instance ids; a pair sends OnTriggerEnter to both sides when it starts to overlap.
		static HashSet<long> touching = new HashSet<long>(), next = new HashSet<long>();
		static readonly List<(BoxCollider c, Bounds b)> act = new List<(BoxCollider, Bounds)>();
		static readonly List<(BoxCollider, BoxCollider)> enter = new List<(BoxCollider, BoxCollider)>();
		const float Skin = 1e-4f;

		public static void ProcessTriggers()
		{
			act.Clear(); enter.Clear(); next.Clear();
			bool anyTrigger = false;
			foreach (var c in Live()) if (c.Live) { act.Add((c, c.WorldBounds())); anyTrigger |= c.isTrigger; }
			if (anyTrigger)
			{
				act.Sort((p, o) => p.b.min.x.CompareTo(o.b.min.x));
				for (int i = 0; i < act.Count; i++)
				{
					var (a, ba) = act[i];
					Vector3 amin = ba.min, amax = ba.max;
					for (int j = i + 1; j < act.Count && act[j].b.min.x < amax.x - Skin; j++)
					{
						var (c, bc) = act[j];
						if ((!a.isTrigger && !c.isTrigger) || ReferenceEquals(a.go, c.go) || GetIgnoreLayerCollision(a.go.layer, c.go.layer)) continue;
						Vector3 cmin = bc.min, cmax = bc.max;
						if (cmax.x - Skin <= amin.x || cmin.y >= amax.y - Skin || cmax.y - Skin <= amin.y || cmin.z >= amax.z - Skin || cmax.z - Skin <= amin.z) continue;
						int ia = a.GetInstanceID(), ic = c.GetInstanceID();
						long key = ia < ic ? ((long)ia << 32) | (uint)ic : ((long)ic << 32) | (uint)ia;
						next.Add(key);
						if (!touching.Contains(key)) enter.Add((a, c));
					}
				}
			}
			(touching, next) = (next, touching);
			foreach (var (a, c) in enter)
			{
				if (a.Live && c.Live) a.go.SendMessage("OnTriggerEnter", c, SendMessageOptions.DontRequireReceiver);
				if (a.Live && c.Live) c.go.SendMessage("OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
