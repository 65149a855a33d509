/*
 * Controls a four-cylinder platform over a serial port by writing fixed-length hexadecimal frames.
 * Activate starts a worker thread that runs a state machine beginning in MotionVRState_Research;
 * those states open the port, send speed and position frames through the methods here, and close
 * the port again. Position frames come from pitch, roll and heave: GetCylinderSize turns them into
 * four cylinder heights, which are scaled to 16-bit values, clamped, split into byte pairs and
 * followed by a CRC-16 and two trailing bytes. Every frame goes through
 * SendHexToMotionVRSerialPort, which converts the hex strings to bytes and writes them to
 * _serialPort.
 */
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using System.Linq;

namespace LorreNix.PlatformPackage
{
    public class DynamicPlatformDevice_MotionVR : DynamicPlatformDevice_Base
    {
        /* ---------------------------------------------------------------------------------------------------- */
        #region MotionVR global variables
        protected ThreadController _threadController;
        /// <summary>
        /// Null whenever no port is open: CloseSerialPort always resets it, and OpenSerialPort
        /// replaces it with a new instance.
        /// </summary>
        protected SerialPort _serialPort;

        #endregion
        /* ---------------------------------------------------------------------------------------------------- */

        public static DynamicPlatformDevice_MotionVR Current
        {
            get
            {
                // Null when the active device is another platform type; the state classes
                // dereference it without a check.
                return MotionVR_Manager.CurrentDynamicPlatformDevice as DynamicPlatformDevice_MotionVR;
            }
        }

        /* MONOBEHAVIOR ************************************************************************************************ */
        #region MonoBehaviors start & update
        /// <summary>
        /// MonoBehaviours init method.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Cleared so that Activate creates the controller on first use.
            _threadController = null;
        }
        #endregion
        /* ************************************************************************************************************* */

        /* THREADS ***************************************************************************************************** */
        #region Thread methods
        protected virtual void Thread()
        {
            // A Disabled usage ends the thread before any state machine is created.
            if(MotionVR_Manager.Instance.usage == Usage.Disabled)
            {
                return;
            }
            Console.Log("[MotionVR] Thread started !", "", MotionVR_Manager.Verbose);
            _threadStateMachine = new StateMachine(new MotionVRState_Research());
            Stopwatch watch = new Stopwatch();
            watch.Start();
            while (_threadStateMachine.IsRunning())
            {
                _threadStateMachine.Process();
                // Same pacing as the other device: the thread sleeps for the rest of an 11.111 ms
                // period, giving at most about 90 iterations per second; a Process longer than the
                // period gets no sleep.
                if (watch.ElapsedMilliseconds < 11.111111f)
                    System.Threading.Thread.Sleep(Mathf.RoundToInt(11.111111f - watch.ElapsedMilliseconds));
                watch.Restart();//We don't need to stop and start watch, Restart() do it;
            }
        }
        #endregion
        /* ************************************************************************************************************* */

        /* MOTIONVR ************************************************************************************************ */
        #region MotionVR public functions
        public override void Activate()
        {
            Console.Log("[MotionVR] Activate device", "MotionVR", MotionVR_Manager.Verbose);
            if (_threadController == null)
            {
                // The controller is created once; later calls only restart the thread if it is not
                // running.
                _threadController = ThreadController.Instantiate(transform, "MotionVR_ThreadController");
            }
            if (!_threadController.IsRunning())
            {
                _threadController.StartThread(Thread);
            }
        }

        public override State GetState()
        {
            return base.GetState();
        }

        internal void SendCurrentDataToMotionVR()
        {
            SendDataToMotionVR(MotionVR_Manager.GetLogicalModifierToSend());
        }

