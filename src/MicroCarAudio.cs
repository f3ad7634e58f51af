/*
 * Each frame sets engine pitch from revs, and skid volume and pitch from skid and speed, when
 * source and controller are assigned.
 */
using UnityEngine;

public class MicroCarAudio : MonoBehaviour
{
    public AudioSource source;

    public CarController controller;

    public AudioSource skidSource;

    private void Update()
    {
        if ((bool)source && (bool)controller)
        {
            float pitch = Mathf.Lerp(0.25f, 1.25f, controller.RevsFactor);
            source.pitch = pitch;
        }

        if ((bool)skidSource && (bool)controller)
        {
            // Silent below AvgSkid 0.25, full above about 0.58.
            skidSource.volume = Mathf.Clamp01(controller.AvgSkid * 3f - 0.75f);
            skidSource.pitch = Mathf.Lerp(1f, 1.3f, controller.SpeedFactor);
        }
    }
}
