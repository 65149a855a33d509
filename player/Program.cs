using System;
using System.Diagnostics;
using System.Threading;
using LorreNix.GPv3Integration.Settings;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// Starts the application as Unity's player would: registers the scenes, applies the common
    /// settings' language, loads scene 0 and runs frames at about 60 Hz until the application quits,
    /// taking the person's commands from standard input between frames.
    /// </summary>
    public static class Program
    {
        const double FrameSeconds = 1.0 / 60.0;

        public static int Main(string[] args)
        {
            Scenes.Register();
            CommonSettings.SetI2Language();
            var commands = new Commands(System.Console.In, System.Console.Out);
            SFB.StandaloneFileBrowser.ChoosePath = commands.Ask;
            Engine.LoadScene(0);

            var clock = Stopwatch.StartNew();
            double nextFrame = 0;
            while (Engine.Step())
            {
                commands.RunPending();
                nextFrame += FrameSeconds;
                double late = nextFrame - clock.Elapsed.TotalSeconds;
                if (late > 0) Thread.Sleep(TimeSpan.FromSeconds(late));
                else nextFrame = clock.Elapsed.TotalSeconds;
            }
            System.Console.Out.Flush();
            // As Unity's player does on quit: the process ends whatever threads are left.
            Environment.Exit(0);
            return 0;
        }
    }
}
