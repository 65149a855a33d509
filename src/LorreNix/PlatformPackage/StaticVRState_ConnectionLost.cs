/*
 * Port-search state reused after a lost connection, with a 60-second timeout instead of 15.
 */
using System.Diagnostics;
using System.IO.Ports;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace LorreNix.PlatformPackage
{
    public class StaticVRState_ConnectionLost : StaticVRState_Research
    {
        #region Framework
        public override void Enter()
        {
            base.Enter();
            // This must follow base.Enter, which resets duration to 15.
            duration = 60;
        }

        public override int GetStateID()
        {
            return (int)State.ConnectionLost;
        }
        #endregion
    }
}
