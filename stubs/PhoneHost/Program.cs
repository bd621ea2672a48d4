// Stand-in for the phone's start of the app: starts App (or a named XNA Game) and reads typed commands.
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace StandIn
{
    static class Program
    {
        public static void Main(string[] args)
        {
            // The app reads Resources/... and Content/... relative to its own folder.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            if (args.Length > 0)
            {
                Type type = typeof(LantaTix.App).Assembly.GetType(args[0], true);
                using (Game game = (Game)Activator.CreateInstance(type))
                {
                    // The phone's Back key (GamePad Back, which ends the game) is Escape here:
                    // DesktopGL does not map Escape to GamePad Back.
                    game.Window.KeyDown += (sender, e) =>
                    {
                        if (e.Key == Keys.Escape)
                            game.Exit();
                    };
                    game.Run();
                }
                return;
            }
            Device.Create();
            LantaTix.App app = new LantaTix.App();
            Phone.Start(app);
            Device.Run(app);
        }
    }
}
