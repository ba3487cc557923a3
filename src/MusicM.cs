using UnityEngine;

// Music: a clip per MusicState; the volume follows the save's music volume and mute every frame.
public class MusicM : MonoBehaviour
{
	public static MusicM inst = null;

	public AudioSource musicSource;
	public AudioClip[] stateClips;

	public MusicState currentState;
	public int escalation;

	void Awake()
	{
		inst = this;
		musicSource.loop = true;
	}

	void Update()
	{
		// Set every frame, so a change to mute or music volume is heard on the next frame.
		musicSource.volume = GM.inst.currentSaveData.opt_muteAudio ? 0f : GM.inst.currentSaveData.opt_musicVolume;
	}

	public void SwitchState(MusicState state)
	{
		escalation = 0;
		// The same state while playing keeps the clip running, though escalation still resets.
		if (currentState == state && musicSource.isPlaying)
			return;
		currentState = state;
		musicSource.clip = stateClips[(int)state];
		musicSource.Play();
	}

	public void SetEscalation(int level, bool instant)
	{
		escalation = level;
	}
}
