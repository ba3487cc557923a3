// Stand-in for the Unity engine (headless): GameObject (components, active flags with OnEnable/OnDisable, Find, SendMessage).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal Transform _transform;
		internal readonly List<Component> comps = new List<Component>();
		internal bool _activeSelf = true, activeH = true;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
		{
			foreach (var t in components) if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
		}
		internal GameObject(string name, bool rect)
		{
			this.name = name;
			_transform = rect ? new RectTransform() : new Transform();
			_transform.go = this;
			comps.Add(_transform);
			all.Add(this);
		}

		public Transform transform => _transform;
		public GameObject gameObject => this;
		/// <summary>
		/// Unity rejects a tag that is not defined in the project; this stub accepts any string.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Unity accepts only layers 0 to 31; this stub stores any int.
		/// </summary>
		public int layer { get; set; }
		public bool isStatic { get; set; }
		public bool CompareTag(string t) => tag == t;
		public bool activeSelf => _activeSelf;
		public bool activeInHierarchy => activeH && !destroyed;

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			_activeSelf = value;
			var p = _transform._parent;
			if (p is null || p.go.activeH) { if (value) EngineLoop.Activate(this); else EngineLoop.Deactivate(this); }
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform)) return ToRect();
			if (type == typeof(Transform)) return null;
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var q in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (q != null && GetComponent(q) is null) AddComponent(q);
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			comps.Add(c);
			if (c is MonoBehaviour mb) EngineLoop.Register(mb);
			SerializedFields.Fill(c);
			if (activeH && c is MonoBehaviour m2) EngineLoop.Wake(m2);
			return c;
		}

		internal RectTransform ToRect()
		{
			if (_transform is RectTransform rt) return rt;
			var old = _transform;
			rt = new RectTransform { go = this, _parent = old._parent, children = old.children, lr = old.lr, ls = old.ls };
			rt.LP = old.LP;
			foreach (var ch in rt.children) ch._parent = rt;
			if (old._parent is not null) old._parent.children[old._parent.children.IndexOf(old)] = rt;
			comps[0] = _transform = rt;
			old.destroyed = true;
			return rt;
		}

		public T GetComponent<T>() { foreach (var c in comps) if (c is T t) return t; return default; }
		public Component GetComponent(Type type) { foreach (var c in comps) if (type.IsInstanceOfType(c)) return c; return null; }
		public Component GetComponent(string type) { foreach (var c in comps) if (c.GetType().Name == type) return c; return null; }
		public T[] GetComponents<T>() { var l = new List<T>(); GetComponents(l); return l.ToArray(); }
		public void GetComponents<T>(List<T> results) { results.Clear(); foreach (var c in comps) if (c is T t) results.Add(t); }
		public Component[] GetComponents(Type type) => comps.FindAll(type.IsInstanceOfType).ToArray();
		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			if (!includeInactive && !activeH) return default;
			var t = GetComponent<T>();
			if (t != null) return t;
			foreach (var ch in _transform.children) { t = ch.go.GetComponentInChildren<T>(includeInactive); if (t != null) return t; }
			return default;
		}
		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			if (!includeInactive && !activeH) return null;
			var c = GetComponent(type);
			if (c is not null) return c;
			foreach (var ch in _transform.children) if ((c = ch.go.GetComponentInChildren(type, includeInactive)) is not null) return c;
			return null;
		}
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); GetComponentsInChildren(includeInactive, l); return l.ToArray(); }
		public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); Collect(includeInactive, results); }
		void Collect<T>(bool inc, List<T> l)
		{
			if (!inc && !activeH) return;
			foreach (var c in comps) if (c is T t) l.Add(t);
			foreach (var ch in _transform.children) ch.go.Collect(inc, l);
		}
		public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
		public T GetComponentInParent<T>(bool includeInactive)
		{
			for (var t = _transform; t is not null; t = t._parent)
				if (includeInactive || t.go.activeH) { var c = t.go.GetComponent<T>(); if (c != null) return c; }
			return default;
		}
		public Component GetComponentInParent(Type type)
		{
			for (var t = _transform; t is not null; t = t._parent)
				if (t.go.activeH) { var c = t.go.GetComponent(type); if (c is not null) return c; }
			return null;
		}
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var l = new List<T>();
			for (var t = _transform; t is not null; t = t._parent)
				if (includeInactive || t.go.activeH) foreach (var c in t.go.comps) if (c is T x) l.Add(x);
			return l.ToArray();
		}

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool any = false;
			foreach (var c in comps.ToArray()) if (c is MonoBehaviour && EngineLoop.Message(c, methodName, value)) any = true;
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			// Unity reports a missing receiver when nothing in the whole hierarchy takes the
			// message; here each level sends with DontRequireReceiver, so options never leads to
			// an error.
			SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
			foreach (var ch in _transform.children.ToArray()) ch.go.BroadcastMessage(methodName, parameter, options);
		}

		public static GameObject Find(string name)
		{
			string[] path = name.Split('/', StringSplitOptions.RemoveEmptyEntries);
			if (path.Length == 0) return null;
			foreach (var g in all)
			{
				if (g.destroyed || !g.activeH || g.name != path[^1]) continue;
				var t = g._transform;
				int i = path.Length - 2;
				for (; i >= 0; i--) { t = t._parent; if (t is null || t.name != path[i]) break; }
				if (i < 0 && (!name.StartsWith("/") || t._parent is null)) return g;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
		/// <summary>
		/// A tag that is not defined in the project makes Unity throw; this stub finds nothing, so
		/// it gives null here and an empty array below.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) { foreach (var g in all) if (!g.destroyed && g.activeH && g.tag == tag) return g; return null; }
		public static GameObject[] FindGameObjectsWithTag(string tag) => all.FindAll(g => !g.destroyed && g.activeH && g.tag == tag).ToArray();
	}
}
