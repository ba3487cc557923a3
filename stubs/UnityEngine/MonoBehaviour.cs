// Stand-in for the Unity engine (headless): MonoBehaviour (coroutines, Invoke); the lifecycle calls are made by EngineLoop.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, enNotified;
		internal EngineLoop.Msgs msgs;
		internal List<Coroutine> routines;

		public bool useGUILayout { get; set; } = true;
		public static void print(object message) => Debug.Log(message);

		public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine(routine, null);
		public Coroutine StartCoroutine_Auto(IEnumerator routine) => StartCoroutine(routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = EngineLoop.FindMethod(GetType(), methodName);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }), methodName);
		}
		Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			if (routine == null) throw new System.NullReferenceException("routine is null");
			if (go is null || !go.activeH || destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = this, routine = routine, methodName = methodName };
			(routines ??= new List<Coroutine>()).Add(c);
			EngineLoop.routines.Add(c);
			EngineLoop.Resume(c);
			return c;
		}

		public void StopCoroutine(IEnumerator routine) { if (routines != null) foreach (var c in routines.ToArray()) if (c.routine == routine && !c.invoke) EngineLoop.Stop(c); }
		public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) EngineLoop.Stop(routine); }
		public void StopCoroutine(string methodName) { if (routines != null) foreach (var c in routines.ToArray()) if (c.methodName == methodName && !c.invoke) EngineLoop.Stop(c); }
		public void StopAllCoroutines() { if (routines != null) foreach (var c in routines.ToArray()) if (!c.invoke) EngineLoop.Stop(c); }

		public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1f);
		/// <summary>
		/// A repeat rate of zero or less calls the method just once here; Unity also treats zero as
		/// once, but throws for a negative or very small positive rate.
		/// </summary>
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			var m = EngineLoop.FindMethod(GetType(), methodName, true);
			if (m == null) { Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called."); return; }
			var c = new Coroutine { owner = this, methodName = methodName, invoke = true, routine = Invoker(m, time, repeatRate) };
			(routines ??= new List<Coroutine>()).Add(c);
			EngineLoop.routines.Add(c);
			EngineLoop.Resume(c);
		}
		IEnumerator Invoker(MethodInfo m, float time, float rate)
		{
			if (time > 0f) yield return new WaitForSeconds(time); else yield return null;
			do
			{
				if (m.ReturnType == typeof(IEnumerator)) StartCoroutine((IEnumerator)m.Invoke(this, null));
				else m.Invoke(this, null);
				if (rate > 0f) yield return new WaitForSeconds(rate);
			} while (rate > 0f);
		}
		public void CancelInvoke() { if (routines != null) foreach (var c in routines.ToArray()) if (c.invoke) EngineLoop.Stop(c); }
		public void CancelInvoke(string methodName) { if (routines != null) foreach (var c in routines.ToArray()) if (c.invoke && c.methodName == methodName) EngineLoop.Stop(c); }
		public bool IsInvoking() => routines != null && routines.Exists(c => c.invoke && !c.done);
		public bool IsInvoking(string methodName) => routines != null && routines.Exists(c => c.invoke && !c.done && c.methodName == methodName);
	}
}
