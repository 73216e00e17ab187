// A plain stand-in for Android's runtime (Mono.Android), not Xamarin's code: Android.OS.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    /// <summary>
    /// The UI thread's message loop: the main looper runs what is posted to it, one at a time
    /// </summary>
    public class Looper : Java.Lang.Object
    {
        private static Looper s_mainLooper;
        private readonly BlockingCollection<Action> m_queue = new BlockingCollection<Action>();
        private Thread m_thread;

        public static Looper MainLooper
        {
            get { return s_mainLooper; }
        }

        /// <summary>
        /// The looper of this thread: the main looper on the UI thread, null on any other
        /// </summary>
        public static Looper MyLooper()
        {
            Looper main = s_mainLooper;
            return main != null && main.m_thread == Thread.CurrentThread ? main : null;
        }

        internal static void StartMainLooper(Action<Exception> onError)
        {
            Looper looper = new Looper();
            looper.m_thread = new Thread(() =>
            {
                foreach (Action action in looper.m_queue.GetConsumingEnumerable())
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        onError(e);
                    }
                }
            });
            looper.m_thread.IsBackground = true;
            looper.m_thread.Name = "UI thread";
            s_mainLooper = looper;
            looper.m_thread.Start();
        }

        internal void Post(Action action)
        {
            m_queue.Add(action);
        }

        internal void Quit()
        {
            m_queue.CompleteAdding();
        }
    }
}
