/*
 * Force-plate device that talks to a left and a right KFORCE plate over serial ports and turns
 * their readings into CoP and weight values. Activate starts a background loop that drives its own
 * state machine, beginning with the port search. Ports that the search finds come back through
 * InitializeLeftPlatform and InitializeRightPlatform. While the loop is running, it calls
 * GetCoPFromKFORCEPlates to refresh the cached raw, smoothed and flexible-mode CoP fields. The
 * public getters read those cached fields or query the plates directly, and return zero when a
 * side is missing. ForcedClosure and QuitAllowed stop the loop and release the ports at exit.
 */
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Threading;
using UnityEngine;
using LorreNix.GPv3Integration.Settings;
using Debug = UnityEngine.Debug;

namespace LorreNix.PlatformPackage
{
    public class ForcePlateDevice_KFORCEPlates : ForcePlateDevice_Base
    {
        #region Data
        /// <summary>
        /// THIS NAME IS HARDCODED IN THE EMBEDED BINARY FILE OF THE KFORCEPLATE CONTROLLER (DON'T CHANGE THE NAMES)
        /// </summary>
        public const string KFORCEPlateL = "KFORCEPlateL";
        /// <summary>
        /// THIS NAME IS HARDCODED IN THE EMBEDED BINARY FILE OF THE KFORCEPLATE CONTROLLER (DON'T CHANGE THE NAMES)
        /// </summary>
        public const string KFORCEPlateR = "KFORCEPlateR";

        /// <summary>
        /// The as-cast yields null when the current device is not of this type.
        /// </summary>
        public static ForcePlateDevice_KFORCEPlates Current => StaticVR_Manager.CurrentForcePlateDevice as ForcePlateDevice_KFORCEPlates;

        #endregion

        #region Kalman filter settings
        public KalmanSettings _kalmanSettings;
        #endregion

        #region Protected
        protected ThreadController _threadController;

        protected KFORCEPlate _leftPlatform;
        protected KFORCEPlate _rightPlatform;

        /// <summary>
        /// GetCoPFromKFORCEPlates writes these three CoP fields on the device loop's thread, and
        /// the getters read them.
        /// </summary>
        protected Vector2 _rawCoP;
        protected Vector2 _smoothedCoP;
        protected Vector2 _flexibleModeCoP;
        #endregion

        #region Private
        private TimeScaledAverage<Vector2> _flexibleModeCoPAverage;
        #endregion

        public override void Initialize()
        {
            base.Initialize();
            // This only drops the references; the plates are not closed here.
            _leftPlatform = null;
            _rightPlatform = null;
            _threadController = null;
        }

        #region Thread functions
        /// <summary>
        /// Communication thread
        /// </summary>
        protected virtual void Thread()
        {
            Console.Log("[StaticVR] Thread started !", "", StaticVR_Manager.Verbose);

            // The state machine is rebuilt on every thread start, so a restarted loop begins again
            // at the port search.
            _threadStateMachine = new StateMachine(new StaticVRState_Research());
            Stopwatch frameTimer = new Stopwatch();
            frameTimer.Start();
            while (_threadStateMachine.IsRunning())
            {
                _threadStateMachine.Process();
                // Paces the loop to at least about 11.1 ms per iteration. If Process took 4 ms,
                // the thread sleeps RoundToInt(7.11) = 7 ms. A slower iteration does not sleep at
                // all.
                if (frameTimer.ElapsedMilliseconds < 11.111111f)
                {
                    System.Threading.Thread.Sleep(Mathf.RoundToInt(11.111111f - frameTimer.ElapsedMilliseconds));
                }
                frameTimer.Restart();
            }
        }
        public override void Activate()
        {
            Console.Log("[StaticVR] Activate device", "KFORCE Plates", StaticVR_Manager.Verbose);
            if (_threadController == null)
            {
                // The controller is created once, parented under the StaticVR_Manager object, and
                // reused on later activations.
                _threadController = ThreadController.Instantiate(StaticVR_Manager.Instance.transform, "ForcePlateDevice_StaticVR_ThreadController");
            }
            // Avoids launching a second loop while the controller still reports one running.
            if (!_threadController.IsRunning())
            {
                _threadController.StartThread(Thread, null, false);
            }
        }
        #endregion


        public override void Tare()
        {
            // Each side is tared independently, so a single connected plate can still be tared.
            KFORCEPlate left = GetLeftPlatform();
            if (left != null)
            {
                left.Tare();
            }
            KFORCEPlate right = GetRightPlatform();
            if (right != null)
            {
                right.Tare();
            }
        }
        public override State GetState()
        {
            return base.GetState();
        }

        public override Vector2 GetCoP()
        {
            return _smoothedCoP;
        }