        internal void SendInitToMotionVR(float speedCoefficient)
        {
            // The speed coefficient is scaled to 0..0xFFFF and written as four hex digits, split
            // into a high and a low byte. For example, 0.02 gives 0.02 * 65535 = 1310.7, rounded
            // to 1311 = "051F", sent as "05" then "1F". Values above 1 clamp to "FFFF" and
            // negatives to "0000".
            string speedHex = Mathf.RoundToInt(Mathf.Clamp(speedCoefficient * 0xFFFF, 0x0, 0xFFFF)).ToString("X4");
            List<string> listHex = new List<string>
            {
                "AA",
                "01",
                "04",
                speedHex.Substring(0, 2),
                speedHex.Substring(2, 2),
                "00",
                "00",
                "00",
                "00",
                "00",
            };

            // The CRC covers the ten bytes above and is appended high byte first, followed by the
            // two closing bytes, for a 14-byte frame.
            string crc = Get_CRC_16_CCITT_XMODEM(string.Join(" ", listHex));
            listHex.Add(crc.Substring(0, 2));
            listHex.Add(crc.Substring(2, 2));
            listHex.Add("55");
            listHex.Add("00");
            try
            {
                SendHexToMotionVRSerialPort(listHex.ToArray());
                Console.Log("[MotionVR] Initialized with speed : " + speedCoefficient, "", MotionVR_Manager.Verbose);
            }
            catch (Exception ex)
            {
                Console.LogException("[MotionVR] Initialization exception", ex);
                // The exception is logged and rethrown wrapped, so callers see a
                // CommunicationException carrying the original message.
                throw new CommunicationException("Can't send initialisation string (" + ex.Message + ")");
            }
        }

        internal void SendDataToMotionVR(LogicalModifiers modifiers)
        {
            // Heave is limited below to -1 and above to the manager's maximal heave factor before
            // the geometry is computed; pitch and roll pass unclamped, and GetCylinderSize bounds
            // the resulting heights.
            modifiers.Heave = Mathf.Clamp(modifiers.Heave, -1, MotionVR_Manager.GetMaximalHeaveFactor());
            float[] cylindersHeight = new float[4];
            // Row 0 is the pitch sign and row 1 the roll sign for each cylinder: under pitch,
            // cylinders 0 and 1 move opposite to 2 and 3; under roll, cylinders 0 and 3 move
            // opposite to 1 and 2.
            float[,] cylindersSigns = new float[2, 4]
            {
                { -1f, -1f, 1f, 1f},
                { -1f, 1f, 1f, -1f }
            };
            for (int i = 0; i < 4; i++)
            {
                cylindersHeight[i] = GetCylinderSize(modifiers, cylindersSigns[0, i], cylindersSigns[1, i]);
            }
            int[] logicalValues = new int[4];
            for (int i = 0; i < 4; i++)
            {
                // A height in [0.05, 0.2] is scaled so that 0.2 maps to 0xFFFF. The neutral height
                // 0.125 gives 0.625 * 65535 = 40959.375, rounded to 40959 = 0x9FFF, and the
                // minimum 0.05 gives 16384.
                logicalValues[i] = Mathf.RoundToInt(cylindersHeight[i] / 0.2f * 0xFFFF);
            }
            string[] hexValues = new string[4];
            for (int i = 0; i < 4; i++)
            {
                // The clamp range 0x200 to 0xFBFF is 512 to 64511. Since heights here are at least
                // 0.05, values start at 16384, so only the upper limit can take effect; X4 yields
                // four uppercase digits for the byte split below.
                hexValues[i] = Mathf.Clamp(logicalValues[i], 0x200, 0xFBFF).ToString("X4");
            }
            List<string> listHex = new List<string>
            {
                "AA",
                "02"
            };
            // Each cylinder contributes two bytes, high first, giving a 10-byte body before the
            // CRC.
            for (int i = 0; i < 4; i++)
            {
                listHex.Add(hexValues[i].Substring(0, 2));
                listHex.Add(hexValues[i].Substring(2, 2));
            }
            string crc = Get_CRC_16_CCITT_XMODEM(string.Join(" ", listHex));
            listHex.Add(crc.Substring(0, 2));
            listHex.Add(crc.Substring(2, 2));
            listHex.Add("55");
            listHex.Add("00");
            try
            {
                // The modifiers are recorded as sent only when a port existed and the write
                // completed; a null port returns false and records nothing.
                if (SendHexToMotionVRSerialPort(listHex.ToArray()))
                    MotionVR_Manager.SetSentLogicalModifiers(modifiers);
            }
            catch (Exception ex)
            {
                throw new CommunicationException("Can't send data string (" + ex.Message + ")");
            }
        }

