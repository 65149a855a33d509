/*
 * Stand-in for the ForceSeatMI API (MotionSystems): the motion-control session with the
 * ForceSeatPM program. The native library is replaced by this managed code; control begins only
 * while a process named ForceSeatPM runs, and each top-table position sent is logged.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace MotionSystems
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FSMI_TopTablePositionLogical
    {
        public byte structSize;
        public uint mask;
        public byte state;
        public short roll;
        public short pitch;
        public short yaw;
        public short heave;
        public short sway;
        public short surge;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FSMI_TelemetryACE
    {
    }

    public class ForceSeatMI : IDisposable
    {
        bool _controlling;
        bool _disposed;
        FSMI_TopTablePositionLogical _last;

        public bool IsLoaded() => !_disposed;

        /// <summary>Control begins when ForceSeatPM runs.</summary>
        public bool BeginMotionControl()
        {
            _controlling = IsLoaded() && Process.GetProcessesByName("ForceSeatPM").Length != 0;
            if (_controlling) UnityEngine.Debug.Log("[ForceSeatMI] motion control begun");
            return _controlling;
        }

        public bool EndMotionControl()
        {
            bool was = _controlling;
            _controlling = false;
            if (was) UnityEngine.Debug.Log("[ForceSeatMI] motion control ended");
            return was;
        }

        /// <summary>Accepted while control has begun; a changed position is logged.</summary>
        public bool SendTopTablePosLog(ref FSMI_TopTablePositionLogical position)
        {
            if (!_controlling) return false;
            if (position.pitch != _last.pitch || position.roll != _last.roll || position.heave != _last.heave)
                UnityEngine.Debug.Log("[ForceSeatMI] top table pitch " + position.pitch + " roll " + position.roll + " heave " + position.heave);
            _last = position;
            return true;
        }

        public void Dispose()
        {
            EndMotionControl();
            _disposed = true;
        }
    }
}
