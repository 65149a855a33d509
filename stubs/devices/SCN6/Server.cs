/*
 * Stand-in for SCN6_server.exe, the server in front of the MotionVR+ surge actuator (an SCN6 on a
 * serial port). Started as "SCN6_server.exe <port> <log file>", it listens on 127.0.0.1:<port>
 * for one client. Each command is ASCII text ending with "." (INIT_SCN6 COMn, SET_SPEED_SCN6 n,
 * MOVE_SCN6 p, MOVE_BLOCKING_SCN6 p, STOP_MOVE_SCN6, CLOSE_SERVER, ...); it answers "OK." then,
 * once the order is carried out, "DONE." in a separate segment. It keeps the actuator's position
 * (0 .. -7000 counts for 0 .. 70 mm) and speed (7500 for 0.2 m/s), and logs each command with the
 * resulting position, to standard output and to the log file. CLOSE_SERVER ends it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SCN6
{
    static class Server
    {
        static StreamWriter _log;
        static int _position;
        static int _speed = 100;

        static int Main(string[] args)
        {
            int port = int.Parse(args[0], CultureInfo.InvariantCulture);
            _log = new StreamWriter(args.Length > 1 ? args[1] : "scn6_server.log", true) { AutoFlush = true };
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Log("listening on 127.0.0.1:" + port);
            using (Socket client = listener.AcceptSocket())
            {
                client.NoDelay = true;
                var pending = new StringBuilder();
                var buffer = new byte[256];
                int read;
                while ((read = client.Receive(buffer)) > 0)
                {
                    pending.Append(Encoding.ASCII.GetString(buffer, 0, read));
                    int end;
                    while ((end = pending.ToString().IndexOf('.')) >= 0)
                    {
                        string command = pending.ToString(0, end).Trim();
                        pending.Remove(0, end + 1);
                        if (!Execute(client, command)) return 0;
                    }
                }
            }
            Log("client gone");
            return 0;
        }

        /// <summary>Answers one command; false once the server is to close.</summary>
        static bool Execute(Socket client, string command)
        {
            string[] parts = command.Split(' ');
            Send(client, "OK.");
            bool carryOn = true;
            switch (parts[0])
            {
                case "SET_SPEED_SCN6":
                    _speed = int.Parse(parts[1], CultureInfo.InvariantCulture);
                    break;
                case "MOVE_SCN6":
                    _position = int.Parse(parts[1], CultureInfo.InvariantCulture);
                    break;
                case "MOVE_BLOCKING_SCN6":
                    int target = int.Parse(parts[1], CultureInfo.InvariantCulture);
                    // Done once the actuator is there: 100 counts a mm, at speed / 37.5 mm/s.
                    Thread.Sleep((int)Math.Min(10000, Math.Abs(target - _position) * 375.0 / Math.Max(1, _speed)));
                    _position = target;
                    break;
                case "CLOSE_SERVER":
                    carryOn = false;
                    break;
            }
            Log(command + "  -> position " + _position + " (" + (-_position / 1000.0).ToString("0.000", CultureInfo.InvariantCulture) + " cm), speed " + _speed);
            Thread.Sleep(30);
            Send(client, "DONE.");
            return carryOn;
        }

        static void Send(Socket client, string message) => client.Send(Encoding.ASCII.GetBytes(message));

        static void Log(string line)
        {
            string stamped = DateTime.Now.ToString("HH:mm:ss.fff") + " [SCN6] " + line;
            Console.WriteLine(stamped);
            Console.Out.Flush();
            _log.WriteLine(stamped);
        }
    }
}
