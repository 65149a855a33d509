/*
 * Searches the serial ports for the two plates. On each Process tick, the available port names are
 * filtered against a suffix blacklist. For every port that no plate owns and that is not already
 * being probed, a ResearchThread is started. That thread opens the port, asks for the device name
 * and reads bytes until NameMatch decides. Its callbacks then hand a matching port to the device
 * as the left or right plate, or close the port. Once both plates have open ports, the state moves
 * to Running; exit, shutdown and the optional-usage timeout stop every probe.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace LorreNix.PlatformPackage
{
    public class StaticVRState_Research : StaticVRState
    {
        #region Data
        protected Stopwatch timer;
        /// <summary>
        /// Timeout in seconds. It only applies when StaticVR_Manager's usage is Optionnal, and
        /// subclasses may override it after Enter.
        /// </summary>
        protected float duration = 15;
        #endregion

        #region Private
        private List<ResearchThread> _threadsStarted = new List<ResearchThread>();
        /// <summary>
        /// Ports whose names end with one of these strings are never probed.
        /// </summary>
        private string[] blackList = new string[] { "COM1", "COM2", "COM8", "COM9" };
        #endregion


        #region Framework
        public override void Enter()
        {
            Console.Log("[StaticVR] Enter State_Research", "", StaticVR_Manager.Verbose);

            // Probes left over from an earlier visit are stopped, with their ports closed, before
            // the new search starts.
            CloseAllResearchThreads();
            duration = 15;
            timer = new Stopwatch();
            timer.Start();
            base.Enter();

            string[] possiblePortNames = GetPossiblePortNames(blackList);
            // This is only a warning; the state still waits, and Process rechecks the port list
            // every tick.
            if (possiblePortNames.Length<2)
            {
                Console.LogWarning("[StaticVR] Can't find enought device connected to the computer ("+possiblePortNames.Length+"/2)", "Waiting for connection...", StaticVR_Manager.Verbose);
            }
        }

        public override StateMachine.State Process()
        {
            if (StaticVR_Manager.IsShutdownInProgress())
            {
                return new StaticVRState_Closure();
            }
            // With any other usage value, the search never times out and keeps waiting for plates.
            if (StaticVR_Manager.Instance.usage == Usage.Optionnal)
            {
                if (timer.Elapsed.TotalSeconds > duration)
                {
                    Console.LogWarning("[StaticVR] Timeout", "Can't find the platforms.", StaticVR_Manager.Verbose);
                    return new StateMachine.Stop((int)State.Disconnected);
                }
            }
            ForcePlateDevice_KFORCEPlates device = ForcePlateDevice_KFORCEPlates.Current;
            // Both plates must be present with open ports; a single found plate keeps the search
            // going.
            if (device?.GetLeftPlatform()?.GetSerialPort()?.IsOpen == true && device?.GetRightPlatform()?.GetSerialPort()?.IsOpen == true)
            {
                return new StaticVRState_Running();
            }
            string[] possiblePortNames = GetPossiblePortNames(blackList);
            // Fewer than two candidate ports cannot host both plates, so no probe is started this
            // tick.
            if (possiblePortNames.Length < 2)
            {
                return base.Process();
            }

            foreach (string portName in possiblePortNames)
            {
                ResearchThread thread = _threadsStarted.Find(x => x != null && x.GetPortName() == portName);
                if (thread != null)
                {
                    try
                    {
                        // A probe that is past its 5-second limit, or whose thread has ended while
                        // still timing, is stopped and removed. The code then falls through and
                        // restarts a probe on the same port. A live probe is left alone.
                        if (thread.MustBeClosed())
                        {
                            thread.StopThread(true);
                            _threadsStarted.Remove(thread);
                        }
                        else
                        {
                            continue;
                        }
                    }
                    catch (Exception)
                    {
                        // If stopping the probe throws, the port is skipped until the next tick.
                        continue;
                    }
                }
                // Ports already held by a found plate are never probed again, so they are not
                // reopened while in use.
                if (device?.GetLeftPlatform()?.GetSerialPort()?.PortName == portName)
                {
                    continue;
                }
                if(device?.GetRightPlatform()?.GetSerialPort()?.PortName == portName)
                {
                    continue;
                }
                StartResearchThread(portName);
            }
            return base.Process();
        }

        private string[] GetPossiblePortNames(string[] blackList)
        {
            List<string> portNames = SerialPort.GetPortNames().ToList();
            // Iterating backwards keeps the indices valid while entries are removed.
            for (int i = portNames.Count - 1; i >= 0; i--)
            {
                // Suffix match: with the list above, COM8 is removed while COM3 stays. Find
                // returns null when no entry matches.
                if (blackList.ToList().Find(blackListedPortName => portNames[i].EndsWith(blackListedPortName)) != null)
                {
                    portNames.RemoveAt(i);
                }
            }
            return portNames.ToArray();
        }

        public override void Exit()
        {
            Console.Log("[StaticVR] Exit State_Research", "", StaticVR_Manager.Verbose);

            CloseAllResearchThreads();
            base.Exit();
        }

        public override int GetStateID()
        {
            return (int)State.Searching;
        }
        #endregion


        #region Thread
        internal void StartResearchThread(string portName)
        {
            ResearchThread thread = new ResearchThread(portName,
                CallbackLeftPlatformFound,
                CallbackRightPlatformFound,
                CallbackInvalidDevice);
            // The probe is recorded before it starts, so its own callbacks can find it by port
            // name and remove it.
            _threadsStarted.Add(thread);
            thread.Start();
        }

        internal void StopResearchThread(string portName, bool closeSerialPort)
        {
            StopResearchThread(_threadsStarted.Find(x => x != null && x.GetPortName() == portName), closeSerialPort);
        }

        internal void StopResearchThread(ResearchThread researchThread, bool closeSerialPort)
        {
            try
            {
                if (researchThread != null)
                {
                    researchThread.StopThread(closeSerialPort);
                    // Removal is by identity, so a null or unknown probe leaves the list
                    // unchanged.
                    if (_threadsStarted.Contains(researchThread))
                    {
                        _threadsStarted.Remove(researchThread);
                    }
                }
            }
            catch (Exception)
            {
                Debug.LogWarning("Unexpected exception on the port list removal : Port " + (researchThread == null ? "NUll" : researchThread.GetPortName()) + " !");
            }
        }


        public class ResearchThread
        {
            //Data
            public enum MatchCode
            {
                Invalid = -1,
                Searching = 0,
                LeftPlatformFound = 1,
                RightPlatformFound = 2
            }

            /// <summary>
            /// Times the probe for MustBeClosed; it runs from thread start until the search loop
            /// ends.
            /// </summary>
            public Stopwatch _stopwatch = new Stopwatch();

            private string _portName;
            private Thread _thread;
            private string _receivedName;
            private SerialPort _serialPort;
            private Action<SerialPort> _callbackLeftPlatformFound;
            private Action<SerialPort> _callbackRightPlatformFound;
            private Action<SerialPort, string> _callbackInvalidDevice;

            public ResearchThread(string portName, Action<SerialPort> callbackLeftPlatformFound, Action<SerialPort> callbackRightPlatformFound, Action<SerialPort, string> callbackInvalidDevice)
            {
                _portName = portName;
                _receivedName = "";
                _callbackLeftPlatformFound = callbackLeftPlatformFound;
                _callbackRightPlatformFound = callbackRightPlatformFound;
                _callbackInvalidDevice = callbackInvalidDevice;
            }
            public void Start()
            {
                _thread = new Thread(Thread);
                _thread.Start();
            }

            private void Thread()
            {
                _stopwatch.Start();
                MatchCode matchingState = MatchCode.Searching;
                Console.Log("[StaticVR] Research thread started on port " + _portName, "", StaticVR_Manager.Verbose);
                try
                {
                    _serialPort = new SerialPort(_portName);
                    // Fixed serial settings: 9600 baud, 8 data bits, no parity, one stop bit, and
                    // 2-second read and write timeouts. With these settings, a silent device makes
                    // ReadByte throw TimeoutException.
                    _serialPort.BaudRate = 9600;
                    _serialPort.Parity = Parity.None;
                    _serialPort.DataBits = 8;
                    _serialPort.StopBits = StopBits.One;
                    _serialPort.ReadTimeout = 2000;
                    _serialPort.WriteTimeout = 2000;
                    _serialPort.Open();
                    _serialPort.DiscardInBuffer();
                    _serialPort.DiscardOutBuffer();
                    // Data flow is stopped and leftover input is drained, so the name reply is not
                    // mixed with streaming data.
                    ForcePlateDevice_KFORCEPlates.SendMessageToPort(_serialPort, StaticVRByteCode.STOP_DATAFLOW);
                    System.Threading.Thread.Sleep(10);
                    _serialPort.ReadExisting();


                    ForcePlateDevice_KFORCEPlates.SendMessageToPort(_serialPort, StaticVRByteCode.GET_NAME);
                    _receivedName = "";
                    // Reads one byte per iteration and re-evaluates NameMatch after each one, so
                    // the loop stops as soon as the text matches a name or diverges from both.
                    while ((matchingState = NameMatch()) == MatchCode.Searching)
                    {
                        _receivedName += (char)_serialPort.ReadByte();

                        if (MustBeClosed())
                        {
                            // The 5-second overall limit in MustBeClosed ends a device that
                            // answers too slowly byte by byte.
                            throw new TimeoutException();
                        }
                    }
                }
                catch (ThreadAbortException)
                {
                    // Every failure path clears _thread before invoking the callback, so a
                    // StopThread call made from the callback does not abort this running thread.
                    Console.Log("[StaticVR] Research thread exception on port " + _portName, "Abort !", StaticVR_Manager.Verbose);
                    _thread = null;
                    _callbackInvalidDevice(_serialPort, _portName);
                    return;
                }
                catch (TimeoutException)
                {
                    Console.Log("[StaticVR] Research thread exception on port " + _portName, "Timeout !", StaticVR_Manager.Verbose);
                    _thread = null;
                    _callbackInvalidDevice(_serialPort, _portName);
                    return;
                }
                catch (Exception e)
                {
                    Console.LogException("[StaticVR] Research thread handle an unexpected exception on port " + _portName, e, StaticVR_Manager.Verbose);
                    _thread = null;
                    _callbackInvalidDevice(_serialPort, _portName);
                    return;
                }
                // Searching is over: the main thread must not take the port for a dead search and close it.
                _stopwatch.Stop();
                _thread = null;
                // The callbacks run on this research thread, not on the device loop's thread.
                switch (matchingState)
                {
                    case MatchCode.LeftPlatformFound:
                        Console.Log("[StaticVR] Research thread ends on port " + _portName, "Left platform found !", StaticVR_Manager.Verbose, Color.green);
                        _callbackLeftPlatformFound(_serialPort);
                        break;
                    case MatchCode.RightPlatformFound:
                        Console.Log("[StaticVR] Research thread ends on port " + _portName, "Right platfrom found !", StaticVR_Manager.Verbose, Color.green);
                        _callbackRightPlatformFound(_serialPort);
                        break;
                    default:
                        Console.Log("[StaticVR] Research thread ends on port " + _portName, "Invalid device (name missmatch: \"" + _receivedName + "\")", StaticVR_Manager.Verbose);
                        _callbackInvalidDevice(_serialPort, _portName);
                        break;
                }
            }

            /// <summary>
            /// Worked example: "KFORCE" is a substring of a plate name and keeps Searching, and
            /// "KFORCEPlateR" returns RightPlatformFound. A leading stray byte makes the text a
            /// substring of neither name, so the result is Invalid.
            /// </summary>
            public MatchCode NameMatch()
            {
                if (_receivedName.Length > 50)
                {
                    return MatchCode.Invalid;
                }
                if (_receivedName.Contains(ForcePlateDevice_KFORCEPlates.KFORCEPlateL))
                {
                    return MatchCode.LeftPlatformFound;
                }
                if (_receivedName.Contains(ForcePlateDevice_KFORCEPlates.KFORCEPlateR))
                {
                    return MatchCode.RightPlatformFound;
                }
                if (ForcePlateDevice_KFORCEPlates.KFORCEPlateL.Contains(_receivedName) || ForcePlateDevice_KFORCEPlates.KFORCEPlateR.Contains(_receivedName))
                {
                    return MatchCode.Searching;
                }

                return MatchCode.Invalid;
            }

            public string GetPortName()
            {
                return _portName;
            }

            public void StopThread(bool closeSerialPort)
            {
                // With closeSerialPort false, the port stays open for the plate that took it over.
                if (closeSerialPort)
                {
                    if (_serialPort != null && _serialPort.IsOpen)
                    {
                        _serialPort.Close();
                    }
                    _serialPort = null;
                }
                // On the probe thread, Abort surfaces as ThreadAbortException, which the
                // invalid-device path handles.
                if (_thread != null)
                {
                    _thread.Abort();
                }
                _thread = null;
            }

            public bool MustBeClosed()
            {
                // Only a probe that is still timing can be due for closure. It returns true after
                // 5 seconds, or once its thread reference is cleared or dead. A finished search
                // stops the stopwatch, so this returns false.
                if (_stopwatch.IsRunning)
                {
                    return _stopwatch.Elapsed.TotalSeconds > 5 || _thread == null || !_thread.IsAlive;
                }
                return false;
            }
        }


        internal void CallbackInvalidDevice(SerialPort serialPort, string portName)
        {
            // Closes the port here and again through StopResearchThread, which also drops the
            // probe from the list.
            if (serialPort != null && serialPort.IsOpen)
            {
                serialPort.Close();
            }
            StopResearchThread(portName, true);
        }

        internal void CallbackLeftPlatformFound(SerialPort serialPort)
        {            
            // The device takes ownership of the open port, and the probe is stopped without
            // closing it.
            ForcePlateDevice_KFORCEPlates.Current.InitializeLeftPlatform(serialPort);
            StopResearchThread(serialPort.PortName, false);
        }

        internal void CallbackRightPlatformFound(SerialPort serialPort)
        {
            ForcePlateDevice_KFORCEPlates.Current.InitializeRightPlatform(serialPort);
            StopResearchThread(serialPort.PortName, false);
        }

        internal void CloseAllResearchThreads()
        {
            // Each probe is stopped with its port closed. A probe that throws is ignored, so the
            // rest are still stopped before the list is cleared.
            for (int i = _threadsStarted.Count - 1; i >= 0; i--)
            {
                try
                {
                    if (_threadsStarted[i] != null)
                    {
                        _threadsStarted[i].StopThread(true);
                    }
                }
                catch (Exception)
                {

                }
            }
            _threadsStarted.Clear();
        }
        #endregion
    }
}
