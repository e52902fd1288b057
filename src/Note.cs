/*
 * Holds five UI Text references for a note display, with no logic.
 */
using UnityEngine;
using UnityEngine.UI;

public class Note : MonoBehaviour {

    public Text date;

    public Text count;

    public Text text;

    public Text footer;

    public Text notFound;
}
