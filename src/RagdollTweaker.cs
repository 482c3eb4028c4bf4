/*
 * Drives a ragdoll's reaction to hits. A caller reports an impact with a direction, a point and an
 * optional body part. The matching rigidbody then gets an impulse made of a horizontal push plus a
 * part-specific lift, scaled by a per-part weight and some randomness, and the pelvis is pushed
 * along too. InitialImpact also adds a random chest kick and may start a coroutine that rewrites
 * CharacterJoint twist limits for a while; each such coroutine saves the limits first and writes
 * them back at the end. ConsequentImpact reuses the same impulse path with a weaker or
 * slider-controlled strength. FindBone and GetBodyPart tie the enum to the eleven rigidbody
 * fields.
 */
using System.Linq;
using UnityEngine;

public class RagdollTweaker : MonoBehaviour
{
    /// <summary>
    /// Private logger behind the Logger.Info calls below; inside this class the nested name hides
    /// any outer Logger type.
    /// </summary>
    private class Logger : LoggerSingleton<Logger>
    {
        public Logger()
        {
            SetLoggerName("RagdollTweaker.Info");
        }
    }

    /// <summary>
    /// Names the eleven ragdoll segments; FindBone maps each one to its field, and GetBodyPart maps
    /// a field back.
    /// </summary>
    public enum BodyPart
    {
        Pelvis,
        Chest,
        Head,
        LeftUpperArm,
        RightUpperArm,
        LeftForearm,
        RightForearm,
        LeftThigh,
        RightThigh,
        LeftCalf,
        RightCalf
    }

    /// <summary>
    /// Segment rigidbodies, set in the Inspector. Any of them may stay null: FindBone passes null
    /// on, and ImpactImpl checks the struck bone for it.
    /// </summary>
    public Rigidbody Pelvis;
    public Rigidbody Chest;
    public Rigidbody Head;

    public Rigidbody LeftUpperArm;
    public Rigidbody RightUpperArm;

    public Rigidbody LeftForearm;
    public Rigidbody RightForearm;

    public Rigidbody LeftThigh;
    public Rigidbody RightThigh;

    public Rigidbody LeftCalf;
    public Rigidbody RightCalf;

