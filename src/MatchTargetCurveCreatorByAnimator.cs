using UnityEngine;
using Zenmetor.Animation;

public class MatchTargetCurveCreatorByAnimator : MonoBehaviour
{
}
