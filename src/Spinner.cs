using UnityEngine;

public class Spinner : MonoBehaviour {



    // Update is called once per frame
    void Update () {
        // Rotates clockwise at 200 degrees per second, taken from absolute time rather than
        // accumulated.
        GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, -Time.time * 200f);
    }
}
