/*
 * Sets the MusicMenu mixer parameter from a slider value in decibels: 1 gives 0 dB, and 0.1 gives
 * -20 dB.
 */
using UnityEngine;
using UnityEngine.Audio;

public class MusicMenuControl : MonoBehaviour
{
    [SerializeField]
    private AudioMixer audioMixer;

    private string MusicMenu = "MusicMenu";

    public void setLevel(float sliderVolume)
    {
        audioMixer.SetFloat(MusicMenu, Mathf.Log10(sliderVolume) * 20);
    }
}
