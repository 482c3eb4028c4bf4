/*
 * Holds one named, labelled tunable value with its bounds; RagdollTweaker looks one up by
 * ParameterName.
 */
using UnityEngine;

public class SliderTweaker : MonoBehaviour
{
    public float Top;
    public float Value;
    public float Minimum;
    public float Maximum;
    public string ParameterName;
    public string Label;
}