        /// <summary>
        /// Builds the same frame layout and clamp as SendDataToMotionVR from caller-supplied
        /// cylinder values, without recording anything in the manager. The array needs at least
        /// four entries; zeros become 0x200, sent as "02" "00".
        /// </summary>
        internal void SendRawDataToMotionVR(int[] cylinderLogicalValues)
        {
            string[] hexValues = new string[4];
            for (int i = 0; i < 4; i++)
            {
                hexValues[i] = Mathf.Clamp(cylinderLogicalValues[i], 0x200, 0xFBFF).ToString("X4");
            }
            List<string> listHex = new List<string>
            {
                "AA",
                "02"
            };
            for (int i = 0; i < 4; i++)
            {
                listHex.Add(hexValues[i].Substring(0, 2));
                listHex.Add(hexValues[i].Substring(2, 2));
            }
            string crc = Get_CRC_16_CCITT_XMODEM(string.Join(" ", listHex));
            listHex.Add(crc.Substring(0, 2));
            listHex.Add(crc.Substring(2, 2));
            listHex.Add("55");
            listHex.Add("00");
            try
            {
                SendHexToMotionVRSerialPort(listHex.ToArray());
            }
            catch (Exception ex)
            {
                throw new CommunicationException("Can't send data string (" + ex.Message + ")");
            }
        }

        /// <summary>
        /// Returns false without writing when no port exists. Any exception from conversion or the
        /// write is logged and rethrown as CommunicationException, so false only ever means a null
        /// port.
        /// </summary>
        internal bool SendHexToMotionVRSerialPort(string[] hexCommandArray)
        {
            bool success;
            try
            {
                if (_serialPort == null)
                {
                    Console.LogError("Trying to send a message to a null serial port !", "Ready : " + IsSerialPortReady());
                    success = false;
                }
                else
                {
                    byte[] serialCommandArray = GetBytesFromHex(hexCommandArray);
                    _serialPort.Write(serialCommandArray, 0, serialCommandArray.Length);
                    success = true;
                }
            }
            catch (Exception ex)
            {
                Console.LogException("[MotionVR] Can't send hex message to the serial port.", ex);
                throw new CommunicationException("[MotionVR] Can't send message : " + ex.Message);
            }
            return success;
        }

        internal float GetCylinderSize(LogicalModifiers modifiers, float signPitch, float signRoll)
        {
            // Each arm is sized so that a full-scale input moves its term by exactly 0.075: with
            // Pitch = 1 the pitch term is sign * 0.15 / 2. So from the base height 0.125, pitch 1
            // alone gives 0.2 for sign +1 and 0.05 for sign -1, the two ends of the clamp. Heave
            // adds Heave * MaxHeaveAmplitude / 2 directly.
            float pitchArm = 0.15f / Mathf.Tan(MaxPitchAmplitude / 2 * Mathf.Deg2Rad);
            float rollArm = 0.15f / Mathf.Tan(MaxRollAmplitude / 2 * Mathf.Deg2Rad);
            return Mathf.Clamp(0.125f +
                        signPitch * pitchArm * Mathf.Tan(MaxPitchAmplitude / 2 * modifiers.Pitch * Mathf.Deg2Rad) / 2f +
                        signRoll * rollArm * Mathf.Tan(MaxRollAmplitude / 2 * modifiers.Roll * Mathf.Deg2Rad) / 2f +
                        modifiers.Heave * MaxHeaveAmplitude / 2f,
                        0.05f,
                        0.2f);
        }

        /// <summary>
        /// Each string must be a hex number from 00 to FF; Convert.ToByte throws on anything else,
        /// and the caller wraps that in a CommunicationException.
        /// </summary>
        internal static byte[] GetBytesFromHex(string[] hex)
        {
            byte[] hexByteArray = new byte[hex.Length];

            for (int i = 0; i < hex.Length; i++)
            {
                hexByteArray[i] = Convert.ToByte(hex[i], 16);
            }
            return hexByteArray;
        }

        internal static string Get_CRC_16_CCITT_XMODEM(string hexaString)
        {
            // Spaces are removed and the remaining digits are read two at a time, so the input
            // must contain an even number of hex digits; an odd count makes Substring throw on the
            // last pair.
            hexaString = hexaString.Replace(" ", "");
            IEnumerable<byte> bytes = Enumerable.Range(0, hexaString.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(hexaString.Substring(x, 2), 16)).ToArray();
            // Uses polynomial 0x1021 with initial value 0 and no reflection, as in CRC-16/XMODEM;
            // the 256-entry table is rebuilt on every call.
            ushort polynomial = 0x1021, crc, tableValue;    
            ushort[] crcCalculationTable = new ushort[256];
            for (int i = 0; i < crcCalculationTable.Length; i++)
            {
                crc = 0;
                // Each table entry is the CRC register after shifting byte i through eight steps,
                // XOR-ing in the polynomial whenever the top bit of register XOR data is set.
                tableValue = (ushort)(i << 8);
                for (int j = 0; j < 8; j++)
                {
                    if (((crc ^ tableValue) & 0x8000) != 0)
                    {
                        crc = (ushort)(crc << 1 ^ polynomial);
                    }
                    else
                    {
                        crc <<= 1;
                    }
                    tableValue <<= 1;
                }
                crcCalculationTable[i] = crc;
            }
            ushort output = 0;
            foreach (byte currentByte in bytes)
            {
                // Table-driven update: the high byte of the register combined with the next data
                // byte selects the entry, which is XOR-ed with the register shifted left by 8 and
                // truncated to 16 bits by the cast.
                output = (ushort)(output << 8 ^ crcCalculationTable[(output >> 8) ^ (0xff & currentByte)]);
            }
            // Four uppercase hex digits, which callers split into high and low bytes.
            return output.ToString("X4");
        }

