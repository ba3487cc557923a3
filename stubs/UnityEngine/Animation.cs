// Stand-in for the Unity engine (headless): Animator, Animation and state machine behaviours as records of what was played and set (no clips are evaluated).
using System.Collections.Generic;
using UnityEngine.Experimental.Director;

namespace UnityEngine.Experimental.Director
{
	public enum DirectorUpdateMode { DSPClock, GameTime, UnscaledGameTime, Manual }
}

namespace UnityEngine
{
	public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

	// Every state lasts one second; normalizedTime advances only through Animator.Update.
	public struct AnimatorStateInfo
	{
		readonly int hash;
		public AnimatorStateInfo(int hash, float normalizedTime) { this.hash = hash; this.normalizedTime = normalizedTime; }
		public float normalizedTime { get; }
		public int fullPathHash => hash;
		public int nameHash => hash;
		public int shortNameHash => hash;
		public float length => 1f;
		public bool IsName(string name) { return Animator.StringToHash(name) == hash; }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
		int state;
		float time;
		public float speed = 1f;
		public AnimatorUpdateMode updateMode;
		public DirectorUpdateMode timeUpdateMode { get; private set; }

		public static int StringToHash(string name)
		{
			unchecked
			{
				uint h = 2166136261;
				foreach (char c in name) h = (h ^ c) * 16777619;
				return (int)h;
			}
		}
		public void SetTimeUpdateMode(DirectorUpdateMode mode) { timeUpdateMode = mode; }
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(StringToHash(stateName), layer, normalizedTime); }
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			if (!float.IsNegativeInfinity(normalizedTime)) time = normalizedTime;
			else if (stateNameHash != state) time = 0f;
			state = stateNameHash;
		}
		/// <summary>
		/// Both CrossFade overloads ignore transitionDuration and switch at once through Play,
		/// unlike Unity, which blends the two states over that time.
		/// </summary>
		public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(stateName, layer, normalizedTime); }
		public void CrossFade(int stateNameHash, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(stateNameHash, layer, normalizedTime); }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(state, time); }
		/// <summary>
		/// Always false here, whereas Unity reports true while a cross-fade is blending.
		/// </summary>
		public bool IsInTransition(int layerIndex) { return false; }
		public void Update(float deltaTime) { time += deltaTime * speed; }

		T Get<T>(int id) { return parameters.TryGetValue(id, out var v) ? (T)v : default(T); }
		public void SetFloat(string name, float value) { parameters[StringToHash(name)] = value; }
		public void SetFloat(int id, float value) { parameters[id] = value; }
		public float GetFloat(string name) { return Get<float>(StringToHash(name)); }
		public float GetFloat(int id) { return Get<float>(id); }
		public void SetBool(string name, bool value) { parameters[StringToHash(name)] = value; }
		public void SetBool(int id, bool value) { parameters[id] = value; }
		public bool GetBool(string name) { return Get<bool>(StringToHash(name)); }
		public bool GetBool(int id) { return Get<bool>(id); }
		public void SetInteger(string name, int value) { parameters[StringToHash(name)] = value; }
		public void SetInteger(int id, int value) { parameters[id] = value; }
		public int GetInteger(string name) { return Get<int>(StringToHash(name)); }
		public int GetInteger(int id) { return Get<int>(id); }
		/// <summary>
		/// A trigger stays true here until ResetTrigger, while Unity clears it once a transition
		/// consumes it.
		/// </summary>
		public void SetTrigger(string name) { parameters[StringToHash(name)] = true; }
		public void SetTrigger(int id) { parameters[id] = true; }
		public void ResetTrigger(string name) { parameters[StringToHash(name)] = false; }
		public void ResetTrigger(int id) { parameters[id] = false; }
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public sealed class AnimationState
	{
		public string name;
		public bool enabled;
		public float speed = 1f, time, normalizedTime, length, weight;
	}

	// isPlaying stays true from Play until Stop: clips have no length here.
	public sealed class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public bool isPlaying { get; private set; }
		/// <summary>
		/// An unknown name adds a new empty state here, unlike Unity, where the indexer gives null.
		/// </summary>
		public AnimationState this[string name] { get { if (!states.TryGetValue(name, out var s)) states[name] = s = new AnimationState { name = name }; return s; } }
		public bool Play() { isPlaying = true; return true; }
		public bool Play(string animation) { this[animation].enabled = true; return Play(); }
		public void Stop() { isPlaying = false; foreach (var s in states.Values) { s.enabled = false; s.time = s.normalizedTime = 0f; } }
	}
}