        public override float GetWeight()
        {
            // Weight is reported as 0 outside the Running state, even if plate objects still
            // exist.
            if (GetState() != State.Running)
            {
                return 0;
            }
            return GetLeftPlatformWeight(PlatformWeightFlag.Total) + GetRightPlatformWeight(PlatformWeightFlag.Total);
        }

        public override Vector2 RealCoP(Vector2 relativeCoP)
        {
            // Conversion between plate-relative and real CoP is delegated entirely to the platform
            // model settings. RelativeCoP uses the inverse conversion.
            return _platformModelSettings.ConvertCoP(relativeCoP);
        }

        public override Vector2 RelativeCoP(Vector2 realCoP)
        {
            return _platformModelSettings.ConvertCoPInverted(realCoP);
        }



        #region Usefull functions
        public float GetLeftPlatformWeight(PlatformWeightFlag flag)
        {
            KFORCEPlate leftPlatform = GetLeftPlatform();
            if (leftPlatform != null)
            {
                // Readings are sampled at the current wall-clock time, and a missing plate counts
                // as 0 weight.
                return leftPlatform.GetWeight(DateTime.Now, flag);
            }
            return 0;
        }

        public Vector2 GetLeftPlatformCoP()
        {
            KFORCEPlate leftPlatform = GetLeftPlatform();
            if (leftPlatform != null)
            {
                return leftPlatform.GetCoP(DateTime.Now);
            }
            return Vector2.zero;
        }

        public float GetRightPlatformWeight(PlatformWeightFlag flag)
        {
            KFORCEPlate rightPlatform = GetRightPlatform();
            if (rightPlatform != null)
            {
                return rightPlatform.GetWeight(DateTime.Now, flag);
            }
            return 0;
        }

        public Vector2 GetRightPlatformCoP()
        {
            KFORCEPlate rightPlatform = GetRightPlatform();
            if (rightPlatform != null)
            {
                return rightPlatform.GetCoP(DateTime.Now);
            }
            return Vector2.zero;
        }

        public float GetWeight(WeightFlag flag)
        {
            if (GetState() != State.Running)
            {
                return 0;
            }
            // Left and Right each return one whole plate, while Front and Rear sum that portion of
            // both plates. Unknown flags fall through to Total.
            switch (flag)
            {
                case WeightFlag.Front:
                    return GetLeftPlatformWeight(PlatformWeightFlag.Front) + GetRightPlatformWeight(PlatformWeightFlag.Front);
                case WeightFlag.Right:
                    return GetRightPlatformWeight(PlatformWeightFlag.Total);
                case WeightFlag.Rear:
                    return GetLeftPlatformWeight(PlatformWeightFlag.Rear) + GetRightPlatformWeight(PlatformWeightFlag.Rear);
                case WeightFlag.Left:
                    return GetLeftPlatformWeight(PlatformWeightFlag.Total);
                default:
                case WeightFlag.Total:
                    return GetLeftPlatformWeight(PlatformWeightFlag.Total) + GetRightPlatformWeight(PlatformWeightFlag.Total);
            }
        }

        public Vector2 GetRawCoP()
        {
            return _rawCoP;
        }

        public override Vector2 GetFlexibleModeCoP()
        {
            return _flexibleModeCoP;
        }

        #endregion

        #region Internal

        internal KFORCEPlate GetLeftPlatform()
        {
            // A plate that no longer reports active is closed and nulled here, so every caller
            // going through this getter sees null instead of a dead plate.
            if (_leftPlatform != null && !_leftPlatform.IsActive())
            {
                CloseLeftPlatform();
            }
            return _leftPlatform;
        }

        internal KFORCEPlate GetRightPlatform()
        {
            if (_rightPlatform != null && !_rightPlatform.IsActive())
            {
                CloseRightPlatform();
            }
            return _rightPlatform;
        }

        internal void InitializeLeftPlatform(SerialPort serialPort)
        {
            // Any previous plate on this side is closed first, so its port is released before the
            // new plate takes over.
            if (_leftPlatform != null)
            {
                _leftPlatform.Close();
            }
            _leftPlatform = new KFORCEPlate(serialPort, KFORCEPlate.Side.Left);
        }

        internal void InitializeRightPlatform(SerialPort serialPort)
        {
            if (_rightPlatform != null)
            {
                _rightPlatform.Close();
            }
            _rightPlatform = new KFORCEPlate(serialPort, KFORCEPlate.Side.Right);
        }

        internal void CloseLeftPlatform()
        {
            if (_leftPlatform != null)
            {
                _leftPlatform.Close();
                _leftPlatform = null;
            }
        }

        internal void CloseRightPlatform()
        {
            if (_rightPlatform != null)
            {
                _rightPlatform.Close();
                _rightPlatform = null;
            }
        }

