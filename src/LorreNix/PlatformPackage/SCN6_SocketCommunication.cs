using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Debug = UnityEngine.Debug;

// Namespace LorreNix.PlatformPackage. Contains all the classes for use SCN6 forceplate.
namespace LorreNix.PlatformPackage
{
    /// <summary>
    /// Class giving communication with the SCN6 server, for launching it, send some orders (like move to a specific speed) and receive OK or NotOK result.
    /// </summary>
    public class SCN6_SocketCommunication
    {
        #region Fields.
        /// <summary>
        /// Start port, by default 20000.
        /// </summary>
        private ushort _startPort = 20000;

        /// <summary>
        /// Value setting if use StreamingAssets or not, by default true.
        /// </summary>
        private bool _useStreamingAssets = true;

        /// <summary>
        /// Relative path of "SCN6_server.exe". Can be change to determine relative path to exe.
        /// </summary>
        private string _scn6ServerPath = @"PlatformsPackage\Devices\SCN6\bin\SCN6_server.exe";

        /// <summary>
        /// Path of log created by SCN6_server.
        /// </summary>
        private static string _outputFilePath = "scn6_server.log";

        /// <summary>
        /// Queue containing a queue of all the messages that came from the SCN6 server.
        /// </summary>
        private Queue<string> _pendingReceivedMessages = new Queue<string>();

        /// <summary>
        /// The semaphore that locks SendData from other function.
        /// </summary>
        private SemaphoreSlim _sendSemaphore = new SemaphoreSlim(0, 1);
        #endregion

        #region Getters.
        /// <summary>
        /// State of the SCN6.
        /// </summary>
        public State State { get => _state; }

        /// <summary>
        /// Is true if a failure happened, used in StaticVR_Manager.
        /// </summary>
        public bool FailureHappened { get => _failureHappened; }
        #endregion

        #region Properties.
        /// <summary>
        /// ReceiveTimeout used in socket, by default 10 seconds.
        /// </summary>
        public uint ReceiveTimeout { get; set; } = 10000;

        /// <summary>
        /// SendTimeout used in socket, by default 1 second.
        /// </summary>
        public uint SendTimeout { get; set; } = 1000;
        #endregion

        #region Constructor.
        /// <summary>
        /// Constructor for SCN6_SocketCommunication, it must not be disposed during scene, if it is, <see cref="StaticVR_Manager"/> will not work anymore and <see cref="State"/> will stay Disabled.
        /// </summary>
        public SCN6_SocketCommunication()
        {
            _sendSemaphore.Release();
        }
        #endregion

        /// <summary>
        /// Enum giving Message Type for sending orders to SCN6. It includes the Open and Close command.
        /// </summary>
        public enum MessageType
        {
            InitSCN6, OpenSCN6, CloseSCN6, MoveSCN6, MoveBlockingSCN6, StopMoveSCN6, HomingMoveSCN6, SetSpeedSCN6, SetAccelSCN6, CloseServer
        }

        #region Enums.
        /// <summary>
        /// Enum for status, used in SendData for verifying if everything is going ok or not.
        /// </summary>
        private enum Status
        {
            Sending, WaitingOK, WaitingResult, ResultDone, ResultFailed
        }
        #endregion

        /// <summary>
        /// Variable for showing logs to console, in C# console on C++ process or in standard Unity console
        /// </summary>
        public bool verbose = false;

        /// <summary>
        /// Socket generated at server connection by ConnectServer.
        /// </summary>
        private Socket _socket = null;

        /// <summary>
        /// State linked to this port communication, <see cref="State"/> for further informations about States.
        /// </summary>
        private State _state = State.Disconnected;

        /// <summary>
        /// Size of a message, by default 128.
        /// </summary>
        private const int _messageSize = 128;

        /// <summary>
        /// If true, means that a failure has happened.
        /// By setting to false, we test if socket have been discarded (raising exception) during receive loop.
        /// </summary>
        private bool _failureHappened = false;

