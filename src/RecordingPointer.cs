/*
 * Shows a fading UI marker over a world point. It fades in from startTime and follows
 * worldPosition on the canvas. Once endTime is set, it fades out and destroys itself. Callers set
 * the fields, and Update does the rest each frame.
 */
using UnityEngine;

public class RecordingPointer : MonoBehaviour {

    public Vector3 worldPosition; // We save this off ourselves since the value out of touch is squashed

    public Vector3 worldPositionLast;

    public Camera mainCamera;

    public float startTime = -1;

    public float endTime = -1;

    void Update()
    {
        float fadeLength = 0.25f;

        if (startTime >= 0)
        {
            float fadeAge = Time.time - startTime;

            float fadeInLength = 0.1f;

            GetComponent<UnityEngine.UI.Image>().color = new Color(1, 1, 1, Mathf.Min(1, fadeAge / fadeInLength) * 0.7f);

            // While the marker is young, endTime keeps being reset to now, so the fade-out cannot
            // start until 0.35 s (0.1 fade-in plus 0.25) after startTime and a quick tap still
            // shows briefly.
            if (fadeAge < fadeInLength + fadeLength && endTime >= 0)
            {
                endTime = Time.time;
            }
        }

        if (endTime >= 0)
        {
            float fadeAge = Time.time - endTime;

            float fadeOutLength = 0.1f;

            GetComponent<UnityEngine.UI.Image>().color = new Color(1, 1, 1, Mathf.Max(0, 1 - fadeAge / fadeOutLength) * 0.7f);

            if (fadeAge > fadeOutLength)
            {
                gameObject.SetActive(false);

                Destroy(gameObject);
            }
        }
        else
        {
            // Glides toward the target at 20 world units per second instead of jumping.
            worldPositionLast = Vector3.MoveTowards(worldPositionLast, worldPosition, Time.deltaTime * 20);

            Vector3 pos = mainCamera.WorldToScreenPoint(worldPositionLast);



            // http://answers.unity3d.com/answers/1051871/view.html
            Vector2 result = Vector2.zero;

            // Maps the screen point into the parent RectTransform's local space through the UI
            // camera, so the marker sits over the world point.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>().parent as RectTransform, pos, InGameUI.uiCamera, out result);

            GetComponent<RectTransform>().localPosition = new Vector3(result.x, result.y, 0);
        }
    }
}
