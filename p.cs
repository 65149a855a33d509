using System; using System.Diagnostics;
class P { static void Main(string[] a) {
 Console.WriteLine("found " + Process.GetProcessesByName("ForceSeatPM").Length);
 foreach (var p in Process.GetProcesses()) if (p.ProcessName.Contains("orce") || p.ProcessName=="sh" || p.ProcessName=="dash") Console.WriteLine(p.Id + " " + p.ProcessName);
}}
