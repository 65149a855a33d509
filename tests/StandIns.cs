using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Tests
{
    /// <summary>
    /// The device stand-ins of stubs/devices for one test: a pseudo-terminal pair per serial device
    /// (socat), whose program end is a /dev/ttyUSB_t... link, and the simulators on the device end.
    /// </summary>
    public sealed class StandIns : IDisposable
    {
        public static readonly string Repository = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
        static readonly string DevicesExe = Repository + "/stubs/devices/bin/Debug/net48/Devices.exe";
        readonly List<Process> _processes = new List<Process>();
        readonly List<string> _links = new List<string>();
        readonly string _folder;

        public StandIns(string folder)
        {
            _folder = folder;
        }

        /// <summary>Makes a serial port: returns the device end's path; the program sees /dev/ttyUSB_t{name}.</summary>
        public string Port(string name)
        {
            string link = "/dev/ttyUSB_t" + name, device = _folder + "/" + name;
            Start("socat", "pty,raw,echo=0,link=" + link + " pty,raw,echo=0,link=" + device);
            _links.Add(link);
            for (int i = 0; i < 50 && !(File.Exists(link) && File.Exists(device)); i++) Thread.Sleep(100);
            return device;
        }

        /// <summary>A symbolic link, removed with the stand-ins.</summary>
        public static void Link(string target, string link)
        {
            Process.Start("ln", "-sfn " + target + " '" + link + "'").WaitForExit();
        }

        /// <summary>The two plates, streaming the load profile given as text (see stubs/devices/Plates.cs).</summary>
        public void Plates(string profile)
        {
            File.WriteAllText(_folder + "/profile.txt", profile);
            string left = Port("plateL"), right = Port("plateR");
            Start("mono", DevicesExe + " plates " + _folder + "/profile.txt " + left + " " + right);
        }

        public Process Start(string file, string arguments)
        {
            var process = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            DataReceivedEventHandler collect = (sender, e) => { if (e.Data != null) lock (Output) Output.Add(e.Data); };
            process.OutputDataReceived += collect;
            process.ErrorDataReceived += collect;
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            _processes.Add(process);
            return process;
        }

        /// <summary>What the simulators logged.</summary>
        readonly List<string> Output = new List<string>();

        public bool Logged(string text)
        {
            lock (Output) return Output.Exists(line => line.Contains(text));
        }

        public void Dispose()
        {
            // The simulators first, then the pseudo-terminals they use.
            for (int i = _processes.Count - 1; i >= 0; i--)
                try { _processes[i].Kill(); _processes[i].WaitForExit(2000); } catch (InvalidOperationException) { }
            foreach (string link in _links) File.Delete(link);
        }
    }
}
