// Stand-in for the phone-only XNA GameTimer (Microsoft.Xna.Framework.Interop); StandIn.Device drives it.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework
{
    public class GameTimerEventArgs : EventArgs
    {
        public GameTimerEventArgs()
        {
        }

        public GameTimerEventArgs(TimeSpan totalTime, TimeSpan elapsedTime)
        {
            TotalTime = totalTime;
            ElapsedTime = elapsedTime;
        }

        public TimeSpan TotalTime { get; private set; }
        public TimeSpan ElapsedTime { get; private set; }
    }

    public sealed class GameTimer
    {
        // Started timers, in the order they were started.
        internal static readonly List<GameTimer> Started = new List<GameTimer>();

        private TimeSpan pending = TimeSpan.Zero;

        public TimeSpan UpdateInterval { get; set; } = TimeSpan.FromTicks(333333);

        public event EventHandler<EventArgs> FrameAction;
        public event EventHandler<GameTimerEventArgs> Update;
        public event EventHandler<GameTimerEventArgs> Draw;

        public void Start()
        {
            if (!Started.Contains(this))
                Started.Add(this);
        }

        public void Stop()
        {
            Started.Remove(this);
        }

        // One frame: FrameAction, an Update per whole UpdateInterval of the time gathered so far
        // (or one with the frame's time when none fits), then Draw when draw is set.
        internal void Frame(TimeSpan total, TimeSpan elapsed, bool draw)
        {
            FrameAction?.Invoke(this, EventArgs.Empty);
            pending += elapsed;
            if (pending < UpdateInterval)
            {
                Update?.Invoke(this, new GameTimerEventArgs(total, pending));
                pending = TimeSpan.Zero;
            }
            while (pending >= UpdateInterval && Started.Contains(this))
            {
                pending -= UpdateInterval;
                Update?.Invoke(this, new GameTimerEventArgs(total, UpdateInterval));
            }
            if (draw && Started.Contains(this))
                Draw?.Invoke(this, new GameTimerEventArgs(total, elapsed));
        }
    }
}