        /// <summary>
        /// Is true when Close has been called, so that pending sends are dropped.
        /// </summary>
        private bool _cancelAllPendingTasks = false;

        /// <summary>
        /// Store the last message sent to the SCN6 server.
        /// </summary>
        private MessageType? _lastOrder = null;

        /// <summary>
        /// Store the last return of a call to SendData.
        /// </summary>
        private bool _lastDataReturn;

        /// <summary>
        /// Initialize process of communication. It will read StreamingAssets (or not) processPath, launch the process and create the socket.
        /// </summary>
        /// <seealso cref="State"/>
        /// <param name="comPort">COM port for connection (see SCN6 immediate output to verify what port is correct). </param>
        /// <returns>Return a string with error that can come from INIT command.</returns>
        public async Task<string> Initialize(ushort comPort)
        {
            _cancelAllPendingTasks = false;
            _state = State.Disconnected;
            _failureHappened = false;

            // Connect the server and verify that the server is running.
            // Test if socket is not already initialized and don't have to be reinitialized
            if(_socket == null)
            {
                string connectResult = await ConnectServer();
                // If returned string has length at 0, we can assume that everything runs smoothly.
                // Otherwise, it lauches an error and return from the function.
                if (connectResult != "")
                {
                    return connectResult;
                }
            }

            // Set port in SCN6 entrance and initialize the SCN6, verifying with Handshake.
            _state = State.Initialization;

            if (!await SendData(MessageType.InitSCN6, string.Format("COM{0}", comPort), false, true))
            {
                _state = State.Searching;
                return "Can't initialize server, see more in \"" + _outputFilePath + " \" file.";
            }

            // Set the state to running, which mean that we can send order to SCN6.
            _state = State.Running;

            return "";
        }

        /// <summary>
        /// Close the socket communication with the SCN6 server.
        /// </summary>
        /// <returns>Returned string contains the return of every call to CloseSCN6 and CloseServer.</returns>
        public async Task<string> Close(bool emergency = false)
        {
            string returnString = "";
            _cancelAllPendingTasks = true;

            // Make sure that no task are waiting for SendData.
            await Task.Delay(10);

            Debug.Log($"Close(emergency: ${emergency})");

            if (emergency)
            {
                bool stopResult = await SendData(MessageType.StopMoveSCN6, "", true);
                if (!stopResult) returnString += "Can't stop move.";
                Debug.Log($"StopMove() => {stopResult}");                
            }
            else
            {
                // Ne pas mettre à 0 directement pour éviter le problème du BIODEX à l'arrêt.
                bool speedReturn = await SendData(MessageType.SetSpeedSCN6, 250.ToString(), true);
                if (!speedReturn) returnString += "Can't perform speed change to return to middle.";

                // Chiffre à modifier si on utilise un autre réducteur de vitesse
                bool returnToCenterMove = await SendData(MessageType.MoveBlockingSCN6, (-3500).ToString(), true);
                if (!returnToCenterMove) returnString += "Can't perform placing surge to middle.";
                Debug.Log($"MoveBlocking(-5000) => {returnToCenterMove}");         
            }

            bool closeResult = await SendData(MessageType.CloseServer, "", true);
            Debug.Log($"CloseServer() => {closeResult}");
            if (!closeResult) returnString += (returnString.Length > 0 ? "\n" : "") + "Can't close server.";
            
            // Can't have try except because Socket.Close() can fail.
            await Task.Run(() => {
                _socket?.Close();
            });
            _socket = null;

            return returnString;
        }

