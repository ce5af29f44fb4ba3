using System;
using System.Collections.Generic;
using System.Threading;

namespace Ixsato.Licence.Common.Utils
{
    public static class ActionTime
    {
        /// <summary>
        /// Every timer is kept here so it stays referenced until it fires; a System.Threading.Timer
        /// with no live reference can be collected before its callback runs. Entries are never
        /// removed, so the list grows by one per call.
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
            var timer = new Timer(state =>
            {
                action();
            }, null, timeSpanDelay, Timeout.InfiniteTimeSpan);

            // The lock guards the shared list, since calls can come from several threads at once.
            lock (lockobj)
                _timers.Add(timer);
        }

        /// <summary>
        /// Call action after the time delay. (Usefull for watcher, ...)
        /// </summary>
        /// <param name="action">action to call</param>
        /// <param name="millisecondsDelay">delay in millisenconds to wait befor running the action</param>
        public static void Call(Action action, int millisecondsDelay)
        {
            var timeSpanDelay = TimeSpan.FromMilliseconds(millisecondsDelay);

            var timer = new Timer(state =>
            {
                action();
            }, null, timeSpanDelay, Timeout.InfiniteTimeSpan);

            lock (lockobj)
                _timers.Add(timer);
        }

        /// <summary>
        /// Call action after the time delay. (Useful for watcher, ...)
        /// </summary>
        /// <param name="action">action to call</param>
        public static void Call(Action action)
        {
            // Uses a fixed delay of 500 ms.
            var timeSpanDelay = TimeSpan.FromMilliseconds(500);

            var timer = new Timer(state =>
            {
                action();
            }, null, timeSpanDelay, Timeout.InfiniteTimeSpan);

            lock (lockobj)
                _timers.Add(timer);
        }
    }
}
