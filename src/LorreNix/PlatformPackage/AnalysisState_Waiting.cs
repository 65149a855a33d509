/*
 * Idle state that the analysis state machine starts in. It adds no transition logic of its own,
 * defers to the base Process, and reports the Waiting ID so that GetState maps it back.
 */
using UnityEngine;
using LorreNix.GPv3Integration.ReportSystem;
using LorreNix.GPv3Integration.ReportSystem.Providers;
using LorreNix.DataCollector;

namespace LorreNix.PlatformPackage
{
    public class AnalysisState_Waiting : AnalysisState
    {
        public override StateMachine.State Process()
        {
            return base.Process();
        }
        public override int GetStateID()
        {
            return (int)Analysis_Manager.State.Waiting;
        }
    }
}
