/*
 * Component that links a scene object to an Element value.
 */
using UnityEngine;

public class ElementReference : MonoBehaviour
{
    public Element reference;
}
