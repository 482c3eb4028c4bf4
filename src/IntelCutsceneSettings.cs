/*
 * Asset of tuning values the intel cutscene reads: clip and sound names, flash card prefab, and
 * the fade and time-scale curves.
 */
using UnityEngine;

public class IntelCutsceneSettings : ScriptableObject {
	public string animationName;
	public string soundId;
	public GameObject flashCard;
	public Color fadeEffectColor;
	public Color fadeEffectColorInverted;
	public AnimationCurve fadeCurve;
	public AnimationCurve timeScaleCurve;
	public float timeToSpawnFlashCard;
	public string flashDummyName;
	public float finishUnfadeLength;
}
