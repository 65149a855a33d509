/*
 * Stand-ins for the serial devices, each on the device end of a pseudo-terminal pair (the program's
 * end is a /dev/ttyUSB... link made by socat):
 *   Devices.exe plates <load profile> <left device end> <right device end>
 *   Devices.exe motionvr <device end>
 */
using System;

namespace Devices
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length == 4 && args[0] == "plates")
            {
                Plates.Run(args[1], args[2], args[3]);
                return 0;
            }
            if (args.Length == 2 && args[0] == "motionvr")
            {
                MotionVRSink.Run(args[1]);
                return 0;
            }
            Console.Error.WriteLine("usage: Devices.exe plates <profile> <left> <right> | motionvr <port>");
            return 2;
        }

        /// <summary>One line on standard output, for the person reading the stand-ins' log.</summary>
        public static void Log(string line)
        {
            lock (typeof(Program))
            {
                Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + line);
                Console.Out.Flush();
            }
        }
    }
}
