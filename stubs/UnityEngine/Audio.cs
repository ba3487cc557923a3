// Stand-in for the Unity engine (headless): audio sources, clips and the listener as records of playing state (no sound).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length => 0f;
	}

	// isPlaying is true from Play/PlayDelayed until Stop/Pause, whatever the clip.
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume = 1f, pitch = 1f, time;
		public bool loop, mute, playOnAwake = true;
		public bool isPlaying { get; private set; }
		public int oneShots;
		public void Play() { isPlaying = true; }
		public void PlayDelayed(float delay) { isPlaying = true; }
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { oneShots++; }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		public void UnPause() { isPlaying = true; }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}
}
