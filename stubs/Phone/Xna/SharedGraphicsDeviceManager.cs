// Stand-in for the phone's SharedGraphicsDeviceManager and GraphicsDevice.SetSharingMode: they hand out
// the GraphicsDevice of StandIn.Device's MonoGame Game.
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class SharedGraphicsDeviceManager : IGraphicsDeviceService
    {
        public SharedGraphicsDeviceManager()
        {
            Current = this;
        }

        public static SharedGraphicsDeviceManager Current { get; private set; }

        public GraphicsDevice GraphicsDevice
        {
            get
            {
                StandIn.Device.Create();
                return StandIn.Device.GraphicsDevice;
            }
        }

        // Never raised: the one device lives as long as the program.
#pragma warning disable CS0067
        public event EventHandler<EventArgs> DeviceCreated;
        public event EventHandler<EventArgs> DeviceDisposing;
        public event EventHandler<EventArgs> DeviceReset;
        public event EventHandler<EventArgs> DeviceResetting;
#pragma warning restore CS0067
    }
}

namespace Microsoft.Xna.Framework.Graphics
{
    public static class GraphicsDeviceExtensions
    {
        // On: the window shows what XNA draws, sized by the current page's orientation.
        public static void SetSharingMode(this GraphicsDevice device, bool enabled)
        {
            StandIn.Device.SetSharingMode(enabled);
        }
    }
}
