/*
 * Plays one-shot effects on sfxSource at the save's effects volume, which mute forces to 0, and
 * makes no call at all when that volume is zero. PlaySFX_Delay waits in a coroutine before
 * playing. The drill loop's volume is the given amount times that volume, and the loop starts or
 * stops as that product crosses zero.
 */
using System.Collections;
using UnityEngine;

// Sound effects: one clip per SFXType through the effects source, the drill loop on its own source.
public class SM : MonoBehaviour
{
	public static SM inst = null;

	public AudioSource sfxSource;
	public AudioSource drillSource;
	public AudioClip[] clips;

	void Awake()
	{
		inst = this;
		drillSource.loop = true;
	}

	float Volume
	{
		get { return GM.inst.currentSaveData.opt_muteAudio ? 0f : GM.inst.currentSaveData.opt_sfxVolume; }
	}

	public void PlaySFX(SFXType type, Vector3 position = default(Vector3))
	{
		if (Volume <= 0f)
			return;
		sfxSource.PlayOneShot(clips[(int)type], Volume);
	}

	public void PlaySFX_Delay(SFXType type, float delay)
	{
		StartCoroutine(PlayDelayed(type, delay));
	}

	IEnumerator PlayDelayed(SFXType type, float delay)
	{
		yield return new WaitForSeconds(delay);
		PlaySFX(type);
	}

	public void PlayDrill(float amount)
	{
		drillSource.volume = amount * Volume;
		if (drillSource.volume > 0f && !drillSource.isPlaying)
			drillSource.Play();
		else if (drillSource.volume <= 0f && drillSource.isPlaying)
			drillSource.Stop();
	}
}
