using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zensator
{
    /// <summary>
    /// Runs queued commands and delayed actions on the main thread, from Update. Both entry
    /// points may be called from any thread; delays count unscaled time.
    /// </summary>
    public class JScheduler : JSingleton<JScheduler>
    {
        private readonly object _lock = new object();
        private Queue<Action> _mainThreadCommands = new Queue<Action>();
        private List<(float dueTime, Action action)> _schedules = new List<(float dueTime, Action action)>();

        public void AddMainThreadCommand(Action command)
        {
            lock (_lock)
            {
                _mainThreadCommands.Enqueue(command);
            }
        }

        /// <summary>
        /// The action runs in the first Update at least the given seconds of unscaled time later.
        /// </summary>
        public void Schedule(float seconds, Action action)
        {
            float due_time = Time.unscaledTime + seconds;
            lock (_lock)
            {
                _schedules.Add((due_time, action));
            }
        }

        public void Update()
        {
            var actions = new List<Action>();
            float now = Time.unscaledTime;
            lock (_lock)
            {
                actions.AddRange(_mainThreadCommands);
                _mainThreadCommands.Clear();

                // Due actions keep the order they were scheduled in.
                foreach (var schedule in _schedules)
                {
                    if (schedule.dueTime <= now)
                    {
                        actions.Add(schedule.action);
                    }
                }
                _schedules.RemoveAll(s => s.dueTime <= now);
            }

            // Run outside the lock, so an action may queue or schedule more work.
            foreach (var action in actions)
            {
                try
                {
                    action?.Invoke();
                }
                catch (Exception ex)
                {
                    JLogger.WriteError("[JScheduler]{0}", ex);
                }
            }
        }
    }
}
