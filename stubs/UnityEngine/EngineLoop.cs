// Stand-in for the Unity engine (headless): the frame loop (lifecycle messages, coroutines, end-of-frame Destroy) in fixed steps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		/// <summary>
		/// Every Step passes this same amount to Time.Advance, so a frame's length never depends on
		/// real elapsed time as it does in Unity.
		/// </summary>
		public static float frameTime = 1f / 60f;
		public static readonly List<Exception> exceptions = new List<Exception>();
		public static event Action onReset;

		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<(Object obj, double at)> destroyQueue = new List<(Object, double)>();
		static bool dirty;
		static double fixedAcc;

		public static void Step()
		{
			Time.Advance(frameTime);
			Input.NewFrame();
			for (int i = 0; i < behaviours.Count; i++)
			{
				var b = behaviours[i];
				if (!b.started && b.awoken && b.isActiveAndEnabled) { b.started = true; Call(b.msgs.start, b); }
			}
			float dt = Time.deltaTime;
			fixedAcc += dt;
			while (fixedAcc >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
			{
				fixedAcc -= Time.fixedDeltaTime;
				Time.ft += Time.fixedDeltaTime;
				Time.inFixedTimeStep = true;
				Time.deltaTime = Time.fixedDeltaTime;
				Phase(m => m.fixedUpdate);
				Time.inFixedTimeStep = false;
			}
			Time.deltaTime = dt;
			Phase(m => m.update);
			RunRoutines(false);
			Phase(m => m.lateUpdate);
			// Trigger messages are processed here once per frame, after LateUpdate, whereas Unity
			// sends them inside each fixed physics step.
			Physics.ProcessTriggers();
			RunRoutines(true);
			ProcessDestroys();
		}

		public static void Run(float seconds)
		{
			int n = (int)Math.Ceiling(seconds / frameTime - 1e-4);
			for (int i = 0; i < n; i++) Step();
		}

		public static void Reset()
		{
			for (int pass = 0; pass < 4 && GameObject.all.Count > 0; pass++)
			{
				foreach (var g in GameObject.all.ToArray()) if (!g.destroyed && g._transform._parent is null) DestroyNow(g);
				GameObject.all.RemoveAll(g => g.destroyed);
			}
			foreach (var g in GameObject.all) g.destroyed = true;
			GameObject.all.Clear(); behaviours.Clear(); routines.Clear(); destroyQueue.Clear();
			exceptions.Clear();
			fixedAcc = 0; dirty = false;
			Time.Reset(); Input.Reset(); Screen.Reset(); Application.Reset();
			onReset?.Invoke();
		}

		static void Phase(Func<Msgs, Action<MonoBehaviour>> pick)
		{
			int n = behaviours.Count;
			for (int i = 0; i < n; i++)
			{
				var b = behaviours[i];
				var a = pick(b.msgs);
				if (a != null && b.started && b._enabled && !b.destroyed && b.go.activeH) Call(a, b);
			}
		}

		internal static void Call(Action<MonoBehaviour> a, MonoBehaviour b)
		{
			if (a == null) return;
			try { a(b); } catch (Exception e) { Report(e); }
		}
		internal static void Report(Exception e)
		{
			if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
			if (exceptions.Count < 1000) exceptions.Add(e);
			Debug.LogException(e);
		}

		// ---- lifecycle ----
		internal static void Register(MonoBehaviour mb)
		{
			mb.msgs = Msgs.For(mb.GetType());
			behaviours.Add(mb);
		}
		internal static void Wake(MonoBehaviour mb)
		{
			if (!mb.awoken) { mb.awoken = true; Call(mb.msgs.awake, mb); }
			if (mb._enabled && !mb.enNotified && !mb.destroyed && mb.go.activeH) { mb.enNotified = true; Call(mb.msgs.onEnable, mb); }
		}
		static void Sleep(MonoBehaviour mb)
		{
			if (mb.enNotified) { mb.enNotified = false; Call(mb.msgs.onDisable, mb); }
		}
		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (mb.go is null || !mb.go.activeH || !mb.awoken || mb.destroyed) return;
			if (mb._enabled) Wake(mb); else Sleep(mb);
		}
		// Like Unity: first the whole subtree's activeInHierarchy is brought up to date, then the messages run (objects in hierarchy order).
		internal static void Activate(GameObject g)
		{
			var list = new List<GameObject>();
			Mark(g, true, list);
			foreach (var o in list)
				foreach (var c in o.comps.ToArray())
				{
					if (!o.activeH) break;
					if (c is MonoBehaviour mb && !mb.destroyed) Wake(mb);
				}
		}
		internal static void Deactivate(GameObject g)
		{
			var list = new List<GameObject>();
			Mark(g, false, list);
			foreach (var o in list)
				foreach (var c in o.comps.ToArray())
					if (!o.activeH && c is MonoBehaviour mb) { Sleep(mb); StopAll(mb, false); }
		}
		static void Mark(GameObject g, bool on, List<GameObject> list)
		{
			if (on ? !g._activeSelf || g.activeH || g.destroyed : !g.activeH) return;
			g.activeH = on;
			list.Add(g);
			foreach (var ch in g._transform.children) Mark(ch.go, on, list);
		}

		// ---- destruction ----
		internal static void QueueDestroy(Object obj, float t) => destroyQueue.Add((obj, Time.t + t));
		static void ProcessDestroys()
		{
			if (destroyQueue.Count > 0)
			{
				var due = destroyQueue.FindAll(d => d.at <= Time.t + 1e-6);
				destroyQueue.RemoveAll(d => d.at <= Time.t + 1e-6);
				foreach (var d in due) if (!d.obj.destroyed) DestroyNow(d.obj);
			}
			if (dirty)
			{
				dirty = false;
				behaviours.RemoveAll(b => b.destroyed);
				routines.RemoveAll(c => c.done);
				GameObject.all.RemoveAll(g => g.destroyed);
			}
		}
		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed || obj.dying) return;
			dirty = true;
			if (obj is GameObject g)
			{
				Deactivate(g);
				Kill(g);
				g._transform._parent?.children.Remove(g._transform);
			}
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb) KillBehaviour(mb);
				c.go?.comps.Remove(c);
				c.destroyed = true;
			}
			else obj.destroyed = true;
		}
		static void Kill(GameObject g)
		{
			g.dying = true;
			foreach (var c in g.comps.ToArray())
			{
				if (c is MonoBehaviour mb) KillBehaviour(mb);
				c.destroyed = true;
			}
			foreach (var ch in g._transform.children.ToArray()) Kill(ch.go);
			g.destroyed = true;
		}
		static void KillBehaviour(MonoBehaviour mb)
		{
			Sleep(mb);
			StopAll(mb, true);
			if (mb.dying) return;
			mb.dying = true;
			if (mb.awoken) Call(mb.msgs.onDestroy, mb);
			mb.destroyed = true;
		}

		// ---- coroutines ----
		internal static void Stop(Coroutine c)
		{
			if (c.done) return;
			c.done = true;
			c.owner.routines?.Remove(c);
			dirty = true;
		}
		static void StopAll(MonoBehaviour mb, bool invokes)
		{
			if (mb.routines == null) return;
			foreach (var c in mb.routines.ToArray()) if (invokes || !c.invoke) Stop(c);
		}
		static void RunRoutines(bool endOfFrame)
		{
			int n = routines.Count, f = Time.frameCount;
			for (int i = 0; i < n; i++)
			{
				var c = routines[i];
				if (c.done || c.atEndOfFrame != endOfFrame) continue;
				if (!endOfFrame && (c.ranFrame == f || c.resumeAt > Time.t + 1e-5 || (c.waitFor != null && !c.waitFor.done))) continue;
				Resume(c);
			}
		}
		internal static void Resume(Coroutine c)
		{
			c.ranFrame = Time.frameCount;
			c.waitFor = null; c.atEndOfFrame = false; c.resumeAt = double.NegativeInfinity;
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Report(e); more = false; }
			if (c.done) return;
			if (!more)
			{
				Stop(c);
				var w = c.waiter;
				if (w != null && w.waitFor == c && !w.done) Resume(w);
				return;
			}
			switch (c.routine.Current)
			{
				case WaitForSeconds w: c.resumeAt = Time.t + w.m_Seconds; break;
				case WaitForEndOfFrame: c.atEndOfFrame = true; break;
				case Coroutine child: c.waitFor = child; child.waiter = c; break;
				case IEnumerator nested:
					var sub = new Coroutine { owner = c.owner, routine = nested, invoke = c.invoke };
					(c.owner.routines ??= new List<Coroutine>()).Add(sub);
					routines.Add(sub);
					c.waitFor = sub;
					sub.waiter = c;
					Resume(sub);
					break;
			}
		}

		// ---- messages ----
		internal sealed class Msgs
		{
			static readonly Dictionary<Type, Msgs> cache = new Dictionary<Type, Msgs>();
			public Action<MonoBehaviour> awake, onEnable, start, update, lateUpdate, fixedUpdate, onDisable, onDestroy;
			public static Msgs For(Type t)
			{
				if (cache.TryGetValue(t, out var m)) return m;
				return cache[t] = new Msgs
				{
					awake = Make(t, "Awake"), onEnable = Make(t, "OnEnable"), start = Make(t, "Start"), update = Make(t, "Update"),
					lateUpdate = Make(t, "LateUpdate"), fixedUpdate = Make(t, "FixedUpdate"), onDisable = Make(t, "OnDisable"), onDestroy = Make(t, "OnDestroy")
				};
			}
			static Action<MonoBehaviour> Make(Type t, string name)
			{
				var mi = FindMethod(t, name, true);
				if (mi == null) return null;
				var p = Expression.Parameter(typeof(MonoBehaviour));
				Expression call = Expression.Call(Expression.Convert(p, mi.DeclaringType), mi);
				if (mi.ReturnType == typeof(IEnumerator))
					call = Expression.Call(p, typeof(MonoBehaviour).GetMethod("StartCoroutine", new[] { typeof(IEnumerator) }), call);
				return Expression.Lambda<Action<MonoBehaviour>>(call, p).Compile();
			}
		}

		static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
		internal static MethodInfo FindMethod(Type t, string name, bool noArgsOnly = false)
		{
			if (methods.TryGetValue((t, name, noArgsOnly), out var best)) return best;
			for (var k = t; k != null && best == null && k != typeof(MonoBehaviour) && k != typeof(ScriptableObject) && k != typeof(Object); k = k.BaseType)
				foreach (var m in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= (noArgsOnly ? 0 : 1)) { best = m; break; }
			return methods[(t, name, noArgsOnly)] = best;
		}
		internal static bool Message(Object target, string name, object arg = null)
		{
			var m = FindMethod(target.GetType(), name);
			if (m == null) return false;
			try
			{
				var r = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
				if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
			}
			catch (Exception e) { Report(e); }
			return true;
		}
	}
}