        internal static void SendMessageToPort(SerialPort serialPort, StaticVRByteCode message)
        {
            SendMessageToPort(serialPort, (byte)message);
        }

        internal static void SendMessageToPort(SerialPort serialPort, byte message)
        {
            // Writes a single byte. When the port is null or closed, the message is silently
            // dropped.
            byte[] buffer = new byte[1] { message };
            if (serialPort != null && serialPort.IsOpen)
            {
                serialPort.Write(buffer, 0, 1);
            }
        }

        internal void GetCoPFromKFORCEPlates()
        {
            // The raw CoP uses unsmoothed per-plate values, and a missing plate contributes zero
            // CoP and zero weight to ComputeCoP.
            Vector2 leftRawCoP = _leftPlatform?.GetRawCoP() ?? Vector2.zero;
            float leftRawWeight = _leftPlatform?.GetRawWeight(PlatformWeightFlag.Total) ?? 0;
            Vector2 rightRawCoP = _rightPlatform?.GetRawCoP() ?? Vector2.zero;
            float rightRawWeight = _rightPlatform?.GetRawWeight(PlatformWeightFlag.Total) ?? 0;
            _rawCoP = _platformModelSettings.ComputeCoP(leftRawCoP, leftRawWeight, rightRawCoP, rightRawWeight);

            // The smoothed CoP repeats the computation with the plates' time-stamped CoP and the
            // weight getters; this is the value GetCoP returns.
            Vector2 leftSmoothedCoP = _leftPlatform?.GetCoP(DateTime.Now) ?? Vector2.zero;
            float leftSmoothedWeight = GetLeftPlatformWeight(PlatformWeightFlag.Total);
            Vector2 rightSmoothedCoP = _rightPlatform?.GetCoP(DateTime.Now) ?? Vector2.zero;
            float rightSmoothedWeight = GetRightPlatformWeight(PlatformWeightFlag.Total);
            _smoothedCoP = _platformModelSettings.ComputeCoP(leftSmoothedCoP, leftSmoothedWeight, rightSmoothedCoP, rightSmoothedWeight);

            if (_flexibleModeCoPAverage == null)
            {
                _flexibleModeCoPAverage = new TimeScaledAverage<Vector2>(500);
            }
            // Flexible-mode CoP averages the raw CoP, not the smoothed one, over
            // StaticVR_Manager's flexibleModeSmoothnessDuration.
            _flexibleModeCoPAverage.AddValue(_rawCoP);
            _flexibleModeCoP = _flexibleModeCoPAverage.GetLinearSmoothAvg(StaticVR_Manager.Instance.flexibleModeSmoothnessDuration);
        }

        internal bool IsDataFlow()
        {
            // Each failing side is logged separately before the combined check, so both problems
            // appear in one call.
            if (_leftPlatform == null)
            {
                Console.LogError("[StaticVR] Dataflow error", "Left platform NULL");
            }
            if (_leftPlatform != null && !_leftPlatform.IsDataFlow())
            {
                Console.LogError("[StaticVR] Dataflow error", "Left platform is inactive");
            }
            if (_rightPlatform == null)
            {
                Console.LogError("[StaticVR] Dataflow error", "Right platform NULL");
            }
            if (_rightPlatform != null && !_rightPlatform.IsDataFlow())
            {
                Console.LogError("[StaticVR] Dataflow error", "Right platform is inactive");
            }
            // True only when both plates exist and report data flow; the Running state treats
            // false as a lost connection.
            return (_leftPlatform?.IsDataFlow() ?? false) && (_rightPlatform?.IsDataFlow() ?? false);
        }

        #endregion

        #region State Machine Related
        public override void ForcedClosure()
        {
            // Stops the loop thread first, then clears the machine's state and closes both ports.
            if(_threadController != null && _threadController.IsRunning())
            {
                _threadController.StopThread();
            }
            _threadStateMachine.ForceState(null);
            CloseLeftPlatform();
            CloseRightPlatform();
        }

        public override bool QuitAllowed(bool silentMode = false)
        {
            // Exit is refused while the loop's state machine runs. When a shutdown is in progress,
            // the states move to the closure state, which ends with a Quit. Only once the machine
            // has stopped is the controller thread stopped and closure authorised.
            if (_threadStateMachine.IsRunning())
            {
                Console.Log("[StaticVR] Blocked closure", "Serial ports must be released", StaticVR_Manager.Verbose);
                return false;
            }
            if (_threadController != null && _threadController.IsRunning())
            {
                _threadController.StopThread();
            }
            Console.Log("[StaticVR] Authorized closure", "Serial ports released", StaticVR_Manager.Verbose);
            return true;
        }
        #endregion
    }
}
