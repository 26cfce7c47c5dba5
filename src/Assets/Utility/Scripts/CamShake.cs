/*
 * Shakes the object through four offsets of camShakeAmplitude around the position saved in
 * OnEnable and then back to it. Each leg lasts camShakeTime / 5, which is 0.03 seconds by default.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Create choppy animation wih positioning
/// </summary>
public class CamShake : MonoBehaviour
{
    Vector3 origin;

    float camShakeTime = 0.15f;
    float camShakeAmplitude = 0.001f;

    void OnEnable()
    {
        // Every leg's target is measured from this origin, and the last leg returns to it.
        origin = transform.position;
    }

    public void Shake()
    {
        StartCoroutine(camShake());
    }

    IEnumerator camShake()
    {
        yield return StartCoroutine(camMove(origin + Vector3.right * camShakeAmplitude,camShakeTime/5));
        yield return StartCoroutine(camMove(origin + Vector3.left * camShakeAmplitude + Vector3.up * camShakeAmplitude, camShakeTime / 5));
        yield return StartCoroutine(camMove(origin + Vector3.down * camShakeAmplitude, camShakeTime / 5));
        yield return StartCoroutine(camMove(origin + Vector3.right * camShakeAmplitude + Vector3.up * camShakeAmplitude, camShakeTime / 5));
        yield return StartCoroutine(camMove(origin, camShakeTime / 5));
    }

    IEnumerator camMove(Vector3 toPos, float time)
    {
        var moveVector = (toPos - transform.position) / time;
        var elapsedTime = 0f;
        while (elapsedTime < time)
        {
            elapsedTime += Time.deltaTime;
            transform.position += moveVector;
            yield return null;
        }
        // Snaps to the target at the end so each leg finishes exactly on its point.
        transform.position = toPos;
    }
}
