/*
 * Shared motion-seat telemetry definitions: pause state codes, single-bit masks that name
 * telemetry fields, two fixed-layout structs of three floats for orientation, and an interface for
 * a telemetry sender. ORing FSMI_TEL_BIT values builds a mask that records which telemetry fields
 * carry data. FSMI_TelemetryPRY and FSMI_TelemetryRUF use sequential layout with packing 1, so
 * each is exactly three 4-byte floats, 12 bytes, in declaration order. The interface declares
 * Begin, End, Pause and a per-frame Update that receives the elapsed time.
 */
using System;
using System.IO.Ports;
using System.Net.Sockets;
using UnityEngine;
using System.Runtime.InteropServices;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;

namespace MotionSystems
{
    /*
          forward 
       [-x]       [-z]
            \    /
             \  /
     left----------- right
             /  \
            /    \
       [+x]       [+z]
           upward
     */

    /*
     * 
     * MS_TelemetryRUF.right =  MS_TelemetryPRY.roll
     * MS_TelemetryRUF.upward = -MS_TelemetryPRY.yaw
     * MS_TelemetryRUF.forward = -MS_TelemetryPRY.pitch
     * 
     */

    //------------------------------------------------------------------------------
    public struct FSMI_State
    {
        //  OUT STATES
        public const int NO_PAUSE = 0;
        /// <summary>
        /// These are plain state codes compared by value rather than mask bits: 0 means not paused
        /// and 1 means paused.
        /// </summary>
        public const int PAUSE = 1;
    }

    //------------------------------------------------------------------------------
    public struct FSMI_TEL_BIT
    {
        /// <summary>
        /// Each constant is one distinct bit starting at 1 &lt;&lt; 1 = 2, so combinations never
        /// overlap; for example SPEED | YAW_PITCH_ROLL = 8 + 16 = 24.
        /// </summary>
        public const int STATE = 1 << 1; //CONFIDENTIAL!
        public const int RPM = 1 << 2;
        public const int SPEED = 1 << 3;
        public const int YAW_PITCH_ROLL = 1 << 4;
        public const int YAW_PITCH_ROLL_ACCELERATION = 1 << 5;
        public const int YAW_PITCH_ROLL_SPEED = 1 << 6;
        public const int SWAY_HEAVE_SURGE_ACCELERATION = 1 << 7;
        public const int SWAY_HEAVE_SURGE_SPEED = 1 << 8;
        public const int PEDALS_POSITION = 1 << 9;
        public const int GEAR_NUMBER = 1 << 10;
        public const int GROUND_TYPE = 1 << 11;
        public const int COLLISION = 1 << 12;
        public const int GLOBAL_POSITION = 1 << 13;
        public const int TIME = 1 << 14;
        public const int TRIGGERS = 1 << 15;
        //IN
        public const int MAX_RPM = 1 << 16;

        public const int FLAGS = 1 << 17; //CONFIDENTIAL

        public const int AUX = 1 << 18;      //Auxilliary value (Steering wheel rotation angle, brake pressure) (CONFIDENTIAL)

        /// <summary>
        /// This is the highest bit here, 1 &lt;&lt; 19 = 524288, well within a 32-bit int.
        /// </summary>
        public const int EXTRA_YAW_PITCH_ROLL_SWAY_HEAVE_SURGE = 1 << 19; //Extra +/-50% intensity.
        // Can be used in combination with any Standard Yaw Pitch Roll.
        // Does nothing without a standard value
        // used to compute difference to the max 
        // then extra = 50%xStdYaw%x50%=ExtraYaw
    }

    // Serializable struct to get better results. The size of the struct will always be the same
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FSMI_TelemetryPRY
    {
        public float pitch; // x -(+/-X[deg] forward/backward pitch)
        public float roll; // z (+/-Z[deg] <->left/+/-Z[deg]<->right) roll)
        public float yaw; // y (0->360deg rotation)
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FSMI_TelemetryRUF
    {
        public float right;
        public float upward;
        public float forward;
    };

    internal interface ForceSeatMI_ITelemetryInterface
    {
        void Begin();

        void End();

        /// <summary>
        /// Passing by ref lets the implementer read and modify the caller's telemetry struct
        /// directly instead of a copy.
        /// </summary>
        void Update(float deltaTime, ref FSMI_TelemetryACE telemetry);

        void Pause(bool paused);
    }
}