        /// <summary>
        /// Function for sending data through socket. This function is used in a small PenPal way (send / waiting OK / waiting rest)
        /// </summary>
        /// <seealso cref="MessageType"/>
        /// <param name="messageType">Corresponds to SCN6 orders used in the server class. Contains all the possible SCN6 orders.</param>
        /// <param name="additional">Additional numeral value (as a string), for commands like "SET_SPEED_SCN6 xxx" or "MOVE_SCN6 xxx". By default, additional value is empty (used for OPEN and CLOSE commands).</param>
        /// <returns>Return if sending succeed or not. Don't handle if server have been closed (it happens with exception, already catched).</returns>
        public async Task<bool> SendData(MessageType messageType, string additional = "", bool force = false, bool preventRepeat = false)
        {
            if (!force)
            {
                // Prevent the last order to be repeated and used the last value
                if (preventRepeat && _lastOrder == messageType && _lastDataReturn) return _lastDataReturn;

                // While there is a packet waiting to be sent.
                await _sendSemaphore.WaitAsync();

                // Prevent unneeded async tasks to send unneeded messages when Close is called
                if (_cancelAllPendingTasks) { _sendSemaphore.Release(); return false; }
            }
            _lastOrder = messageType;

            string data;
            switch (messageType)
            {
                case MessageType.InitSCN6:
                    data = "INIT_SCN6 " + additional;
                    break;
                case MessageType.OpenSCN6:
                    data = "OPEN_SCN6";
                    break;
                case MessageType.CloseSCN6:
                    data = "CLOSE_SCN6";
                    break;
                case MessageType.MoveSCN6:
                    data = "MOVE_SCN6 " + additional;
                    break;
                case MessageType.MoveBlockingSCN6:
                    data = "MOVE_BLOCKING_SCN6 " + additional;
                    break;
                case MessageType.StopMoveSCN6:
                    data = "STOP_MOVE_SCN6";
                    break;
                case MessageType.HomingMoveSCN6:
                    data = "HOMING_MOVE_SCN6";
                    break;
                case MessageType.SetSpeedSCN6:
                    data = "SET_SPEED_SCN6 " + additional;
                    break;
                case MessageType.SetAccelSCN6:
                    data = "SET_ACCEL_SCN6 " + additional;
                    break;
                case MessageType.CloseServer:
                    data = "CLOSE_SERVER";
                    break;
                default:
                    throw new KeyNotFoundException();
            }
            bool result = await SendDataAndVerify(data);
            if (!result)
            {
                if(verbose)
                    Debug.Log($"Failure for sending data {messageType}.");

                _failureHappened = true;
            }
            if (!force)
            {
                _sendSemaphore.Release();
            }
            _lastDataReturn = result;

            return result;
        }

        #region Speed conversion
        /// <summary>
        /// Convert speed value to speed value for use with SCN6. Speed value is between 0 and 7500.
        /// </summary>
        /// <param name="speed">Speed value.</param>
        /// <returns>SCN6 value, between 0 and 7500.</returns>
        public static int SpeedToSCN6Speed(float speed)
        {
            // Max speed to SCN6 speed is 37500
            // STATIC VR : 0.2 = 7500
            return Mathf.Clamp(Mathf.RoundToInt(speed * 37500f), 0, 7500);
        }
        #endregion

        #region Logs.
        /// <summary>
        /// Reset logs created by the SCN6 server. Remove the "scn6_server.log" if existing.
        /// </summary>
        public static void ResetLogs()
        {
            if (File.Exists(_outputFilePath)) File.Delete(_outputFilePath);
        }
        #endregion

