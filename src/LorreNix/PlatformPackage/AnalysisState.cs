/*
 * Base for analysis-module states; it converts the integer ID that each state reports into an
 * Analysis_Manager.State value for typed callers.
 */
using UnityEngine;
using LorreNix.GPv3Integration.ReportSystem;
using LorreNix.GPv3Integration.ReportSystem.Providers;
using LorreNix.DataCollector;

namespace LorreNix.PlatformPackage
{
    public abstract class AnalysisState : StateMachine.State
    {
        public virtual Analysis_Manager.State GetState()
        {
            return (Analysis_Manager.State)GetStateID();
        }
    }
}
