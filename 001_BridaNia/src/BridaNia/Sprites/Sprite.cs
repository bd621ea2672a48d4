using System.Linq;
using SlXnaApp1_test;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace BridaNia.Sprites
{
    /// <summary>
    /// Base for drawn objects; Position is the logical center and OrientedRectangle is what
    /// collisions test, so drawing may shift or rotate freely.
    /// </summary>
    public class Sprite
    {
        /* Due to the fact that we're not interersted in the position of top left point
         * of drawn rectangle, we stored the actual position of an object in origin center point.
         * 
         * To know exactly how to move and rotate a texture, use DrawShift manipulation.
         * 
         * As collision only uses oriented rectangle generated from position, we may rotate and move texture
         * as we desire without affecting movement nor collisions.
         */
        public Texture2D Texture; // graphical representation of object 
        
        // return singular rectangle, has got no other use except creation of default oriented rectangle.
        // otherwise we will use oriented rectangle object defined within the object, which is much more versatile
        public Rectangle Rect { 
            // Built from Size only, so it always starts at 0,0; the setter discards any value.
            get { return new Rectangle(0,0,(int)Size.X,(int)Size.Y); } 
            set { } 
        }
       
        // OriginCenter
        public Vector2 Position = Vector2.Zero;
        public Vector2 AnchorPoint = Vector2.Zero;
        // Hranice rotace pro otacovani ve sprite batch
        public Vector2 DrawShift = Vector2.Zero; 
        
        public Vector2 Size = new Vector2(32,32); 

        // Textura udava orientaci statického 90 ° jedno směr → doprava
        public float Rotation = 0f; 

        // Collision 4 point oriented rectangle 
        public Vector2[] OrientedRectangle = new Vector2[4];
        /// <summary>
        /// Same four-corner layout as OrientedRectangle; nothing in this class writes to it.
        /// </summary>
        public Vector2[] LastOrientedRectangle = new Vector2[4];

        public Sprite()
        {
            for (int i = 0; i < OrientedRectangle.Length; i++) OrientedRectangle[i] = new Vector2();
        }

        /// <summary>
        /// Axis-aligned box with corner 0 at Position + DrawShift, then clockwise (for y down)
        /// through +X, +X+Y and +Y; rotation is ignored.
        /// </summary>
        public void SetDefaultOrientedRectangle()
        {
            OrientedRectangle[0] = Position + DrawShift;
            OrientedRectangle[1] = OrientedRectangle[0] + new Vector2(Size.X,0);
            OrientedRectangle[2] = OrientedRectangle[0] + new Vector2(Size.X, Size.Y);
            OrientedRectangle[3] = OrientedRectangle[0] + new Vector2(0, Size.Y);
         }

        /// <summary>
        /// Separating-edge test: a.CollidesWith(b) only checks a's edges, so b's edges must be
        /// checked too, or a rotated b could report a hit that isn't there.
        /// </summary>
        public static bool IsColliding(Sprite a, Sprite b)
        {
            /* Both oriented rectangles are checked against each other's edges.
             * If any edge of either rectangle separates them, there is no collision.
             */
            if (!a.CollidesWith(b)) return false;
            if (!b.CollidesWith(a)) return false;
            // otherwise there is a collision!  :)
            return true;
        }

        /// <summary>
        /// Expects both rectangles to hold four corners in the same winding order; with reversed
        /// winding the side test would find no overlap.
        /// </summary>
        private bool CollidesWith(Sprite b)
        {
            // for every edge we check whether at least one point of object b lies on its right side.
            // if no point does, the edge separates both objects and there is no collision.
            for (int i = 0; i < 4; i++)
            {
                // move to next edge clockwise
                int j = (i + 1) % 4;

                // thisEdge defining point
                Vector2 thisEdge = OrientedRectangle[j];

                // edgeDir ... edge direction vector
                Vector2 edgeDir = OrientedRectangle[i] - OrientedRectangle[j];

                // Despite the name, this becomes true as soon as any single corner of b lies on
                // the inner side.
                bool allOnRightSide = false;
                for (int k= 0; k < 4; k++)
                    if (Operations.IsPointOnRightSide(thisEdge, edgeDir, b.OrientedRectangle[k])) allOnRightSide = true;
                
                // No corner of b is on the inner side of this edge, so the edge separates the
                // boxes.
                if (!allOnRightSide) return false;
            }
            return true;
        }
    }
}
