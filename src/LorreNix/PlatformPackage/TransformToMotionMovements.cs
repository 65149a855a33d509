using DG.Tweening;
using UnityEngine;

namespace LorreNix.PlatformPackage
{
    /// <summary>
    /// Allow to use a gameObject on a platform, allow to follow its movement, and use it to send motion data to it.
    /// </summary>
    public class TransformToMotionMovements : MonoBehaviour
    {
        /// <summary>
        /// Transform used as current item for transform clculation.
        /// </summary>
        public Transform origin;

        /// <summary>
        /// When <c>true</c>, sends the current local rotation of the gameObject to the MotionVR and MotionVR+
        /// </summary>
        public bool followPitch = true, followRoll = true, followHeave = true, followSurge = false;

        private void Start()
        {
            if (origin == null)
            {
                GameObject originGameObject = new GameObject(gameObject.name + "_Origin");
                originGameObject.transform.SetParent(transform.parent);
                originGameObject.transform.position = transform.position;
                origin = originGameObject.transform;
            }
        }

        private void Update()
        {
            LogicalModifiers logicalModifiers = LogicalModifiers.FromTransforms(transform, origin, MotionVR_Manager.CurrentDynamicPlatformDevice);

            logicalModifiers.Pitch = followPitch ? logicalModifiers.Pitch : 0;
            logicalModifiers.Roll = followRoll ? logicalModifiers.Roll : 0;
            logicalModifiers.Heave = followHeave ? logicalModifiers.Heave : 0;

            MotionVR.SendModifiers(logicalModifiers);
            
            if(followSurge)
            {
                MotionVRPlus_Manager.SendSurgeData(SurgeData.FromTransforms(transform, origin, MotionVRPlus_Manager.CurrentSurgeDevice, 1f));
            }
        }
    }
}
