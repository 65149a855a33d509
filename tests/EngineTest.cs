using System;
using System.IO;
using LorreNix.GPv3Integration.Settings;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Base of the tests that run the engine stand-in: each test starts from an empty engine whose
    /// player folder and home (settings folders) are a fresh temporary folder, with no settings read.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string Folder;
        readonly StringWriter _log = new StringWriter();
        readonly TextWriter _synchronizedLog;
        readonly TextWriter _console = System.Console.Out;
        readonly string _directory = Environment.CurrentDirectory;
        readonly Func<string, string> _choosePath = SFB.StandaloneFileBrowser.ChoosePath;

        protected EngineTest()
        {
            _synchronizedLog = TextWriter.Synchronized(_log);
            System.Console.SetOut(_synchronizedLog);
            Folder = Path.Combine(Path.GetTempPath(), "enginetest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder + "/Data/Resources");
            File.Copy(StandIns.Repository + "/src/Resources/I2Languages.csv", Folder + "/Data/Resources/I2Languages.csv");
            Environment.SetEnvironmentVariable("HOME", Folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder + "/.config");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Folder + "/.local/share");
            Engine.Reset();
            Engine.DataPath = Folder + "/Data";
            Environment.CurrentDirectory = Folder;
            LocalSettings.Singleton = null;
            CommonSettings.Singleton = null;
            DeviceSettings.Singleton = null;
            I2.Loc.LocalizationManager.CurrentLanguage = "English";
        }

        /// <summary>What the program logged so far (read under the writers' lock: device threads write meanwhile).</summary>
        protected string Log
        {
            get { lock (_synchronizedLog) return _log.ToString(); }
        }

        /// <summary>The folder of the settings files (devices.settings, local.settings).</summary>
        protected string LocalFolder => Folder + "/.config/Solvira/SolviraGPv3";

        /// <summary>The folder of the common settings (common.settings): LocalLow's place here.</summary>
        protected string DataFolder => Folder + "/.local/shareLow/Solvira/SolviraData";

        /// <summary>Loads a scene of the player as it starts it, and runs its first frame.</summary>
        protected void Load(int scene)
        {
            Player.Scenes.Register();
            Engine.LoadScene(scene);
            Engine.Step();
        }

        /// <summary>Loads the exercise scene as the player reaches it: the menu first (it holds Variables).</summary>
        protected void LoadExercise()
        {
            Load(Player.Scenes.Menu);
            Engine.LoadScene(Player.Scenes.Exercise);
            Engine.Step();
        }

        /// <summary>Asks the application to quit and runs frames until the quit goes through.</summary>
        protected void Quit(float seconds = 20)
        {
            Application.Quit();
            Assert.True(RunUntil(() => Engine.HasQuit, seconds), "the application did not quit");
        }

        /// <summary>Runs frames (about 60 a second) until the condition holds or the time runs out.</summary>
        protected bool RunUntil(Func<bool> condition, float seconds)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > seconds) return false;
                Engine.Step();
                System.Threading.Thread.Sleep(15);
            }
            return true;
        }

        protected void Frames(int count)
        {
            for (int i = 0; i < count; i++) Engine.Step();
        }

        protected static T Find<T>(string path) where T : Component => Player.Commands.Find(path).GetComponent<T>();

        /// <summary>One of the person's commands, as the player runs it; a command that fails fails the test.</summary>
        protected void Person(string command)
        {
            var screen = new StringWriter();
            new Player.Commands(new StringReader(""), screen).Run(command);
            Assert.DoesNotContain("Command failed", screen.ToString());
        }

        /// <summary>Whether the object at the path is active.</summary>
        protected static bool Shown(string path)
        {
            try { return Player.Commands.Find(path) != null; }
            catch (ArgumentException) { return false; }
        }

        /// <summary>The SCN6 server stand-in where the program launches it, and cmd.exe on the path.</summary>
        protected void Scn6Server()
        {
            string server = Folder + "/Data/StreamingAssets/PlatformsPackage/Devices/SCN6/bin";
            Directory.CreateDirectory(server);
            File.Copy(StandIns.Repository + "/stubs/devices/SCN6/bin/Debug/net48/SCN6_server.exe", server + "/SCN6_server.exe");
            Environment.SetEnvironmentVariable("PATH", StandIns.Repository + "/stubs/devices:" + Environment.GetEnvironmentVariable("PATH"));
        }

        /// <summary>What the SCN6 server stand-in logged so far.</summary>
        protected string ServerLog()
        {
            string path = Folder + "/scn6_server.log";
            if (!File.Exists(path)) return "";
            using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return reader.ReadToEnd();
        }

        public virtual void Dispose()
        {
            SFB.StandaloneFileBrowser.ChoosePath = _choosePath;
            Engine.Reset();
            System.Console.SetOut(_console);
            Environment.CurrentDirectory = _directory;
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
