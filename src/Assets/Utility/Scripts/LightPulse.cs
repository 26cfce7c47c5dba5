/*
 * Makes the light's intensity swing along a sine wave between minIntensityPercentage of its
 * starting value and the full starting value, starting at Start and never stopping.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class LightPulse : MonoBehaviour
{
    public float pulseSpeed = 1;

    public float minIntensityPercentage = 0.8f;

    private Light light;

    // Start is called before the first frame update
    void Start()
    {
        light = GetComponent<Light>();
        StartCoroutine(lightPulse());
    }

    IEnumerator lightPulse()
    {
        var elapsedTIme = 0f;
        // With intensity 1 and 0.8, the amplitude is 0.1 and the centre is 0.9, giving a range of
        // 0.8 to 1.0. A pulseSpeed of 1 gives a 2 second cycle.
        var amplitude = light.intensity * (1 - minIntensityPercentage) / 2;
        var sineCenter = amplitude + light.intensity*minIntensityPercentage;
        while (true)
        {
            elapsedTIme += Time.deltaTime;

            light.intensity = (sineCenter + (amplitude*Mathf.Sin(elapsedTIme * Mathf.PI * pulseSpeed)));
            yield return null;
        }
    }
}
