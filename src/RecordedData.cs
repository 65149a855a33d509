/*
 * Holds one dated snapshot of the seat's readiness flags, centre-of-gravity values, modifiers,
 * surge and camera pose, so snapshots can be serialized and compared. EqualsApproximatly treats
 * two snapshots as the same when their timestamps match or their compared values lie within
 * tolerance.
 */
using Newtonsoft.Json;
using System;
using LorreNix.PlatformPackage;
using UnityEngine;

[Serializable]
public class RecordedData
{
    public DateTime date;

    public bool isStaticVRReady;
    public Vector2 staticVRCoG;
    public Vector2 staticVRRealCoG;

    public bool isMotionVRReady;
    public LogicalModifiers motionVRLogicialModifiers;

    public bool isMotionVRPlusReady;
    public float motionVRPlusSurge;

    public Vector3 cameraLocalPosition;
    public Quaternion cameraLocalRotation;

    public RecordedData(DateTime date, bool isStaticVRReady, Vector2 staticVRCoG, Vector2 staticVRRealCoG, bool isMotionVRReady, LogicalModifiers motionVRLogicialModifiers,
        bool isMotionVRPlusReady, float motionVRPlusSurge, Vector3 cameraLocalPosition, Quaternion cameraLocalRotation)
    {
        this.date = date;

        this.isStaticVRReady = isStaticVRReady;
        this.staticVRCoG = staticVRCoG;
        this.staticVRRealCoG = staticVRRealCoG;

        this.isMotionVRReady = isMotionVRReady;
        this.motionVRLogicialModifiers = motionVRLogicialModifiers;

        this.isMotionVRPlusReady = isMotionVRPlusReady;
        this.motionVRPlusSurge = motionVRPlusSurge;

        this.cameraLocalPosition = cameraLocalPosition;
        this.cameraLocalRotation = cameraLocalRotation;
    }

    public bool EqualsApproximatly(RecordedData other, float staticVRDistance = 0.001f, float motionVRDistance = 0.001f, float motionVRPlusDistance = 0.001f)
    {
        // Timestamps less than a millisecond apart count as equal without looking at any value.
        if (Mathf.Abs((float)(date - other.date).TotalSeconds) < 0.001f)
        {
            return true;
        }

        // Only the static centre of gravity, the modifiers' Vector3 form and the surge are
        // compared. For example, surges of 0.5 and 0.5005 differ by 0.0005, which is within the
        // default 0.001.
        if (Vector2.Distance(staticVRCoG, other.staticVRCoG) > staticVRDistance
            || Vector3.Distance(motionVRLogicialModifiers.ToVector3(), other.motionVRLogicialModifiers.ToVector3()) > motionVRDistance
            || Mathf.Abs(motionVRPlusSurge - other.motionVRPlusSurge) > motionVRPlusDistance)
        {
            return false;
        }
        return true;
    }
}
