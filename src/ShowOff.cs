/*
 * Rocks a UI element up to 10° either way on a sine wave.
 */
using UnityEngine;

public class ShowOff : MonoBehaviour {

    public float direction = 1;

    void Update()
    {
        GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, direction * Mathf.Sin(Time.time * 3f) * 10f);
    }
}
