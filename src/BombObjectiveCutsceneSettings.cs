/*
 * Holds the tuning for the bomb objective cutscene as a ScriptableObject asset, with one set of
 * fields for a win and a matching set for a fail; BombObjectiveSequence loads it by path and picks
 * the set that matches its victory flag.
 */
using UnityEngine;

public class BombObjectiveCutsceneSettings : ScriptableObject
{
    public GameObject explosionEffect;
    
    public Color fadeEffectColorOnWin;
    public Color fadeEffectColorOnWinInverted;
    public AnimationCurve fadeCurveOnWin;
    public AnimationCurve winTimeScaleCurve;
    /// <summary>
    /// Explosion start times are compared with the clip's normalized time, so 0.5 means halfway
    /// through the animation.
    /// </summary>
    public float timeToStartExplosionEffectOnWin;
    public Vector2 winExplosionOffset;
    public float timeToStartExplosion2EffectOnWin;
    public Vector2 winExplosion2Offset;
    public float finishUnfadeLengthOnWin;
    public float speedExplosionOnWin;

    public Color fadeEffectColorOnFail;
    public Color fadeEffectColorOnFailInverted;
    public AnimationCurve fadeCurveOnFail;
    public AnimationCurve failTimeScaleCurve;
    public float timeToStartExplosionEffectOnFail;
    public Vector2 failExplosionOffset;
    public float timeToStartExplosion2EffectOnFail;
    public Vector2 failExplosion2Offset;
    public float finishUnfadeLengthOnFail;
    public float speedExplosionOnFail;
}
