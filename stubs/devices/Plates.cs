/*
 * Stand-in for the two KFORCE force plates (left and right), each on its own serial port. Each
 * answers the host's byte commands: 0x08 with its name (KFORCEPlateL / KFORCEPlateR), 0x10 (stop
 * the data flow) with one filler byte, 0x11 starts (or keeps) the data flow, 0x46 and 0x56 are
 * taken without answer. While its flow runs it sends a 17-byte frame at 75 Hz: FF FF FE, a 2-byte
 * tick, then rear left, rear right, front right and front left, 3 bytes each, in kg x 10000,
 * big-endian.
 *
 * The load comes from a profile file, one row per time:
 *   <seconds> <left FL FR RL RR> <right FL FR RL RR>     (kg per sensor, front/rear, left/right)
 * Between two rows the load moves linearly; after the last row it stays, or the profile starts
 * again when the last line is "repeat". A plate given as "x x x x" is unplugged until a row gives
 * it numbers again: it answers nothing and sends nothing. Lines starting with # are comments.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace Devices
{
    sealed class Plates
    {
        sealed class Row
        {
            public double Time;
            public float[] Left;   // null: unplugged
            public float[] Right;
        }

        readonly List<Row> _rows = new List<Row>();
        bool _repeat;
        readonly DateTime _start = DateTime.Now;

        public static void Run(string profile, string leftPort, string rightPort)
        {
            var plates = new Plates();
            plates.Read(profile);
            var left = new Thread(() => plates.Serve(leftPort, true)) { Name = "left" };
            var right = new Thread(() => plates.Serve(rightPort, false)) { Name = "right" };
            left.Start();
            right.Start();
            left.Join();
            right.Join();
        }

        void Read(string path)
        {
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line == "repeat") { _repeat = true; continue; }
                string[] cells = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (cells.Length != 9) throw new FormatException("profile row needs a time and 8 loads: " + line);
                _rows.Add(new Row
                {
                    Time = double.Parse(cells[0], CultureInfo.InvariantCulture),
                    Left = Loads(cells, 1),
                    Right = Loads(cells, 5),
                });
            }
            if (_rows.Count == 0) throw new FormatException("empty profile " + path);
        }

        static float[] Loads(string[] cells, int first) =>
            cells[first] == "x" ? null : cells.Skip(first).Take(4).Select(c => float.Parse(c, CultureInfo.InvariantCulture)).ToArray();

        /// <summary>The plate's four loads (FL, FR, RL, RR) now, or null while it is unplugged.</summary>
        float[] LoadsNow(bool left)
        {
            double t = (DateTime.Now - _start).TotalSeconds;
            double end = _rows[_rows.Count - 1].Time;
            if (_repeat && end > 0) t %= end;
            int after = _rows.FindIndex(r => r.Time > t);
            if (after == 0) return Of(_rows[0], left);
            if (after < 0) return Of(_rows[_rows.Count - 1], left);
            Row a = _rows[after - 1], b = _rows[after];
            float[] from = Of(a, left), to = Of(b, left);
            if (from == null || to == null) return from;
            float k = (float)((t - a.Time) / (b.Time - a.Time));
            return from.Select((v, i) => v + (to[i] - v) * k).ToArray();
        }

        static float[] Of(Row row, bool left) => left ? row.Left : row.Right;

        void Serve(string port, bool left)
        {
            string name = left ? "KFORCEPlateL" : "KFORCEPlateR";
            string side = left ? "left" : "right";
            var input = new FileStream(port, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
            var output = new FileStream(port, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
            bool streaming = false;
            object gate = new object();
            new Thread(() =>
            {
                int tick = 0;
                bool wasPlugged = true;
                while (true)
                {
                    Thread.Sleep(1000 / 75);
                    float[] loads = LoadsNow(left);
                    if ((loads != null) != wasPlugged)
                    {
                        wasPlugged = loads != null;
                        Program.Log("[plate " + side + "] " + (wasPlugged ? "plugged in" : "unplugged"));
                        if (!wasPlugged) streaming = false;
                    }
                    lock (gate)
                    {
                        if (!streaming || loads == null) continue;
                        try
                        {
                            output.Write(Frame(tick, loads), 0, 17);
                            output.Flush();
                        }
                        catch (IOException)
                        {
                            return;
                        }
                    }
                    tick = (tick + 1) % 18761;
                }
            }) { IsBackground = true, Name = side + " flow" }.Start();

            int command;
            while ((command = Read(input)) >= 0)
            {
                if (LoadsNow(left) == null) continue;
                lock (gate)
                {
                    switch (command)
                    {
                        case 0x08:
                            output.Write(System.Text.Encoding.ASCII.GetBytes(name), 0, name.Length);
                            output.Flush();
                            Program.Log("[plate " + side + "] name asked");
                            break;
                        case 0x10:
                            streaming = false;
                            output.WriteByte(0);
                            output.Flush();
                            Program.Log("[plate " + side + "] data flow stopped");
                            break;
                        case 0x11:
                            if (!streaming) Program.Log("[plate " + side + "] data flow started");
                            streaming = true;
                            break;
                    }
                }
            }
        }

        /// <summary>The next byte from the host, or -1 once the port is gone.</summary>
        static int Read(Stream input)
        {
            try { return input.ReadByte(); }
            catch (IOException) { return -1; }
        }

        /// <summary>FF FF FE, tick, then rear left, rear right, front right, front left in kg x 10000.</summary>
        static byte[] Frame(int tick, float[] loads)
        {
            var frame = new byte[17];
            frame[0] = 0xFF; frame[1] = 0xFF; frame[2] = 0xFE;
            frame[3] = (byte)(tick >> 8); frame[4] = (byte)tick;
            float[] order = { loads[2], loads[3], loads[1], loads[0] };
            for (int i = 0; i < 4; i++)
            {
                int value = (int)Math.Round(Math.Max(0f, order[i]) * 10000f);
                frame[5 + i * 3] = (byte)(value >> 16);
                frame[6 + i * 3] = (byte)(value >> 8);
                frame[7 + i * 3] = (byte)value;
            }
            return frame;
        }
    }
}
