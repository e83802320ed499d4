/*
 * Connects two UI sliders and a click sound to the shared SoundControl: the sliders take its
 * current volumes whenever the panel is enabled, and each slider change is sent back to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundBehaviour : MonoBehaviour
{
    private void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnEnable()
    {
        // Without a SoundControl the sliders keep their current values; the change and click
        // handlers below expect Instance to be set.
        if (SoundControl.Instance == null)
        {
            return;
        }

        musicSlider.value = SoundControl.Instance.MusicVolume;
        soundSlider.value = SoundControl.Instance.SoundVolume;
    }

    public void ChangingMusicSlider()
    {
        SoundControl.Instance.MusicVolumeChanged(musicSlider.value);
    }

    public void ChangingSoundSlider()
    {
        SoundControl.Instance.SoundVolumeChanged(soundSlider.value);
    }

    public void PlayClick()
    {
        SoundControl.Instance.PlayUISounds(SoundsType.BaseClick);
    }

    public Slider musicSlider;
    public Slider soundSlider;
}
