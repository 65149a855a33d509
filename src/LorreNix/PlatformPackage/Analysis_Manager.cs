/*
 * Singleton that runs the analysis state machine and holds back application exit while analysis
 * work is pending. Awake builds the machine in the Waiting state and hooks Unity's wantsToQuit
 * event, and Update then advances the machine once per frame. StartRecording and StopRecording
 * force the machine into the Recording state and then the Computing state. The static accessors
 * expose the current state and the AnalysisRecord result. QuitAllowed combines that state with the
 * exportation flag, which StartExportation and StopExportation set and clear, to decide whether
 * the player may close.
 */
using System;
using UnityEngine;
using LorreNix.GPv3Integration.Settings;
using LorreNix.PlatformPackage.UI;

namespace LorreNix.PlatformPackage
{
    /// <summary>
    /// Analysis module based on state machine theory
    /// </summary>
    public class Analysis_Manager : Singleton<Analysis_Manager>
    {
        #region General Functions

        /// <summary>State engine list for the Analysis Module</summary>
        public enum State
        {
            /// <summary>
            /// These numeric values are the IDs that states return from GetStateID. Reordering them
            /// changes how GetState casts those IDs.
            /// </summary>
            Waiting = 0,
            Recording,
            Computing,
            Error
        }
        #endregion

        #region Export
        /// <summary>
        /// Sets the flag that QuitAllowed checks. Each call must be paired with StopExportation,
        /// otherwise application exit stays blocked.
        /// </summary>
        internal void StartExportation()
        {
            _isExportationInProgress = true;
        }
        internal void StopExportation()
        {
            _isExportationInProgress = false;
        }
        #endregion

        #region Debug
        //Display debug messages that helps the developer to understand hw it works
        [Header("Debug")]
        public bool verbose = true;
        #endregion

        #region Protected members        
        private AnalysisRecord _analysisRecord;
        private StateMachine _stateMachine;
        private bool _shutdownInProgress;
        private bool _isExportationInProgress;
        #endregion

        #region Static Accessors
        /// <summary>Static accesor for boolean "_verbose" variable value</summary>
        public static bool Verbose
        {
            get
            {
                // With no instance, this returns false so logging stays silent instead of
                // dereferencing null.
                if (Instance == null)
                {
                    return false;
                }
                return Instance.verbose;
            }
        }
       #endregion


        #region Framework
        protected override void Awake()
        {
            base.Awake();
                // In Unity, returning false from a wantsToQuit handler cancels the quit, and this
                // is how QuitAllowed blocks closure. OnDestroy removes this subscription.
                Application.wantsToQuit += WantsToQuit;
            _stateMachine = new StateMachine(new AnalysisState_Waiting());

        }
        private void Update()
        {
            // The null-conditional comparison treats a missing machine the same as a stopped one.
            if (_stateMachine?.IsRunning() == true)
            {
                _stateMachine.Process();
            }
        }
        #endregion

        #region State functions
        public static void StartRecording()
        {
            if (Instance != null)
            {
                Console.Log("[Anaysis] Start recording", "", Verbose);
                // A fresh record is created before the state switch, so data from a previous
                // session is not carried into the new one.
                Instance._analysisRecord = new AnalysisRecord();
                Instance._stateMachine.ForceState(new AnalysisState_Recording());
            }
            else
            {
                Console.LogError("[Anaysis] Can't start recording", "Can't find an instance of Analysis_Manager");
            }
        }
        public static void StopRecording()
        {
            // Only a machine that is in the Recording state can move to Computing; calls made in
            // any other state are ignored.
            if (GetState() == State.Recording)
            {
                Console.Log("[Anaysis] Stop recording", "Prepare for exportation", Verbose);
                Instance._stateMachine.ForceState(new AnalysisState_Computing());
            }
        }
        /// <summary>
        /// Return the current state of the analysis module
        /// </summary>
        /// <returns>The state of the analysis module</returns>
        public static State GetState()
        {
            // Error is also the answer when there is no instance, no machine, or a stopped
            // machine. Otherwise the state's integer ID is cast, so ID 2 becomes Computing.
            if (Instance?._stateMachine == null || !Instance._stateMachine.IsRunning())
            {
                return State.Error;
            }
            return (State)Instance._stateMachine.GetStateID();
        }
        public static bool IsShutdownInProgress()
        {
            return Instance._shutdownInProgress;
        }
        #endregion


        #region Result Computation
        public static AnalysisResult GetResult()
        {
            return Instance?._analysisRecord?.GetResult();
        }

        public static bool IsComputationComplete()
        {
            // A non-null result is the only completion signal.
            return GetResult() != null;
        }
        internal void NewRecord()
        {
            _analysisRecord = new AnalysisRecord();
        }
        internal AnalysisRecord GetRecord()
        {
            return _analysisRecord;
        }
        #endregion


        #region Protection
        public bool WantsToQuit()
        {
            return QuitAllowed(false);
        }

        public virtual void ForcedClosure()
        {

        }
        public virtual bool QuitAllowed(bool silentMode = false)
        {
            // The checks run in the order Recording, Computing, exportation, and the first pending
            // one blocks the quit. silentMode only suppresses the log lines; it does not change
            // the decision.
            if (GetState() == State.Recording)
            {
                if (!silentMode)
                {
                    Console.Log("[Analysis] Blocked closure", "Recording in progress...", Verbose);
                }
                return false;
            }
            if (GetState() == State.Computing)
            {
                if (!silentMode)
                {
                    Console.Log("[Analysis] Blocked closure", "Computing in progress...", Verbose);
                }
                return false;
            }
            if (_isExportationInProgress)
            {
                if (!silentMode)
                {
                    Console.Log("[Analysis] Blocked closure", "Exportation in progress...", Verbose);
                }
                return false;
            }
            if (!silentMode)
            {
                Console.Log("[Analysis] Authorized closure", "No action pending", Verbose);
            }
            return true;
        }
        /// <summary>
        /// Unity message sent when the application quits; the flag it sets is what
        /// IsShutdownInProgress reports.
        /// </summary>
        public void OnApplicationQuit()
        {
            _shutdownInProgress = true;
        }
        private void OnDestroy()
        {
            // The event is static on Application, so the handler must be removed; otherwise the
            // event would keep a reference to this destroyed component.
            Application.wantsToQuit -= WantsToQuit;
        }
        #endregion

        public delegate void ComputedResultCallback(AnalysisResult computedResult);

        public ComputedResultCallback computedResultCallback;

    }
}
