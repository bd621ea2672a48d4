/*
 * Node of a waypoint graph: a position plus the IDs of its successors and of its predecessor,
 * where -1 means none.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SlXnaApp1_test
{
    public class AINode
    {
        public Vector2 Position;
        public int ID = 0; 
        public List<int> NextNodeIDs = new List<int>();

        public int PreviousID = -1;

        public AINode(Vector2 position)
        {
            Position = position;
        }
    }
}
