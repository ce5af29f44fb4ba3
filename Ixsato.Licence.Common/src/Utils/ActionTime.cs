using System;
using System.Collections.Generic;
using System.Threading;

namespace Ixsato.Licence.Common.Utils
{
    public static class ActionTime
    {
        /// <summary>
        /// Every timer is kept here so it stays referenced until it fires; a System.Threading.Timer
        /// with no live reference can be collected before its callback runs. Each one is removed
        /// from the list and disposed once its callback has run.
        /// </summary>
        private static volatile List<Timer> _timers;
        private static object lockobj;

        static ActionTime()
        {
            _timers = new List<Timer>();
            lockobj = new object();
        }

        /// <summary>
        /// Call action after the time delay. (Usefull for watcher, ...)
        /// </summary>
        /// <param name="action">action to call</param>
        /// <param name="timeSpanDelay">delay to wait before running the action</param>
        public static void Call(Action action, TimeSpan timeSpanDelay)
        {
            // Fires once after the delay; the infinite period stops any repeat. The action runs on
            // a thread-pool thread, and an exception it throws is not caught here.
            Timer timer = null;
            // The lock guards the shared list, since calls can come from several threads at once. It
            // is held until the timer is listed, so the callback, which takes it to remove and
            // dispose the timer, finds it there.
            lock (lockobj)
            {
                timer = new Timer(state =>
                {
                    action();
                    lock (lockobj)
                        _timers.Remove(timer);
                    timer.Dispose();
                }, null, timeSpanDelay, Timeout.InfiniteTimeSpan);

                _timers.Add(timer);
            }
        }

        /// <summary>
        /// Call action after the time delay. (Usefull for watcher, ...)
        /// </summary>
        /// <param name="action">action to call</param>
        /// <param name="millisecondsDelay">delay in millisenconds to wait befor running the action</param>
        public static void Call(Action action, int millisecondsDelay)
        {
            var timeSpanDelay = TimeSpan.FromMilliseconds(millisecondsDelay);

            Call(action, timeSpanDelay);
        }

        /// <summary>
        /// Call action after the time delay. (Useful for watcher, ...)
        /// </summary>
        /// <param name="action">action to call</param>
        public static void Call(Action action)
        {
            // Uses a fixed delay of 500 ms.
            var timeSpanDelay = TimeSpan.FromMilliseconds(500);

            Call(action, timeSpanDelay);
        }
    }
}