        internal void OpenSerialPort(int index)
        {
            // Returns without touching the current port if no listed name contains "COM" plus the
            // index; because this is a substring test, index 1 would also accept a port named
            // COM12.
            if (SerialPort.GetPortNames().ToList().Find(x => x.Contains("COM" + index)) == null) return;
            try
            {
                CloseSerialPort();
                Console.Log("[MotionVR] Try to open serial port : " + index, "", MotionVR_Manager.Verbose);
                // The \\.\ device-namespace prefix becomes part of the name passed to SerialPort.
                string port = "\\\\.\\COM" + index;
                _serialPort = new SerialPort(port);
                // Line settings: 19200 baud, 8 data bits, no parity, two stop bits and no
                // handshake, with RTS and DTR raised.
                _serialPort.BaudRate = 19200;
                _serialPort.DataBits = 8;
                _serialPort.Parity = Parity.None;
                _serialPort.StopBits = StopBits.Two;
                _serialPort.RtsEnable = true;
                _serialPort.Handshake = Handshake.None;
                _serialPort.DtrEnable = true;
                _serialPort.Open();
                Console.Log("[MotionVR] Serial port " + port + " opened !", "", MotionVR_Manager.Verbose);
            }
            catch(Exception ex)
            {
                Console.LogException("[MotionVR] Catched exception on port openning", ex);
                // On failure the port is closed again, so _serialPort ends up null and
                // IsSerialPortReady stays false.
                CloseSerialPort();
            }
        }

        internal SerialPort GetSerialPort()
        {
            return _serialPort;
        }

        internal bool IsSerialPortReady()
        {
            return _serialPort != null && _serialPort.IsOpen;
        }

        internal void CloseSerialPort()
        {
            Console.Log("[MotionVR] Want to close serial port", "", MotionVR_Manager.Verbose);
            if (IsSerialPortReady())
            {
                _serialPort.Close();
            }
            else Console.Log("[MotionVR] Erreur SerialPort already closed", "", MotionVR_Manager.Verbose);
            // The field is nulled even when the port was not open, so a later send logs the
            // null-port error and returns false.
            _serialPort = null;
            Console.Log("[MotionVR] SerialPort closed", "", MotionVR_Manager.Verbose);
        }

        public override void ForcedClosure()
        {
            if (_threadController != null)
                if (_threadController.IsRunning())
                    _threadController.StopThread();
            // After the thread stop is requested, the state machine is forced to a null state and
            // the port is closed directly, without the frames the closure state sends.
            _threadStateMachine.ForceState(null);

            CloseSerialPort();
        }

        public override bool QuitAllowed(bool silentMode = false)
        {
            // An emergency stop allows quitting at once through ForcedClosure.
            if (MotionVR_Manager.IsEmergencyStop()) //Bypass home method
            {
                if (!silentMode) Console.Log("[MotionVR] Authorized closure", "Emergency stop", MotionVR_Manager.Verbose);
                ForcedClosure();
                return true;
            }
            else if (_threadStateMachine.IsRunning() && MotionVR_Manager.IsFound())
            {
                // Quitting is blocked while the state machine runs and the platform is found, so
                // the closure state can send its frames first.
                if (!silentMode) Console.Log("[MotionVR] Blocked closure", "Homing needed", MotionVR_Manager.Verbose);
                return false;
            }
            // After the state machine stops, or with no platform found, the thread is stopped and
            // quitting is allowed.
            if (_threadController != null)
                if (_threadController.IsRunning())
                    _threadController.StopThread();
            if (!silentMode) Console.Log("[MotionVR] Authorized closure", "Homing ended", MotionVR_Manager.Verbose);
            return true;
        }
        #endregion
    }
}
