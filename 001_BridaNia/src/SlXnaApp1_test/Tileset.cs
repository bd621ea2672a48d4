/*
 * Loads a tileset image, with the last four characters of its name removed, and maps global tile
 * IDs to 32-pixel source rectangles in row-major order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SlXnaApp1_test
{
    public class Tileset
    {
        public Texture2D Texture;
        public int TileWidth = 32; 
        public int FirstGID = 1;

        public Tileset(string imageName, int firstgid, ContentManager content)
        {
            FirstGID = firstgid;
            Texture = content.Load<Texture2D>("Maps\\" + imageName.Substring(0, imageName.Length - 4));
        }

        public Rectangle ReturnSourceRect(int tileID)
        {
            // Example: FirstGID 1 and a 256 px wide texture give 8 columns; tileID 10 becomes
            // index 9, column 1, row 1, rectangle (32,32,32,32).
            int id = tileID - FirstGID;
            int tWidth = Texture.Width / TileWidth;
            int x = id % tWidth;
            int y = id / tWidth;

            return new Rectangle(x * TileWidth, y * TileWidth, TileWidth, TileWidth);
        }
    }
}
