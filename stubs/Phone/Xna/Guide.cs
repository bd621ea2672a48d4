// Stand-in for the phone's XNA GamerServices Guide (only the screen saver switch the game sets).
namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        public static bool IsScreenSaverEnabled { get; set; } = true;
    }
}
