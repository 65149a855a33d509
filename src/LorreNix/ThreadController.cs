using System;
using System.Threading;
using UnityEngine;

namespace LorreNix
{
    /// <summary>
    /// Runs one piece of work on its own thread, held by a child GameObject of the object that needs
    /// it. An exception of the work is logged instead of ending the process; destroying the
    /// controller stops its thread. Stopping interrupts the thread at its next sleep or wait (the
    /// device loops sleep every frame) rather than aborting it: under Mono an abort that lands while
    /// the thread opens a serial port (MotionVR's research does) leaves a stream whose finalizer
    /// closes fd 0, and the process dies when a file next opens as fd 0.
    /// </summary>
    public class ThreadController : MonoBehaviour
    {
        Thread _thread;

        /// <summary>
        /// Creates a GameObject <paramref name="name"/> under <paramref name="parent"/> holding a controller.
        /// </summary>
        public static ThreadController Instantiate(Transform parent, string name)
        {
            GameObject holder = new GameObject(name);
            holder.transform.SetParent(parent, false);
            return holder.AddComponent<ThreadController>();
        }

        /// <summary>
        /// Starts <paramref name="work"/> on a new thread. A foreground thread (<paramref name="isBackground"/>
        /// false) keeps the process alive until it ends. The second argument, which the callers leave
        /// null, is not used.
        /// </summary>
        public void StartThread(Action work, Action unused = null, bool isBackground = true)
        {
            string threadName = name;
            _thread = new Thread(() =>
            {
                try
                {
                    work();
                }
                catch (ThreadInterruptedException)
                {
                }
                catch (Exception e)
                {
                    Console.LogException("[ThreadController] " + threadName, e);
                }
            });
            _thread.Name = threadName;
            _thread.IsBackground = isBackground;
            _thread.Start();
        }

        public bool IsRunning() => _thread != null && _thread.IsAlive;

        /// <summary>
        /// Interrupts the thread until it ends, waiting for it up to a second.
        /// </summary>
        public void StopThread()
        {
            Thread thread = _thread;
            if (thread == null || thread == Thread.CurrentThread) return;
            for (int waited = 0; thread.IsAlive && waited < 1000; waited += 20)
            {
                thread.Interrupt();
                thread.Join(20);
            }
        }

        void OnDestroy() => StopThread();
    }
}
