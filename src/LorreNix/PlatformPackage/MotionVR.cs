/*
 * Forwards reads and sends of logical modifiers, and device found/ready queries, directly to
 * MotionVR_Manager without adding logic.
 */
using UnityEngine;
using LorreNix.FilePackage;

namespace LorreNix.PlatformPackage
{
    public static class MotionVR
    {
        public static LogicalModifiers GetModifiers()
        {
            return MotionVR_Manager.GetSentModifiers();
        }

        public static void SendModifiers(LogicalModifiers modifiers)
        {
            MotionVR_Manager.SendModifiers(modifiers);
        }

        /// <summary>
        /// Goes to the manager's separate raw send path, unlike SendModifiers above.
        /// </summary>
        public static void SendRawModifiers(LogicalModifiers rawModifiers)
        {
            MotionVR_Manager.SendRawModifiers(rawModifiers);
        }

        public static bool IsFound()
        {
            return MotionVR_Manager.IsFound();
        }

        public static bool IsReady()
        {
            return MotionVR_Manager.IsReady();
        }
    }
}
