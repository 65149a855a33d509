using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Base of the tests that run the engine stand-in: each test starts from an empty engine whose
    /// player folder and settings folders are a fresh temporary folder.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string Folder;

        protected EngineTest()
        {
            Folder = Path.Combine(Path.GetTempPath(), "enginetest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder + "/Data");
            Environment.SetEnvironmentVariable("HOME", Folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder + "/.config");
            Engine.Reset();
            Engine.DataPath = Folder + "/Data";
        }

        public virtual void Dispose()
        {
            Engine.Reset();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
