/*
 * Runs the platform drivers of the exercise scene against StandIns devices and servers. FrameSink
 * watches the MotionVR serial link and gathers each 14-byte frame as hex text, so the tests
 * compare the whole frames sent for a pose or a setting. The SCN6 client is checked against two
 * servers: the StandIns one, whose log gives the order of commands, and ScriptedServer, a loopback
 * TCP server whose replies each test scripts per command. The ScriptedServer socket is put into
 * the client's private _socket field by reflection. Other tests cover the modifiers kept without a
 * platform, the direction factors and ceiling cap, and the MotionSystem taking control from
 * ForceSeatPM.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LorreNix.GPv3Integration.Settings;
using LorreNix.PlatformPackage;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The motion platforms in the exercise scene, against their stand-ins.</summary>
    public class MotionTests : EngineTest
    {
        /// <summary>Collects the 14-byte frames that arrive on the MotionVR port's device end.</summary>
        sealed class FrameSink
        {
            /// <summary>
            /// Frames as upper-case hex pairs separated by spaces, in arrival order. The reader
            /// thread adds to the list while tests read it, so every access locks it.
            /// </summary>
            readonly List<string> _frames = new List<string>();

            public FrameSink(string port)
            {
                // A buffer size of 1 leaves the FileStream effectively unbuffered, so bytes reach
                // the reader as they are written. ReadWrite sharing lets other handles open the
                // same file.
                var input = new FileStream(port, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
                // The thread is a background one, so a reader blocked in ReadByte does not keep
                // the process alive.
                new Thread(() =>
                {
                    var frame = new byte[14];
                    try
                    {
                        while (true)
                        {
                            // Bytes before a 0xAA are dropped, which resynchronises on a frame
                            // start; the next 13 bytes complete the frame whatever their values.
                            if (input.ReadByte() != 0xAA) continue;
                            frame[0] = 0xAA;
                            for (int i = 1; i < 14; i++) frame[i] = (byte)input.ReadByte();
                            // BitConverter gives "AA-01-…", turned into the "AA 01 …" form the
                            // tests write.
                            lock (_frames) _frames.Add(BitConverter.ToString(frame).Replace('-', ' '));
                        }
                    }
                    catch (IOException) { }
                }) { IsBackground = true }.Start();
            }

            public bool Received(string frame)
            {
                lock (_frames) return _frames.Contains(frame);
            }

            public string Last
            {
                // The latest frame, or null before any arrives, which is why callers check for
                // null before StartsWith.
                get { lock (_frames) return _frames.LastOrDefault(); }
            }
        }

        /// <summary>An SCN6 server that answers each command ("INIT_SCN6 COM9", ...) with what its script gives.</summary>
        sealed class ScriptedServer : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system pick a free loopback port, read back later through
            /// LocalEndpoint.
            /// </summary>
            readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            /// <summary>
            /// Maps one command, without its terminating '.', to the whole reply text. That text
            /// may hold several '.'-terminated replies.
            /// </summary>
            readonly Func<string, string> _answer;

            public ScriptedServer(Func<string, string> answer)
            {
                _answer = answer;
                _listener.Start();
            }

            /// <summary>A client socket connected to the server, which serves it on its own thread.</summary>
            public Socket Connect()
            {
                var client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                client.Connect((IPEndPoint)_listener.LocalEndpoint);
                // The listener has already queued the client's connection, so AcceptSocket returns
                // it at once. Each call makes a new socket pair and a new serving thread.
                Socket served = _listener.AcceptSocket();
                new Thread(() =>
                {
                    // Received text not yet ended by a '.'. A command split over segments is
                    // joined here, and several commands in one segment are answered one by one.
                    string pending = "";
                    var buffer = new byte[256];
                    int read, end;
                    try
                    {
                        // Receive returns 0 once the client closes, which ends the thread; a reset
                        // ends it through SocketException.
                        while ((read = served.Receive(buffer)) > 0)
                        {
                            // Each '.' ends a command: the text before it goes to the script and
                            // the reply is sent. With "A.B" pending, A is answered and "B" waits
                            // for its dot.
                            for (pending += Encoding.ASCII.GetString(buffer, 0, read); (end = pending.IndexOf('.')) >= 0; pending = pending.Substring(end + 1))
                                served.Send(Encoding.ASCII.GetBytes(_answer(pending.Substring(0, end))));
                        }
                    }
                    catch (SocketException) { }
                }) { IsBackground = true }.Start();
                return client;
            }

            /// <summary>
            /// Only the listener stops, so no new client can connect; sockets already served are
            /// not closed here.
            /// </summary>
            public void Dispose() => _listener.Stop();
        }

        /// <summary>
        /// The client's private socket, which tests replace so the SCN6 client talks over a
        /// ScriptedServer connection.
        /// </summary>
        static readonly FieldInfo Scn6Socket = typeof(SCN6_SocketCommunication).GetField("_socket", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>The COM8 port of the MotionVR, as the program opens it (\\.\COM8 in its working folder).</summary>
        FrameSink MotionVRPort(StandIns devices)
        {
            var sink = new FrameSink(devices.Port("COM8"));
            StandIns.Link("/dev/ttyUSB_tCOM8", Folder + "/\\\\.\\COM8");
            return sink;
        }

        [Fact]
        public void MotionVRIsInitialisedThenTiltingThePlatformObjectSendsThePitchRollAndHeaveFrames()
        {
            using (var devices = new StandIns(Folder))
            {
                FrameSink sink = MotionVRPort(devices);
                LoadExercise();
                // The rest-position popup shows while the MotionVR initialises, before it reports
                // ready.
                Assert.True(RunUntil(() => Shown("Exercise/Panel/MovetoRestPosition"), 10), "no rest position popup while the MotionVR initializes");
                Assert.True(RunUntil(() => MotionVR.IsReady(), 15), "MotionVR is not running");
                Assert.True(sink.Received("AA 01 04 05 1F 00 00 00 00 00 0B 96 55 00"), "speed 0.02 at initialization");
                Assert.True(sink.Received("AA 02 9F FF 9F FF 9F FF 9F FF A9 26 55 00"), "neutral at initialization");
                Assert.True(sink.Received("AA 01 04 FF FF 00 00 00 00 00 5C 78 55 00"), "speed 1 once initialized");
                // With the global factor at 1, it does not scale the frames below.
                MotionVR_Manager.FactorGlobal = 1f;

                Person("pose Platform 0 0 0 12 0 0");
                // Last is compared rather than Received, so the expected frame must be the latest
                // one sent after the pose.
                Assert.True(RunUntil(() => sink.Last == "AA 02 40 00 40 00 FB FF FB FF 8C A5 55 00", 3), "pitch 1: " + sink.Last);
                Person("pose Platform 0 0 0 0 0 -6");
                Assert.True(RunUntil(() => sink.Last == "AA 02 70 87 CF 77 CF 77 70 87 5F AB 55 00", 3), "roll 0.5: " + sink.Last);
                Person("pose Platform 0 0.075 0 0 0 0");
                Assert.True(RunUntil(() => sink.Last == "AA 02 FB FF FB FF FB FF FB FF 26 87 55 00", 3), "heave 1: " + sink.Last);

                // An object that starts raised: its start is its origin, so it sends no heave.
                Player.Commands.Find("Platform").SetActive(false);
                new GameObject("Raised").AddComponent<TransformToMotionMovements>().transform.position = new Vector3(0f, 1f, 0f);
                Assert.True(RunUntil(() => MotionVR.GetModifiers().Heave == 0f, 3), "heave " + MotionVR.GetModifiers().Heave);
            }
        }

        [Fact]
        public void WithoutADynamicPlatformTheModifiersAreKeptAsSent()
        {
            Directory.CreateDirectory(LocalFolder);
            // With no dynamic platform and an optional usage, SendModifiers keeps the very
            // instance it got. Assert.Same checks the reference, so a copied or factored value
            // would fail.
            DeviceSettings.Singleton.devices.dynamicPlatform = "none";
            LoadExercise();
            MotionVR_Manager.Instance.usage = Usage.Optionnal;
            var modifiers = new LogicalModifiers(0.5f, 0f, 0f);
            MotionVR.SendModifiers(modifiers);
            Assert.Same(modifiers, typeof(MotionVR_Manager).GetField("_wantedModifier", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MotionVR_Manager.Instance));
        }

        [Fact]
        public void FactorsApplyByDirectionAndALowCeilingCapsTheHeave()
        {
            Directory.CreateDirectory(LocalFolder);
            // Set before LoadExercise; the heave check at the end depends on it.
            DeviceSettings.Singleton.room.ceilingHeight = 2.2f;
            using (var devices = new StandIns(Folder))
            {
                FrameSink sink = MotionVRPort(devices);
                LoadExercise();
                MotionVR_Manager.FactorRear = 0.5f;
                MotionVR_Manager.FactorFront = 1f;
                MotionVR_Manager.FactorLeft = 0.2f;
                MotionVR_Manager.FactorRight = 0.4f;
                MotionVR_Manager.FactorTop = 1f;
                // Each axis takes the factor of its direction: −1 × FactorRear 0.5 = −0.5, 1 ×
                // FactorRight 0.4 = 0.4, 0.5 × FactorTop 1 = 0.5.
                LogicalModifiers applied = MotionVR_Manager.CurrentDynamicPlatformDevice.ApplyFactors(new LogicalModifiers(-1f, 1f, 0.5f));
                Assert.Equal(new Vector3(-0.5f, 0.4f, 0.5f), applied.ToVector3());
                // Opposite signs take the other factors: 1 × FactorFront 1 = 1, −1 × FactorLeft
                // 0.2 = −0.2, and 0 stays 0.
                applied = MotionVR_Manager.CurrentDynamicPlatformDevice.ApplyFactors(new LogicalModifiers(1f, -1f, 0f));
                Assert.Equal(new Vector3(1f, -0.2f, 0f), applied.ToVector3());

                Assert.True(RunUntil(() => MotionVR.IsReady(), 15), "MotionVR is not running");
                // A 2.2 m ceiling leaves a third of the heave: 0.125 + 0.075 / 3 m on every cylinder.
                Person("pose Platform 0 0.075 0 0 0 0");
                // Only the prefix with the four repeated values is matched.
                Assert.True(RunUntil(() => sink.Last != null && sink.Last.StartsWith("AA 02 BF FF BF FF BF FF BF FF"), 3), "capped heave: " + sink.Last);
            }
        }

        [Fact]
        public void MotionVRPlusReachesTheSCN6ServerAndMovesTheSurge()
        {
            Scn6Server();
            using (var devices = new StandIns(Folder))
            {
                devices.Port("COM9");
                LoadExercise();
                Assert.True(RunUntil(() => MotionVRPlus.IsReady(), 20), "MotionVR+ is not running");

                // A surge of 0.035 is expected in the server log as MOVE_SCN6 -3500, after the
                // speed command SET_SPEED_SCN6 3750.
                MotionVRPlus.SendRealSurgePositionAndSpeed(0.035f, 0.1f);
                Assert.True(RunUntil(() => ServerLog().Contains("MOVE_SCN6 -3500"), 5), ServerLog());
                string log = ServerLog();
                Assert.True(log.IndexOf("SET_SPEED_SCN6 3750") < log.IndexOf("MOVE_SCN6 -3500"));
                Assert.True(RunUntil(() => Mathf.Abs(MotionVRPlus.GetRealData().Surge - 0.035f) < 1e-4f, 2), "surge sent " + MotionVRPlus.GetRealData().Surge);
                Assert.Equal(0.1f, MotionVRPlus.GetRealData().Speed, 4);

                MotionVRPlus.StopMoving();
                Assert.True(RunUntil(() => ServerLog().Contains("STOP_MOVE_SCN6"), 5));

                // Quitting must send speed 250, then the blocking move, then CLOSE_SERVER, in that
                // order.
                Quit(30);
                log = ServerLog();
                Assert.True(log.IndexOf("SET_SPEED_SCN6 250") < log.IndexOf("MOVE_BLOCKING_SCN6 -3500") && log.IndexOf("MOVE_BLOCKING_SCN6 -3500") < log.IndexOf("CLOSE_SERVER"), log);
            }
        }

        [Fact]
        public void TheSCN6ClientReadsJoinedRepliesResendsAFailedInitAndKeepsSendingAfterAClose()
        {
            int inits = 0;
            // && stops at the first false, so only INIT commands bump the count. The first INIT
            // gets "OK.FAIL." and every later command "OK.DONE.", each as two replies in one
            // segment.
            using (var server = new ScriptedServer(command => command.StartsWith("INIT_SCN6") && ++inits == 1 ? "OK.FAIL." : "OK.DONE."))
            {
                var scn6 = new SCN6_SocketCommunication();
                Scn6Socket.SetValue(scn6, server.Connect());

                // A refused INIT is sent again by the next Initialize; replies that come in one
                // segment are taken one by one.
                Assert.NotEqual("", scn6.Initialize(9).Result);
                Assert.Equal("", scn6.Initialize(9).Result);
                Assert.Equal(2, inits);
                Assert.True(scn6.SendData(SCN6_SocketCommunication.MessageType.MoveSCN6, "-100").Result);
                Assert.True(scn6.SendData(SCN6_SocketCommunication.MessageType.SetSpeedSCN6, "250").Result);

                // Closed while a send waits for its turn (a send in progress holds it): that send is
                // dropped, and the sends of the next connection are not held up.
                var turn = (SemaphoreSlim)typeof(SCN6_SocketCommunication).GetField("_sendSemaphore", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(scn6);
                turn.Wait();
                Task<bool> waiting = scn6.SendData(SCN6_SocketCommunication.MessageType.SetSpeedSCN6, "100");
                // Close returns "" while the semaphore is still held. After the release, the
                // waiting send gets its turn but returns false.
                Assert.Equal("", scn6.Close(true).Result);
                turn.Release();
                Assert.False(waiting.Result);
                // The same client gets a fresh connection. Its Initialize must finish within 5000
                // ms, which shows the close left no send holding the semaphore.
                Scn6Socket.SetValue(scn6, server.Connect());
                Task<string> again = scn6.Initialize(9);
                Assert.True(again.Wait(5000), "a send is held up after the close");
                Assert.Equal("", again.Result);

                // The socket gone while sending: the send fails, and closing the failed connection ends.
                ((Socket)Scn6Socket.GetValue(scn6)).Close();
                Assert.False(scn6.SendData(SCN6_SocketCommunication.MessageType.MoveSCN6, "0").Result);
                Assert.True(scn6.FailureHappened);
                Assert.True(scn6.Close(true).Wait(5000));
            }
        }

        [Fact]
        public void TheSCN6ClientReconnectsAfterACloseAndGivesUpOnAServerThatStopsAnswering()
        {
            Scn6Server();
            string server = Folder + "/Data/StreamingAssets";
            // With ReceiveTimeout 500, a send to the frozen server is expected to end, returning
            // false, within the 5000 ms wait below.
            var scn6 = new SCN6_SocketCommunication { ReceiveTimeout = 500 };
            try
            {
                // Initialize, Close and Initialize again on one client; the second connection must
                // still carry commands to the server.
                Assert.Equal("", scn6.Initialize(9).Result);
                Assert.Equal("", scn6.Close(true).Result);
                Assert.Equal("", scn6.Initialize(9).Result);
                Assert.True(scn6.SendData(SCN6_SocketCommunication.MessageType.MoveSCN6, "-100").Result);
                Assert.Contains("MOVE_SCN6 -100", ServerLog());

                // SIGSTOP freezes every process whose command line contains the server folder, so
                // it keeps its socket open but answers nothing.
                Process.Start("pkill", "-STOP -f " + server).WaitForExit();
                Task<bool> move = scn6.SendData(SCN6_SocketCommunication.MessageType.MoveSCN6, "-200");
                Assert.True(move.Wait(5000), "the send waits for ever");
                Assert.False(move.Result);
            }
            finally
            {
                // The frozen server is killed even when an assertion fails.
                Process.Start("pkill", "-KILL -f " + server).WaitForExit();
            }
        }

        [Fact]
        public void MotionSystemTakesControlFromForceSeatPMAndSendsTheTopTablePosition()
        {
            Directory.CreateDirectory(LocalFolder);
            DeviceSettings.Singleton.devices.dynamicPlatform = "motionsystem";
            using (var devices = new StandIns(Folder))
            {
                // A copy of sleep named ForceSeatPM, run with "infinity", gives a process by that
                // name that stays alive through the test.
                File.Copy("/bin/sleep", Folder + "/ForceSeatPM");
                devices.Start(Folder + "/ForceSeatPM", "infinity");
                LoadExercise();
                Assert.True(RunUntil(() => MotionVR.IsReady(), 10), "the MotionSystem is not running");

                Person("pose Platform 0 0 0 12 0 0");
                // The default factor 0.25 of pitch 1: 0.25 x 32767.
                Assert.True(RunUntil(() => Log.Contains("[ForceSeatMI] top table pitch 8192 roll 0 heave 0"), 3));
                Assert.Equal(0.25f, MotionVR.GetModifiers().Pitch, 3);

                Quit();
                Assert.Contains("[ForceSeatMI] motion control ended", Log);
            }
        }
    }
}
