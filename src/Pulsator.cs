/*
 * Pulses a CanvasGroup's alpha along a 1.5-second sine wave, restarting each time the component is
 * enabled.
 */
using UnityEngine;

public class Pulsator : MonoBehaviour
{
    private const float Duration = 1.5f;

    private float _elapsedTime;

    public void OnEnable()
    {
        _elapsedTime = 0f;
    }

    public void Update()
    {
        _elapsedTime += Time.deltaTime;

        if (_elapsedTime >= Duration)
        {
            _elapsedTime = 0f;
        }

        float perUnit = _elapsedTime/Duration;

        float radians = perUnit*2f*Mathf.PI;

        // Ranges from 0.2 to 1.0: 0.6 at 0 s, 1.0 at 0.375 s, 0.2 at 1.125 s.
        float periodicValue = 0.2f + 0.8f*(Mathf.Sin(radians) + 1f)/2f;

        GetComponent<CanvasGroup>().alpha = periodicValue;
    }
}