        #region Client functions.
        /// <summary>
        /// Code inspired from https://docs.microsoft.com/fr-fr/dotnet/framework/network-programming/using-flow-control-for-clients
        /// </summary>
        /// <param name="server">Server IP (here "127.0.0.1", by default)</param>
        /// <param name="port">Server port</param>
        /// <returns></returns>
        private static Socket ConnectSocket(string server, int port)
        {
            Socket s = null;
            IPAddress[] hostEntry = Dns.GetHostAddresses(server);

            foreach (IPAddress address in hostEntry)
            {
                // Try connecting to the specified endpoint (address and port)
                IPEndPoint endpoint = new IPEndPoint(address, port);
                Socket tempSocket =
                    new Socket(endpoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

                try
                {
                    tempSocket.Connect(endpoint);
                }
                catch (Exception) { }

                if (tempSocket.Connected)
                {
                    // Connect successful, dont try other endpoints
                    s = tempSocket;
                    break;
                }
                tempSocket.Close();
            }

            return s;
        }
        #endregion

        #region Port Search
        /// <summary>
        /// Get the first port available. Start port by default is 20000.
        /// </summary>
        /// <param name="startPort">Get the first usable port after this value. C++ server ports starts at this value (+ 1 for the second one, just in case we need more than a single port).</param>
        /// <returns>Returns available port (usable and unchanged for at least the launch of the server).</returns>
        private static int GetAvailablePort(int startPort)
        {
            int currentPort = startPort;
            while (!PortIsAvailable(currentPort))
            {
                currentPort++;
            }
            return currentPort;
        }

        /// <summary>
        /// Return true if the specified port is available (unused).
        /// </summary>
        /// <param name="port">Used port.</param>
        /// <returns>Returns false if the port is already used, else return true.</returns>
        private static bool PortIsAvailable(int port)
        {
            IPGlobalProperties iPGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            TcpConnectionInformation[] tcpConnInfoArray = iPGlobalProperties.GetActiveTcpConnections();

            foreach (TcpConnectionInformation tcpi in tcpConnInfoArray)
            {
                if (tcpi.LocalEndPoint.Port == port)
                { 
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region Server process functions
        /// <summary>
        /// Open the process of SCN6_server.exe. See the creation of the process by <seealso cref="ProcessStartInfo"/>, and the pathname of the process file.
        /// Adding options to the process to be, for reminding, <see href="https://ss64.com/nt/taskkill.html">/taskkill</see>
        /// </summary>
        /// <param name="port"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        private Process LaunchSCN6Server(int port, string options = "")
        {
            Process taskkillProcess = new Process();
            ProcessStartInfo taskkillStartInfo = new ProcessStartInfo();
            taskkillStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            taskkillStartInfo.FileName = "cmd.exe";
            taskkillStartInfo.Arguments = $@"/C taskkill /F /im {_scn6ServerPath.Split('\\').Last()}"; // kill process to save computer thread
            taskkillStartInfo.UseShellExecute = true;
            taskkillProcess.StartInfo = taskkillStartInfo;
            taskkillProcess.Start();
            taskkillProcess.WaitForExit();
            
            Process serverProcess = null;
            ProcessStartInfo serverStartInfo = new ProcessStartInfo();
            serverStartInfo.FileName = _useStreamingAssets ? Application.streamingAssetsPath + @"\" + _scn6ServerPath : _scn6ServerPath;
            serverStartInfo.Arguments = $"{port} {_outputFilePath}";

            // Hides the process window.
            serverStartInfo.UseShellExecute = false;
            serverStartInfo.CreateNoWindow = true;

            try
            {
                serverProcess = Process.Start(serverStartInfo);
            }
            catch (Win32Exception ex)
            {
                if (verbose)
                    Debug.LogError($"Error while trying to open the specified file for launching the process. Details: {ex}");
            }
            catch (ObjectDisposedException odex)
            {
                if (verbose)
                    Debug.LogError($"Process object has already been deleted. Details: {odex}");
            }
            catch (PlatformNotSupportedException plnsex)
            {
                if (verbose)
                    Debug.LogError($"Process cannot be launched on this platform. Details: {plnsex}");
            }
            catch (InvalidOperationException ioex)
            {
                if (verbose)
                    Debug.LogError($"Filename not specified for launching scn6 server. Details: {ioex}");
            }

            return serverProcess;
        }
        #endregion

        #region Server / Client reception
        /// <summary>
        /// Function containing all the functions for initial server / client exchange.
        /// Launches the server process and connects the client socket to it.
        /// </summary>
        /// <returns>Returns a string containing the error that can be thrown during the call of the function. Return "" if everything runs smoothly.</returns>
        private async Task<string> ConnectServer()
        {
            _state = State.Searching;

            // Port available to the first process that is going to be opened
            int port = GetAvailablePort(_startPort);

            // Create the process that opens the SCN6_server.exe
            Process process = await Task.Run(() => LaunchSCN6Server(port));
            if (process == null)
            {
                _state = State.Disconnected;
                return "Cannot launch server process";
            }

            // The client must connect to the server with the right port in mind.
            _socket = await Task.Run(() => ConnectSocket("127.0.0.1", port));
            if (_socket == null)
            {
                _state = State.Disconnected;
                return "Can't connect to server socket.";
            }
            else
            {
                _socket.ReceiveTimeout = (int)ReceiveTimeout;
                _socket.SendTimeout = (int)SendTimeout;
                return "";
            }
        }
        #endregion

        #region Send
        /// <summary>
        /// Function sending data through the socket.
        /// </summary>
        /// <param name="data">Data to send, created in SendData function.</param>
        private void SendData(string data)
        {
            try
            {
                _socket?.Send(Encoding.ASCII.GetBytes(data + "."));
            }
            catch (ObjectDisposedException)
            {
                _socket = null;
                _state = State.Disconnected;
            }
            catch (SocketException)
            {
                _socket = null;
                _state = State.Disconnected;
            }
        }
        #endregion

        #region Receive
        /// <summary>
        /// Returns the value received by the SCN6 server.
        /// </summary>
        /// <returns>Returns a string containing the value passing through the socket.</returns>
        private async Task<string> WaitMessage()
        {
            if (_pendingReceivedMessages.Count > 0)
            {
                return _pendingReceivedMessages.Dequeue();
            }
            byte[] buffer = new byte[_messageSize];
            int receivedCount = 0;
            try
            {
                receivedCount = await Task.Run(()=> { return _socket.Receive(buffer); });
            }
            catch (SocketException ex)
            {
                if (verbose)
                    Debug.LogWarning($"Socket receiving timeout, details: {ex}");
                _failureHappened = true;
            }
            // return when socket is closed
            if (receivedCount <= 0) return "";

            string received = Encoding.ASCII.GetString(buffer, 0, receivedCount);

            if (received.Count((c) => c == '.') > 1)
            {
                IEnumerable<string> messages = received.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (string message in messages.Skip(1))
                {
                    _pendingReceivedMessages.Enqueue(message);
                }
                return messages.First();
            }
            return received;
        }

        /// <summary>
        /// Waiting for a single OK.
        /// </summary>
        /// <param name="expectedMsg"></param>
        /// <returns></returns>
        private async Task<bool> WaitMessage(string expectedMsg)
        {
            string buffer = await WaitMessage();
            string[] split = buffer.Split('.');
            string recvMsg = split.First();
            return recvMsg == expectedMsg;
        }
        #endregion


        #region SendDataAndVerify
        /// <summary>
        /// Called by SendData for verifying that the SCN6 server is working well.
        /// </summary>
        /// <seealso cref="WaitMessage"/>
        /// <param name="data">Data sent as an argument of SendData function.</param>
        /// <returns>Returns if SCN6 server have confirmed the execution of the order.</returns>
        private async Task<bool> SendDataAndVerify(string data)
        {
            // Send data
            SendData(data);
            if (_socket == null)
            {
                return false;
            }

            // Verify that SCN6 server have received the message (wait for the second OK, sending back for confirming execution).
            bool confirmation = await WaitMessage("OK");

            if (confirmation)
            {
                // Wait "DONE" or "Failure" answer
                confirmation = await WaitMessage("DONE");
            }

            return confirmation;
        }
        #endregion
    }
}
