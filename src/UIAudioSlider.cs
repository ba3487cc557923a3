/*
 * Binds a UI slider to the music or effects volume stored in the save data. OnEnable reads the
 * stored 0–1 volume onto the slider's scale, and OnSliderChanged writes it back. Each change
 * refreshes a localized label that shows either a percentage or an "off" key.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAudioSlider : MonoBehaviour
{
    public enum SoundType
    {
        Music,
        SFX
    }

    public SoundType soundType;
    public Slider slider;
    public LocalizationLabel_Format textDisplay;

    void OnEnable()
    {
        // The slider runs at 20 times the stored volume, so 0.35 puts it at 7. OnSliderChanged
        // divides by 20 to reverse this.
        slider.value = GetCurrentValue() * 20f;
        UpdateText();
    }

    public void OnSliderChanged(float f)
    {
        SetCurrentValue(f / 20f);
        UpdateText();
    }

    void UpdateText()
    {
        if (GetCurrentValue() > 0f)
        {
            // The percentage is the volume times 100, rounded, so 0.35 shows "35". Only a volume
            // of zero or below switches to the off key.
            textDisplay.PopulateText(GetPercentKey(), Mathf.Round(GetCurrentValue() * 100f).ToString());
        }
        else
        {
            textDisplay.PopulateText(GetOffKey());
        }
    }

    float GetCurrentValue()
    {
        switch (soundType)
        {
            case SoundType.Music:
                return GM.inst.currentSaveData.opt_musicVolume;
            case SoundType.SFX:
                return GM.inst.currentSaveData.opt_sfxVolume;
            default:
                // An unknown sound type reads as full volume, and SetCurrentValue ignores it.
                return 1f;
        }
    }

    void SetCurrentValue(float newValue)
    {
        switch (soundType)
        {
            case SoundType.Music:
                GM.inst.currentSaveData.opt_musicVolume = newValue;
                break;
            case SoundType.SFX:
                GM.inst.currentSaveData.opt_sfxVolume = newValue;
                break;
        }
    }

    string GetPercentKey()
    {
        switch (soundType)
        {
            case SoundType.Music:
                return "SOUND_MUSIC";
            case SoundType.SFX:
                return "SOUND_EFFECTS";
            default:
                return string.Empty;
        }
    }

    string GetOffKey()
    {
        switch (soundType)
        {
            case SoundType.Music:
                return "MUSIC_OFF";
            case SoundType.SFX:
                return "EFFECTS_OFF";
            default:
                return string.Empty;
        }
    }
}
