/*
 * Measures and draws the frame rate. Draw counts frames and Update accumulates elapsed time. Once
 * more than one second has gathered, the count becomes frameRate and restarts, so the figure shown
 * is the previous second's Draw count and stays 0 during the first second. LoadContent must run
 * before Draw, since Draw uses the font it loads.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace BridaNia
{
    public class DisplayFramerate
    {
        // Game framerate
        private int frameRate = 0;
        private int frameCounter = 0;
        private TimeSpan elapsedTime = TimeSpan.Zero;
        public bool ContentLoaded = false;

        private ContentManager content; 
        private SpriteFont spriteFont;

        public DisplayFramerate(ContentManager contentManager)
        {
            content = contentManager; 
        }
        
        public void LoadContent()
        {
            spriteFont = content.Load<SpriteFont>("Fonts\\FpsFont");

            ContentLoaded = true;
        }

        public void UnloadContent()
        {
            // Unload releases everything loaded through this ContentManager, not only the font.
            content.Unload();

            ContentLoaded = false;
        }


        public void Update(GraphicsDevice device, GameTimerEventArgs e)
        {
            elapsedTime += e.ElapsedTime;
            
            if (elapsedTime > TimeSpan.FromSeconds(1))
            {
                // Subtracting one second instead of resetting keeps the overshoot, e.g. 1.02 s
                // leaves 0.02 s for the next second.
                elapsedTime -= TimeSpan.FromSeconds(1);
                frameRate = frameCounter;
                frameCounter = 0;
            }
        }

        public void Draw(GraphicsDevice device, SpriteBatch spriteBatch, GameTimerEventArgs e)
        {
            frameCounter++;

            string fps = "fps: " + frameRate;

            spriteBatch.Begin();
            // The black copy one pixel down and right, drawn first, gives the white text a shadow.
            spriteBatch.DrawString(spriteFont, fps, new Vector2(9, 9), Color.Black);
            spriteBatch.DrawString(spriteFont, fps, new Vector2(8, 8), Color.White);
            spriteBatch.End();
            

            // Reset render states because sprite batch doesn't set them back correctly.
            device.BlendState = BlendState.Opaque;
            device.DepthStencilState = DepthStencilState.Default;
            device.SamplerStates[0] = SamplerState.LinearWrap;

        }
    }
}
