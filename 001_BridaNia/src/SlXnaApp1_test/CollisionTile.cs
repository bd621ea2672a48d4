/*
 * Collision shape of one tile as line segments, each with two end points and a normal that
 * defaults to minus X.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SlXnaApp1_test
{
    public class CollisionTile
    {
        public class Segment
        {
            public Vector2 StartPoint = Vector2.Zero;
            public Vector2 EndPoint = Vector2.Zero;
            public Vector2 NormalVector = -Vector2.UnitX;
        }

        public List<Segment> Segments = new List<Segment>();
    }
}
