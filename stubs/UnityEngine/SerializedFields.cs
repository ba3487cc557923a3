// Stand-in for the Unity engine (headless): serialised fields - filling unassigned ones on AddComponent, and copying them for Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class SerializedFields
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> gameFields = new Dictionary<Type, FieldInfo[]>(), copyFields = new Dictionary<Type, FieldInfo[]>();
		static readonly List<Type> filling = new List<Type>();

		static bool Serialised(FieldInfo f) => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
		static bool IsEngine(Type t) => (t.Namespace ?? "").StartsWith("UnityEngine");
		static bool Base(Type k) => k == typeof(Object) || k == typeof(Component) || k == typeof(Behaviour) || k == typeof(MonoBehaviour) || k == typeof(Transform) || k == typeof(RectTransform) || k == typeof(ScriptableObject) || k == typeof(object);

		// Serialised fields declared by the game's own classes.
		static FieldInfo[] GameFields(Type t)
		{
			if (gameFields.TryGetValue(t, out var r)) return r;
			var l = new List<FieldInfo>();
			for (var k = t; k != null && !Base(k); k = k.BaseType)
				if (!IsEngine(k)) foreach (var f in k.GetFields(All)) if (Serialised(f)) l.Add(f);
			return gameFields[t] = l.ToArray();
		}
		// Fields an Instantiate copies: every field of engine classes, the serialised ones of the game's classes.
		static FieldInfo[] CopyFields(Type t)
		{
			if (copyFields.TryGetValue(t, out var r)) return r;
			var l = new List<FieldInfo>();
			for (var k = t; k != null && !Base(k); k = k.BaseType)
				foreach (var f in k.GetFields(All)) if (!f.IsLiteral && (IsEngine(k) || (Serialised(f) && SerialisableType(f.FieldType)))) l.Add(f);
			return copyFields[t] = l.ToArray();
		}
		static bool SerialisableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsEngine(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && SerialisableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerialisableType(t.GetGenericArguments()[0]);
			return t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System") && !t.IsAbstract;
		}

		internal static void Fill(Object owner)
		{
			var t = owner.GetType();
			if (filling.Count > 10) return;
			filling.Add(t);
			try
			{
				foreach (var f in GameFields(t))
					if (f.GetValue(owner) == null) { var v = Make(f.FieldType, f.Name, owner as Component); if (v != null) f.SetValue(owner, v); }
			}
			finally { filling.RemoveAt(filling.Count - 1); }
		}
		static object Make(Type t, string name, Component owner)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			if (t.IsAbstract || t.IsInterface || t.ContainsGenericParameters) return null;
			if (typeof(Object).IsAssignableFrom(t))
			{
				if (filling.Contains(t)) return null;
				// A null GameObject or component field gets a newly made child GameObject under
				// the owner, with the component added; Unity leaves unassigned object references
				// null.
				if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
				{
					if (owner is null) return null;
					var g = new GameObject(name, owner.transform is RectTransform || t == typeof(RectTransform));
					g._transform.SetParent(owner.transform, false);
					if (t == typeof(GameObject)) return g;
					return t == typeof(Transform) || t == typeof(RectTransform) ? g._transform : g.AddComponent(t);
				}
				// A null ScriptableObject field likewise gets a new, filled instance here, and
				// other engine object types get a fresh object, where Unity would leave the field
				// null.
				if (typeof(ScriptableObject).IsAssignableFrom(t)) { var so = ScriptableObject.CreateInstance(t); so.name = name; Fill(so); return so; }
				if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
				var o = (Object)Activator.CreateInstance(t, true);
				o.name = name;
				return o;
			}
			if (IsEngine(t) && t.IsClass && t.GetConstructor(Type.EmptyTypes) != null) return Activator.CreateInstance(t);
			return null;
		}

		// ---- Instantiate ----
		internal static GameObject CloneHierarchy(GameObject src, Dictionary<object, object> map)
		{
			var pairs = new List<(Component, Component)>();
			var root = CloneNode(src, null, map, pairs);
			foreach (var (s, c) in pairs) CopyFieldsInto(s, c, map);
			return root;
		}
		static GameObject CloneNode(GameObject src, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
		{
			var g = new GameObject(src.name, src._transform is RectTransform) { tag = src.tag, layer = src.layer };
			g._activeSelf = parent is not null && src._activeSelf;
			g.activeH = false;
			map[src] = g;
			Transform st = src._transform, t = g._transform;
			map[st] = t;
			t.lr = st.lr; t.ls = st.ls; t.lp = st.lp;
			if (st is RectTransform sr && t is RectTransform r) { r.ap = sr.ap; r.aMin = sr.aMin; r.aMax = sr.aMax; r.pv = sr.pv; r.sd = sr.sd; }
			if (parent is not null) { t._parent = parent; parent.children.Add(t); }
			foreach (var sc in src.comps)
			{
				if (sc is Transform) continue;
				var c = (Component)Activator.CreateInstance(sc.GetType(), true);
				c.go = g;
				if (c is Behaviour b) b._enabled = ((Behaviour)sc)._enabled;
				g.comps.Add(c);
				if (c is MonoBehaviour mb) EngineLoop.Register(mb);
				map[sc] = c;
				pairs.Add((sc, c));
			}
			foreach (var ch in st.children) CloneNode(ch.go, t, map, pairs);
			return g;
		}
		internal static void CopyFieldsInto(object src, object dst, Dictionary<object, object> map)
		{
			foreach (var f in CopyFields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), map, 0));
		}
		static object Copy(object v, Dictionary<object, object> map, int depth)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out var m) ? m : o;
				case string or Delegate: return v;
				case Array a:
					var na = (Array)a.Clone();
					if (!a.GetType().GetElementType().IsPrimitive) for (int i = 0; i < na.Length; i++) na.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
					return na;
			}
			var t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || depth > 7) return v;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var src = (IList)v;
				var nl = (IList)Activator.CreateInstance(t, src.Count);
				foreach (var e in src) nl.Add(Copy(e, map, depth + 1));
				return nl;
			}
			if (!SerialisableType(t) || (t.IsValueType && IsEngine(t))) return v;
			var n = RuntimeHelpers.GetUninitializedObject(t);
			for (var k = t; k != null && k != typeof(object) && k != typeof(ValueType); k = k.BaseType)
				foreach (var f in k.GetFields(All)) if (!f.IsLiteral) f.SetValue(n, Copy(f.GetValue(v), map, depth + 1));
			return n;
		}
	}
}
