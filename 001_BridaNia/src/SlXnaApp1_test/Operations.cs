/*
 * Static helpers for rendering and 2D geometry. RenderTextureFromTexture copies a rectangle of a
 * texture into a new render target in two blend passes. The side tests, line projection and
 * CollisionPoint ordering feed the sprite collision search. That search samples sixteen points on
 * sprite a's outline, keeps those lying right of all four of sprite b's edges, scores each by its
 * distance to b's nearest edge and returns the largest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using BridaNia.Sprites;

namespace SlXnaApp1_test
{
    public static class Operations
    {
        /// <summary>
        /// Blend states are created on the first call and reused afterwards.
        /// </summary>
        static BlendState blendAlpha = null;
        static BlendState blendColor = null;

        /// <summary>
        /// Return part of texture in defined rectangle
        /// </summary>
        /// <param name="sourceRectangle">Rectangle of texture</param>
        /// <param name="texture">Source texture</param>
        /// <param name="content">Contentmanager</param>
        /// <param name="device">GraphicsDevice</param>
        /// <returns>New texture from source one</returns>
        public static Texture2D RenderTextureFromTexture(Rectangle sourceRectangle, Texture2D texture, ContentManager content, GraphicsDevice device)
        {
            // The caller receives this render target as the texture; the device is switched back
            // to the back buffer (null) before returning.
            RenderTarget2D result = new RenderTarget2D(device, sourceRectangle.Width, sourceRectangle.Height);

            device.SetRenderTarget(result);
            device.Clear(Color.Black);

            if (blendColor == null)
            {
                blendColor = new BlendState();
                blendColor.ColorWriteChannels = ColorWriteChannels.All;
                blendColor.AlphaDestinationBlend = Blend.One;
                blendColor.ColorDestinationBlend = Blend.One;

                // With the target cleared to opaque black, this pass writes the source colour
                // unchanged (source times destination alpha 1, plus black) while alpha saturates
                // at 1.
                blendColor.AlphaSourceBlend = Blend.DestinationAlpha;
                blendColor.ColorSourceBlend = Blend.DestinationAlpha;
            }

            SpriteBatch spriteBatch = new SpriteBatch(device);
            spriteBatch.Begin(SpriteSortMode.Immediate, blendColor);
            spriteBatch.Draw(texture, new Rectangle(0, 0, sourceRectangle.Width, sourceRectangle.Height), sourceRectangle, Color.White);
            spriteBatch.End();

            if (blendAlpha == null)
            {
                blendAlpha = new BlendState();
                // The second pass writes only the alpha channel, the source's in place of the
                // destination's, so the colours from the first pass stay.
                blendAlpha.ColorWriteChannels = ColorWriteChannels.Alpha;
                blendAlpha.AlphaDestinationBlend = Blend.Zero;
                blendAlpha.ColorDestinationBlend = Blend.One;

                blendAlpha.AlphaSourceBlend = Blend.One;
                blendAlpha.ColorSourceBlend = Blend.Zero;
            }

            spriteBatch.Begin(SpriteSortMode.Immediate, blendAlpha);
            spriteBatch.Draw(texture, new Rectangle(0, 0, sourceRectangle.Width, sourceRectangle.Height), sourceRectangle, Color.White);
            spriteBatch.End();
            spriteBatch.Dispose();

            device.SetRenderTarget(null);

            return result;
        }

        public static bool IsPointOnRightSide(Vector2 vectorStart, Vector2 vectorDirection, Vector2 point)
        {
            Vector2 intersectPoint = point - vectorStart;
            // The value is a dot product: true when the point lies ahead of vectorStart along
            // vectorDirection. With start (0,0) and direction (1,0), point (2,5) gives 2 (true),
            // (-1,5) gives -1 (false), and a point on the perpendicular gives 0 (false).
            float cross = Vector2.Dot(vectorDirection, intersectPoint);

            return (cross > 0);
        }

        public static bool IsPointOnRightSideYReversed(Vector2 vectorStart, Vector2 vectorEnd, Vector2 point)
        {
            // Negating Y turns screen coordinates, where Y grows downward, into ones where it
            // grows upward before the 2D cross product.
            vectorStart.Y *= -1;
            vectorEnd.Y *= -1;
            point.Y *= -1;

            float cross = (vectorEnd.X - vectorStart.X) * (point.Y - vectorStart.Y) - (vectorEnd.Y - vectorStart.Y) * (point.X - vectorStart.X);

            // A negative cross means the point is clockwise of start-to-end: with start (0,0) and
            // end (1,0), screen point (0,1) becomes (0,-1), giving cross -1 and true; points on
            // the line give 0 and false.
            return (cross < 0);
        }

        public static Matrix GetRotationMatrixAroundPosition(Vector2 position, float rotation)
        {
            Vector3 positionV3 = new Vector3(position.X, position.Y, 0);

            // XNA multiplies row vectors, so the leftmost matrix applies first: move the pivot to
            // the origin, rotate about Z, then move back.
            return Matrix.CreateTranslation(-positionV3) * Matrix.CreateRotationZ(rotation) * Matrix.CreateTranslation(positionV3);
        }

        public static Vector2 GetPointOnLine(Vector2 start, Vector2 end, Vector2 point)
        {
            Vector2 lineNorm = end - start;
            lineNorm.Normalize();

            // Projects the point onto the infinite line, not clamped to the segment: start (0,0),
            // end (10,0) and point (3,4) give step 3 and (3,0).
            float step = Vector2.Dot(point, lineNorm) - Vector2.Dot(start, lineNorm);

            Vector2 pointOnLine = start + (lineNorm * step);

            return pointOnLine;
        }

        public struct CollisionPoint : IComparable<CollisionPoint>
        {
            public Vector2 ColPoint;
            public Vector2 PointOnLine;

            /// <summary>
            /// Points closer to their projection on an edge line sort first.
            /// </summary>
            public int CompareTo(CollisionPoint other)
            {
                float thisDist = Vector2.Distance(ColPoint, PointOnLine);
                float otherDist = Vector2.Distance(other.ColPoint, other.PointOnLine);

                if (thisDist < otherDist)
                    return -1;
                else if (thisDist > otherDist)
                    return 1;

                return 0;
            }
        }

        public static CollisionPoint? FindTheMostCollidingPoint(Sprite a, Sprite b)
        {
            List<CollisionPoint> list = GetAllCollisionPoints(a, b);

            list.Sort();

            if (list.Count == 0)
                return null;

            // The list is sorted ascending, so the last entry has the greatest distance.
            return list[list.Count - 1];
        }

        private static List<CollisionPoint> GetAllCollisionPoints(Sprite a, Sprite b)
        {
            List<CollisionPoint> result = new List<CollisionPoint>();
            List<Vector2> testPoints = new List<Vector2>();

            // get collision points of rectangle
            for (int i = 0; i < 4; i++)
                testPoints.Add(a.OrientedRectangle[i]);

            // get points inside lines to have more collision points
            for (int i = 0; i < 4; i++)
            {
                int nextIndex = (i + 1) % 4;

                Vector2 start = a.OrientedRectangle[i];
                Vector2 end = a.OrientedRectangle[nextIndex];

                // Three inner points per edge plus the four corners make sixteen test points.
                testPoints.AddRange(ReturnInsideLinePoints(start, end, 3));
            }

            // check all points with all car (b) lines
            foreach (Vector2 point in testPoints)
            {
                List<CollisionPoint> tempList = new List<CollisionPoint>();

                for (int i = 0; i < 4; i++)
                {
                    int nextIndex = (i + 1) % 4;

                    // if point is on the right side of b line then is = point is colliding
                    if (Operations.IsPointOnRightSideYReversed(b.OrientedRectangle[i], b.OrientedRectangle[nextIndex], point))
                    {
                        CollisionPoint p;
                        p.ColPoint = point;
                        p.PointOnLine = Operations.GetPointOnLine(b.OrientedRectangle[i], b.OrientedRectangle[nextIndex], point);

                        tempList.Add(p);
                    }
                }

                // The point counts only when it is right of all four of b's edges; its nearest
                // edge, first after sorting, gives its score.
                if (tempList.Count == 4)
                {
                    tempList.Sort();
                    result.Add(tempList[0]);
                }
            }

            return result;
        }

        public static List<Vector2> ReturnInsideLinePoints(Vector2 start, Vector2 end, int n)
        {
            List<Vector2> result = new List<Vector2>();
            // The segment is cut into n+1 equal steps and only the n inner points are added, e.g.
            // (0,0) to (8,0) with n 3 gives (2,0), (4,0), (6,0); n 0 gives an empty list.
            Vector2 dif = (end - start) / (n + 1);

            for (int i = 1; i < n + 1; i++)
                result.Add(start + (dif * i));

            return result;
        }
    }
}