    public Rigidbody RagdollRoot;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // While J is held, a small torque about world up is added to the chest on every frame.
        var spin = Input.GetKey(KeyCode.J);
        if (spin)
        {
            Chest.AddTorque(Vector3.up * 1f);
        }
    }
    private bool IsACalf(BodyPart bodyPart)
    {
        return bodyPart == BodyPart.LeftCalf || bodyPart == BodyPart.RightCalf;
    }

    private bool IsACalf(Rigidbody bodyPart)
    {
        return bodyPart == LeftCalf || bodyPart == RightCalf;
    }

    /// <summary>
    /// Per-part weight used in ImpactImpl: chest 1, head 0.4, upper arms 0.3, forearms 0.2, thighs
    /// 0.08, calves 0.06. Anything not matched, such as the pelvis, gets 0.1.
    /// </summary>
    private float getForceMultiplier(Rigidbody bodyPart)
    {
        if (bodyPart == LeftCalf || bodyPart == RightCalf)
        {
            return 0.06f;
        }
        if (bodyPart == LeftForearm || bodyPart == RightForearm)
        {
            return 0.2f;
        }
        if (bodyPart == LeftThigh || bodyPart == RightThigh)
        {
            return 0.08f;
        }
        if (bodyPart == LeftUpperArm || bodyPart == RightUpperArm)
        {
            return 0.3f;
        }
        if (bodyPart == Head)
        {
            return 0.4f;
        }
        if (bodyPart == Chest)
        {
            return 1f;
        }

        return 0.1f;
    }

    public void AffectByExplosion(Vector3 explosionPosition, float forceFactor)
    {
    }

    /// <summary>
    /// Runs the impulse and the random chest kick on every call. A hit with no part, or a hit on
    /// the head, never starts a joint coroutine.
    /// </summary>
    public void InitialImpact(Vector3 hitDir, Vector3 hitPoint, BodyPart? hitBodyPart, float forceMultiplier)
    {
        ImpactImpl(hitDir, hitPoint, hitBodyPart, forceMultiplier);
        RandomizeCorpse();
        if ((hitBodyPart != null) && (hitBodyPart != BodyPart.Head))
        {
            // One roll decides the extra effect: below 0.7 (about 70%) starts PlayBend, 0.7 up to
            // 0.75 (about 5%) starts PlayEpilepsy, and the remaining quarter adds nothing.
            var action = Random.Range(0f, 1f);
            if (action < 0.7f)
            {
                StartCoroutine(PlayBend());
            }
            else if (action < 0.75f)
            {
                StartCoroutine(PlayEpilepsy());
            }
        }
    }

    public void ConsequentImpact(Vector3 hitdir, BodyPart? hitBodyPart, float forceMultiplier)
    {
        // Searches every SliderTweaker in the scene for one whose ParameterName is
        // consequentImpact; the search runs on every call.
        var sliderTweaker = FindObjectsOfType(typeof(SliderTweaker)).Cast<SliderTweaker>().FirstOrDefault(slider => slider.ParameterName == "consequentImpact");

        // A found slider's Value replaces the caller's multiplier outright. Without one, the
        // multiplier is cut to a third, e.g. 3 becomes 0.99. The Unity object test is false for a
        // destroyed slider as well as for null.
        if (sliderTweaker)
        {
            forceMultiplier = sliderTweaker.Value;
        }
        else
        {
            forceMultiplier *= 0.33f;
        }

        // A null part falls back to the pelvis, and the bone's centre becomes the hit point. If
        // that bone is unassigned, the point is the world origin and ImpactImpl logs that no part
        // was found.
        var hitBone = FindBone(hitBodyPart ?? BodyPart.Pelvis);
        ImpactImpl(hitdir, hitBone != null ? hitBone.transform.position : Vector3.zero, hitBodyPart, forceMultiplier);
    }

    /// <summary>
    /// Extra lift added before scaling, along world up: calves 25, chest and pelvis 75, head 100.
    /// Arms and thighs get none, so hits there push only sideways.
    /// </summary>
    Vector3 GetUpwardImpulse(BodyPart bodyPart)
    {
        var impulse = (Vector3)Vector2.zero;

        if (IsACalf(bodyPart))
        {
            impulse += 25 * Vector3.up;
        }
        else if ((bodyPart == BodyPart.Chest) || (bodyPart == BodyPart.Pelvis))
        {
            impulse += 75 * Vector3.up;
        }
        else if (bodyPart == BodyPart.Head)
        {
            impulse += 100 * Vector3.up;
        }

        return impulse;
    }

    void ImpactImpl(Vector3 hitdir, Vector3 hitPoint, BodyPart? hitBodyPart, float forceMultiplier)
    {
        // Flattening and normalizing leaves all vertical motion to GetUpwardImpulse. A purely
        // vertical or zero direction becomes the zero vector after Normalize.
        hitdir.y = 0;
        hitdir.Normalize();
        var myBodyPart = hitBodyPart ?? BodyPart.Pelvis;
        var bone = FindBone(myBodyPart);
        Logger.Info("Body part hit - " + (bone != null ? bone.name : "none"));

        if (bone != null)
        {
            var addedUpwardForce = GetUpwardImpulse(myBodyPart) ;
            // Worked case: a head hit with direction (1, 0.5, 0) flattens to (1, 0, 0). Adding 100
            // up and 200 along x, then multiplying by forceMultiplier 1, weight 0.4 and a random
            // factor of 1, gives (80, 40, 0). The random factor ranges from 0.75 to 1, so it can
            // cut that by up to a quarter.
            var force = (addedUpwardForce + 200 * hitdir) * forceMultiplier * getForceMultiplier(bone) * Random.Range(0.75f, 1.0f);
            bone.AddForceAtPosition(force, hitPoint, ForceMode.Impulse);

            // The same impulse is also applied at the pelvis centre for every hit that is not an
            // explicit pelvis hit, including a null part.
            if ((hitBodyPart != BodyPart.Pelvis) || (hitBodyPart == null))
            {
                var pelvis = FindBone(BodyPart.Pelvis);
                pelvis.AddForceAtPosition(force, pelvis.transform.position, ForceMode.Impulse);
            }
        }
        else
        {
            Logger.Info("No body part found to apply force to!");
        }
        
    }

    void RandomizeCorpse()
    {
        // Velocity change with random direction and a magnitude under 5, applied at a random world
        // point within one unit of the origin. Besides the push, it can add spin depending on
        // where the chest lies relative to that point.
        Chest.AddForceAtPosition(Random.insideUnitSphere*5, Random.insideUnitSphere, ForceMode.VelocityChange);
    }

    /// <summary>
    /// Values outside the declared members, such as a cast integer out of range, fall through the
    /// switch to the exception. An unassigned field is returned as null.
    /// </summary>
    private Rigidbody FindBone(BodyPart part)
    {
        switch (part)
        {
            case BodyPart.Chest:
                return Chest;
            case BodyPart.Head:
                return Head;
            case BodyPart.LeftCalf:
                return LeftCalf;
            case BodyPart.LeftForearm:
                return LeftForearm;
            case BodyPart.LeftThigh:
                return LeftThigh;
            case BodyPart.LeftUpperArm:
                return LeftUpperArm;
            case BodyPart.Pelvis:
                return Pelvis;
            case BodyPart.RightCalf:
                return RightCalf;
            case BodyPart.RightForearm:
                return RightForearm;
            case BodyPart.RightThigh:
                return RightThigh;
            case BodyPart.RightUpperArm:
                return RightUpperArm;
        }
        throw new System.Collections.Generic.KeyNotFoundException("Unable to determine body part.");
    }

    /// <summary>
    /// Reverse of FindBone by reference comparison; a rigidbody matching none of the eleven fields
    /// yields null.
    /// </summary>
    public BodyPart? GetBodyPart(Rigidbody rigidBody)
    {
        if (rigidBody == null)
        {
            throw new System.ArgumentNullException("rigidBody");
        }

        if (rigidBody == LeftCalf)
        {
            return BodyPart.LeftCalf;
        }
        if (rigidBody == RightCalf)
        {
            return BodyPart.RightCalf;
        }
        if (rigidBody == LeftThigh)
        {
            return BodyPart.LeftThigh;
        }
        if (rigidBody == RightThigh)
        {
            return BodyPart.RightThigh;
        }
        if (rigidBody == LeftCalf)
        {
            return BodyPart.LeftCalf;
        }
        if (rigidBody == RightCalf)
        {
            return BodyPart.RightCalf;
        }
        if (rigidBody == LeftUpperArm)
        {
            return BodyPart.LeftUpperArm;
        }
        if (rigidBody == RightUpperArm)
        {
            return BodyPart.RightUpperArm;
        }
        if (rigidBody == LeftForearm)
        {
            return BodyPart.LeftForearm;
        }
        if (rigidBody == RightForearm)
        {
            return BodyPart.RightForearm;
        }
        if (rigidBody == Head)
        {
            return BodyPart.Head;
        }
        if (rigidBody == Chest)
        {
            return BodyPart.Chest;
        }
        if (rigidBody == Pelvis)
        {
            return BodyPart.Pelvis;
        }

        return null;
    }

    /// <summary>
    /// Lazily yields all eleven fields in a fixed order; unassigned fields come through as null.
    /// </summary>
    System.Collections.Generic.IEnumerable<Rigidbody> GetBones()
    {
        yield return Head;
        yield return Chest;
        yield return Pelvis;
        yield return LeftUpperArm;
        yield return RightUpperArm;
        yield return LeftForearm;
        yield return RightForearm;
        yield return LeftThigh;
        yield return RightThigh;
        yield return LeftCalf;
        yield return RightCalf;
    }

    

    /// <summary>
    /// Lifts the chest for 1 to 2.5 seconds. Each physics step adds an upward acceleration of three
    /// times gravity, scaled by the remaining fraction of time, so the push fades linearly from 3g.
    /// Halfway through it is 1.5g, about 0.5g net upward on top of normal gravity.
    /// </summary>
    System.Collections.IEnumerator PlayAntigravity()
    {
        var strengthDecayTime = Random.Range(1f, 2.5f);
        var timeLeft = strengthDecayTime;

        while (timeLeft >= 0)
        {

            var relativeStrength = timeLeft / strengthDecayTime;
            Chest.AddForce(-3f * Physics.gravity * relativeStrength, ForceMode.Acceleration);

            // Waiting for the fixed update gives one application per physics step, which matches
            // subtracting fixedDeltaTime.
            yield return new WaitForFixedUpdate();

            timeLeft -= Time.fixedDeltaTime;
        }

    }

    /// <summary>
    /// Pins the chest joint's twist at one of its current limits, chosen by a coin flip, for 1 to
    /// 2.5 seconds, then eases back over the final half second. The chest must have a
    /// CharacterJoint.
    /// </summary>
    System.Collections.IEnumerator PlayBend()
    {
        var strengthDecayTime = Random.Range(1f, 2.5f);

        var chestJoint = Chest.GetComponent<CharacterJoint>();
        var initialLowLimit = chestJoint.lowTwistLimit;
        var initialHighLimit = chestJoint.highTwistLimit;

        var bendAngle = (Random.Range(0f, 1f) < 0.5f) ? initialLowLimit.limit : initialHighLimit.limit;

        var timeLeft = strengthDecayTime;

        // The hold phase lasts until half a second remains; with 2 seconds drawn it lasts about
        // 1.5.
        while (timeLeft >= 0.5f)
        {
            chestJoint.lowTwistLimit = new SoftJointLimit { limit = bendAngle };
            chestJoint.highTwistLimit = new SoftJointLimit { limit = bendAngle };

            yield return new WaitForFixedUpdate();

            timeLeft -= Time.fixedDeltaTime;
        }

        while (timeLeft >= 0f)
        {
            // timeLeft/0.5 falls from 1 to 0, so each limit slides from the bend angle back toward
            // its original. With 0.25 seconds left, each limit is halfway.
            chestJoint.lowTwistLimit = new SoftJointLimit { limit = Mathf.Lerp(initialLowLimit.limit, bendAngle, timeLeft/0.5f) };
            chestJoint.highTwistLimit = new SoftJointLimit { limit = Mathf.Lerp(initialHighLimit.limit, bendAngle, timeLeft/0.5f) };

            yield return new WaitForFixedUpdate();

            timeLeft -= Time.fixedDeltaTime;
        }

        // Writing back the saved structs also restores the other SoftJointLimit fields, which the
        // new instances above left at their defaults.
        chestJoint.lowTwistLimit = initialLowLimit;
        chestJoint.highTwistLimit = initialHighLimit;
    }

    /// <summary>
    /// After a one-second delay, shakes every jointed bone for 2 to 3.5 seconds. Each joint's twist
    /// limits follow a 30-degree sine wave at 5 Hz with a random per-joint phase, and afterwards
    /// the saved limit angles are written back.
    /// </summary>
    System.Collections.IEnumerator PlayEpilepsy()
    {
        var strengthDecayTime = Random.Range(2f, 3.5f);

        var timeLeft = strengthDecayTime;

        // The query is lazy, so GetBones and GetComponent run again on each enumeration below. The
        // dictionaries are keyed by the CharacterJoint components, here named bone.
        var bonesAsJoint = GetBones().Select(bone => bone.GetComponent<CharacterJoint>());
        var bonesWithJoint = bonesAsJoint.Where(joint => joint != null);

        var lowLimitsMap = bonesWithJoint.ToDictionary(bone => bone, bone => bone.lowTwistLimit);
        var highLimitsMap = bonesWithJoint.ToDictionary(bone => bone, bone => bone.highTwistLimit);
        var phaseMap = bonesWithJoint.ToDictionary(bone => bone, bone => Random.Range(0f, 2 * Mathf.PI));

        // The delay is not counted in timeLeft, so the whole effect spans 3 to 4.5 seconds.
        yield return new WaitForSeconds(1f);

        while (timeLeft >= 0)
        {
            float relativeStrength = 1f;

            foreach (var bone in bonesWithJoint)
            {
                // relativeStrength stays 1, so each Lerp returns the target angle itself. The
                // argument 10π·t gives five cycles per second.
                var targetAngle = Mathf.Sin(Time.timeSinceLevelLoad * Mathf.PI * 10f + phaseMap[bone]) * 30f;
                bone.lowTwistLimit = new SoftJointLimit { limit = Mathf.Lerp(lowLimitsMap[bone].limit, targetAngle, relativeStrength) };
                bone.highTwistLimit = new SoftJointLimit { limit = Mathf.Lerp(highLimitsMap[bone].limit, targetAngle, relativeStrength) };
            }

            yield return new WaitForFixedUpdate();

            timeLeft -= Time.fixedDeltaTime;
        }

        // Restore limits
        foreach (var bone in bonesWithJoint)
        {
            // Only the limit angle is restored; the other SoftJointLimit fields keep the defaults
            // written during the loop.
            bone.lowTwistLimit = new SoftJointLimit { limit = lowLimitsMap[bone].limit };
            bone.highTwistLimit = new SoftJointLimit { limit = highLimitsMap[bone].limit };
        }

    }

    /// <summary>
    /// Unsigned angle, 0 to 180 degrees, between the up axes of the joint's body and its connected
    /// body; the joint needs a connected body.
    /// </summary>
    float getJointRotation(CharacterJoint joint)
    {
        return Vector3.Angle(joint.transform.up, joint.connectedBody.transform.up);
    }

    /// <summary>
    /// Pins each jointed bone's twist limits at the angle the joint has when the coroutine starts,
    /// for 1 to 2.5 seconds, then restores the saved limit angles. With relativeStrength fixed at
    /// 1, the Lerp yields the start angle unchanged.
    /// </summary>
    System.Collections.IEnumerator PlayDeath()
    {

        var strengthDecayTime = Random.Range(1f, 2.5f);

        var timeLeft = strengthDecayTime;
        var bonesAsjoint = GetBones().Select(bone => bone.GetComponent<CharacterJoint>());
        var bonesWithJoint = bonesAsjoint.Where(joint => joint != null);
        var lowLimitsMap = bonesWithJoint.ToDictionary(bone => bone, bone => bone.lowTwistLimit);
        var highLimitsMap = bonesWithJoint.ToDictionary(bone => bone, bone => bone.highTwistLimit);
        var startAngleMap = bonesWithJoint.ToDictionary(bone => bone, bone => getJointRotation(bone));


        while (timeLeft >= 0)
        {
            float relativeStrength = 1f;

            foreach (var bone in bonesWithJoint)
            {
                var targetAngle = startAngleMap[bone];
                bone.lowTwistLimit = new SoftJointLimit { limit = Mathf.Lerp(lowLimitsMap[bone].limit, targetAngle, relativeStrength) };
                bone.highTwistLimit = new SoftJointLimit { limit = Mathf.Lerp(highLimitsMap[bone].limit, targetAngle, relativeStrength) };
            }

            yield return new WaitForFixedUpdate();

            timeLeft -= Time.fixedDeltaTime;
        }

        // Restore limits
        foreach (var bone in bonesWithJoint)
        {
            bone.lowTwistLimit = new SoftJointLimit { limit = lowLimitsMap[bone].limit };
            bone.highTwistLimit = new SoftJointLimit { limit = highLimitsMap[bone].limit };
        }
    }
}
