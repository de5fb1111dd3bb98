/*
 * Drives countdown and count-up timers from one coroutine on GameController, which ticks about
 * once per server-time second. Registering or deregistering changes a shared list and then
 * subscribes OnInitialized to UiController.InitializedEvent. That handler starts the coroutine
 * when timers exist and stops it when none remain. Each pass hands the same App.ServerNow to every
 * timer and iterates over a copy of the list, so timers may remove themselves mid-pass. A Timer
 * removes itself and calls its done callback once its end time is reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using scene;
using scene.ui;
using UnityEngine;

namespace drataVio.core
{
    public sealed class TimerController
    {
        public interface ITimer
        {
            void HandleTick(DateTime serverUtc);
        }

        public sealed class UpTimer : ITimer
        {
            public delegate void TickDelegate(double elapsedSeconds);

            private readonly TickDelegate _tick;
            private readonly DateTime _start;
            private readonly int _interval;

            public UpTimer(DateTime start, TickDelegate tick, int interval)
            {
                _start = start;
                _tick = tick;
                _interval = interval;
            }

            public void HandleTick(DateTime serverUtc)
            {
                var elapsed = serverUtc.Subtract(_start).TotalSeconds;
                // Fires when the ceiling of elapsed seconds is a multiple of the interval. With
                // interval 5, it fires at elapsed 4.3 (ceiling 5) and 9.1 (ceiling 10). An
                // interval of 0 yields NaN, so it never fires.
                if (_tick != null && Math.Ceiling(elapsed)%_interval == 0)
                {
                    _tick(elapsed);
                }
            }
        }

        public sealed class Timer : ITimer
        {
            public delegate void TickDelegate(double remaining);

            public delegate void DoneDelegate();

            private readonly DateTime _end;
            private readonly TickDelegate _tick;
            private readonly int _interval;
            private readonly DoneDelegate _done;

            public Timer(DateTime end, TickDelegate tick, int interval, DoneDelegate done)
            {
                _end = end;
                _tick = tick;
                _interval = interval;
                _done = done;
            }

            public void HandleTick(DateTime serverUtc)
            {
                var remaining = (_end - serverUtc).TotalSeconds;

                // Same ceiling test on remaining time: with interval 60 and 119.4 s left, the
                // ceiling is 120, so it fires. Tick exceptions are logged, so the end check below
                // still runs.
                if (_tick != null && Math.Ceiling(remaining)%_interval == 0)
                {
                    try
                    {
                        _tick(remaining);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }

                // Removes itself before calling done; with per-second passes, done runs on the
                // first pass at or after the end time.
                if (remaining <= 0)
                {
                    DeregisterTimer(this);
                    if (_done != null)
                    {
                        _done();
                    }
                }
            }
        }

        private static TimerController _instance;

        /// <summary>
        /// Holds both timer kinds; Tick works on a snapshot of it.
        /// </summary>
        private readonly List<ITimer> _timers = new List<ITimer>();
        /// <summary>
        /// Null while no tick loop is running.
        /// </summary>
        private Coroutine _tickCoroutine;

        private static TimerController Instance()
        {
            return _instance ?? (_instance = new TimerController());
        }

        public static UpTimer RegisterUpTimer(DateTime start, UpTimer.TickDelegate tick, int interval = 1)
        {
            var instance = Instance();
            var timer = new UpTimer(start, tick, interval);
            instance._timers.Add(timer);
            instance.HandleCoroutine();
            return timer;
        }

        public static Timer RegisterTimer(DateTime end, Timer.DoneDelegate doneDelegate)
        {
            return RegisterTimer(end, null, 1, doneDelegate);
        }

        public static Timer RegisterTimer(DateTime end, Timer.TickDelegate tickDelegate, int updateInterval = 1)
        {
            return RegisterTimer(end, tickDelegate, updateInterval, null);
        }

        public static Timer RegisterTimer(DateTime end, Timer.TickDelegate tickDelegate, int interval,
            Timer.DoneDelegate doneDelegate)
        {
            var instance = Instance();
            var timer = new Timer(end, tickDelegate, interval, doneDelegate);
            instance._timers.Add(timer);
            instance.HandleCoroutine();
            return timer;
        }

        /// <summary>
        /// Removing a timer that is not in the list leaves the list unchanged.
        /// </summary>
        public static void DeregisterTimer(ITimer timer)
        {
            var instance = Instance();
            instance._timers.Remove(timer);
            instance.HandleCoroutine();
        }

        private void OnInitialized()
        {
            // Starts the loop when timers exist and none is running; stops it when one is running
            // and the list is empty.
            if (_tickCoroutine == null && _timers.Count >= 1)
            {
                _tickCoroutine = GameController.instance.StartCoroutine(Tick());
            }
            else if (_tickCoroutine != null && _timers.Count == 0)
            {
                GameController.instance.StopCoroutine(_tickCoroutine);
                _tickCoroutine = null;
            }
        }

        private void HandleCoroutine()
        {
            UiController.InitializedEvent += OnInitialized;
        }

        private IEnumerator Tick()
        {
            // The loop exits on its own once the list empties, then subscribes OnInitialized
            // again.
            while (_timers.Count > 0)
            {
                var serverNow = App.ServerNow;
                // The snapshot lets HandleTick deregister or register timers without breaking the
                // enumeration.
                foreach (var timer in _timers.ToArray())
                {
                    try
                    {
                        timer.HandleTick(serverNow);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
                // Waits until the next whole server second; at ServerNow with 250 ms it waits 0.75
                // s.
                yield return new WaitForSeconds(1 - serverNow.Millisecond * 0.001f);
            }
            HandleCoroutine();
        }
    }
}
