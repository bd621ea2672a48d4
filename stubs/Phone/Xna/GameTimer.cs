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
        private TimeSpan lastTotal = TimeSpan.Zero;
        private TimeSpan lastElapsed = TimeSpan.Zero;
        private bool advanced = false;

        public TimeSpan UpdateInterval { get; set; } = TimeSpan.FromTicks(333333);

        public event EventHandler<EventArgs> FrameAction;
        public event EventHandler<GameTimerEventArgs> Update;
        public event EventHandler<GameTimerEventArgs> Draw;

        public void Start()
        {
            if (!Started.Contains(this))
            {
                Started.Add(this);
                advanced = false;
            }
        }

        public void Stop()
        {
            Started.Remove(this);
        }

        // A frame's update: FrameAction, then an Update per whole UpdateInterval of the time
        // gathered so far (or one with the frame's time when none fits).
        internal void Advance(TimeSpan total, TimeSpan elapsed)
        {
            advanced = true;
            lastTotal = total;
            lastElapsed = elapsed;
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
        }

        // A frame's draw, once the timer has had its first update.
        internal void RaiseDraw()
        {
            if (advanced)
                Draw?.Invoke(this, new GameTimerEventArgs(lastTotal, lastElapsed));
        }
    }
}
