/*
 * Pulses a UI Image's alpha with a sine wave, fading in after the hint timestamp and out near the
 * maximum hint duration, and pulsing faster early on.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpGlow : MonoBehaviour
{
    private float counter;
    void Update()
    {
        // Zero until 30 seconds after the timestamp, then fully visible half a second later.
        float fadeIn = Mathf.Clamp01(((Time.time - CameraControls.hintHintTimestamp) * 2.0f) - 60.0f);        
        float fadeOut = 1.0f - Mathf.Clamp01((Time.time - CameraControls.hintHintTimestamp) - CameraControls.hintDurationMax + 1.0f);
        float timingSpeed = Mathf.Lerp(8.0f, 3.0f, (Time.time - CameraControls.hintHintTimestamp - CameraControls.hintDurationMin) * 0.05f);

        counter += timingSpeed * Time.deltaTime;
        GetComponent<Image>().color = new Color(1, 1, 1, (Mathf.Sin(counter) * 0.5f + 0.5f) * fadeIn * fadeOut * 0.85f);
    }
}
