/*
 * Holds scene references and timing and curve settings for a safe sequence, but the methods here
 * only toggle activation. On Awake every object in objectHidedOnStart is hidden, EnableSafe shows
 * or hides them together, and EnableCrystalPack activates one of three objects chosen by size.
 */
using UnityEngine;
using System.Collections.Generic;

public class PVPSafeController : MonoBehaviour
{
    public Animation animationObject;
    public GameObject safeExplosionEffect;
    public GameObject sparksEffect;
    public GameObject crystalFallEffect;

    public Color fadeEffectColor;
    public AnimationCurve fadeCurve;
    public AnimationCurve timeScaleCurve;

    public float timeToStartExplosionEffect;
    public Transform explosionEffectDummy;

    public float timeToStartSparksEffect;
    public Transform sparksEffectDummy;

    public float timeToStartCrystalFallEffect;
    public Transform crystalFallEffectDummy;

    public float finishTimeToFadeToBlack;

    public Transform cameratDummy;
    public Transform cameraFOVDummy;

    public GameObject smallCrystalPack;
    public GameObject middleCrystalPack;
    public GameObject hugeCrystalPack;
    public List<GameObject> objectHidedOnStart = new List<GameObject>();

    private void Awake()
    {
        // Passing false makes the listed objects start inactive until something calls
        // EnableSafe(true).
        EnableSafe(false);
    }
    
    public void EnableSafe(bool enable)
    {
        for(int i = 0; i < objectHidedOnStart.Count; i++)
        {
            objectHidedOnStart[i].gameObject.SetActive(enable);
        }
    }

    public enum CrystalPackSize 
    {
        small,
        middle,
        huge,
    };

    /// <summary>
    /// Only activates the chosen pack and never deactivates the others, so calls with different
    /// sizes leave several packs active.
    /// </summary>
    public void EnableCrystalPack(CrystalPackSize size)
    {
        switch (size)
        {
            case CrystalPackSize.small:
                smallCrystalPack.SetActive(true);
                break;

            case CrystalPackSize.middle:
                middleCrystalPack.SetActive(true);
                break;

            case CrystalPackSize.huge:
                hugeCrystalPack.SetActive(true);
                break;
        }
    }
}
