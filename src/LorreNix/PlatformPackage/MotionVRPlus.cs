/*
 * Forwards surge data to MotionVRPlus_Manager. Reads return the manager's sent data, or that data
 * converted by the current surge device. Sends accept device values or real values for position
 * and speed, together or apart. The class also stops motion and reports whether the device is
 * found and ready.
 */
using UnityEngine;
using LorreNix.FilePackage;

namespace LorreNix.PlatformPackage
{
    public static class MotionVRPlus
    {
        /// <summary>
        /// Holds surge position and speed after conversion by the current surge device.
        /// </summary>
        public struct RealSurgeData
        {
            public float Surge;
            public float Speed;
        }

        public static SurgeData GetData()
        {
            return MotionVRPlus_Manager.GetSentData();
        }

        public static RealSurgeData GetRealData()
        {
            // Both fields are converted from this one snapshot of the sent data, so they stay
            // consistent.
            var data = GetData();
            return new RealSurgeData()
            {
                Surge = MotionVRPlus_Manager.CurrentSurgeDevice.ConvertToRealPosition(data.Surge),
                Speed = MotionVRPlus_Manager.CurrentSurgeDevice.ConvertToRealSpeed(data.Speed)
            };
        }


        /// SEND SURGE DATA ///

        public static void SendRealSurgePosition(float position)
        {
            MotionVRPlus_Manager.SendRealSurgePosition(position);
        }

        public static void SendRealSurgePositionAndSpeed(float position, float speed)
        {
            MotionVRPlus_Manager.SendRealSurgePositionAndSpeed(position, speed);
        }

        public static void SendRealSurgeSpeed(float speed)
        {
            MotionVRPlus_Manager.SendRealSurgeSpeed(speed);
        }

        public static void SendSurge(float surge)
        {
            // Sends a lone float through the same manager method name that SendData uses with a
            // full SurgeData.
            MotionVRPlus_Manager.SendSurgeData(surge);
        }

        public static void SendSpeed(float speed)
        {
            MotionVRPlus_Manager.SendSurgeSpeed(speed);
        }

        public static void SendData(SurgeData data)
        {
            MotionVRPlus_Manager.SendSurgeData(data);
        }

        public static void StopMoving()
        {
            MotionVRPlus_Manager.StopMoving();
        }


        /// DEVICE STATE ///
        public static bool IsFound()
        {
            return MotionVRPlus_Manager.IsFound();
        }

        public static bool IsReady()
        {
            return MotionVRPlus_Manager.IsReady();
        }
    }
}
