using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SlXnaApp1_test;

namespace BridaNia.Sprites
{
    /// <summary>
    /// Walks the nodes of one path: at a fork it picks a branch at random, at a node with no next
    /// nodes it turns back, and at a node with PreviousID -1 it turns forward again.
    /// </summary>
    public class Pedestrian : Sprite
    {
        const float SPEED = 0.3f;
        const double ANIMATION_TIME = 300;

        double actualTime = 0;
        int animIndex = 0;
        Random rnd = new Random();
        bool frontDirection = true;

        public int PathIndex = 0;
        public int PathStartPosition = 0;
        public int PathPosition = 0;

        public Texture2D[] Textures = new Texture2D[4];

        /// <summary>
        /// Update current texture of pedestrian
        /// </summary>
        /// <param name="e">Current time and gameframe</param>
        public void ActualizeTexture(GameTimerEventArgs e)
        {
            actualTime += e.ElapsedTime.TotalMilliseconds;

            if (actualTime > ANIMATION_TIME)
            {
                // Subtracting instead of zeroing keeps the leftover time, so frames change every
                // 300 ms on average; at most one frame is advanced per call.
                actualTime -= ANIMATION_TIME;

                animIndex++;
                if (animIndex >= Textures.Length) animIndex = 0;

                Texture = Textures[animIndex];
            }
        }

        /// <summary>
        /// Moves object(pedestrian) on map
        /// </summary>
        /// <param name="paths">Pathes</param>
        /// <param name="e">Time and frames</param>
        /// <param name="fpsCoef">Frame rate coefficient</param>
        public void MoveObjectByPath(Dictionary<int, AINode>[] paths, GameTimerEventArgs e, float fpsCoef)
        {
            Dictionary<int, AINode> path = paths[PathIndex];

            // check if PathPosition is in path
            if (!CheckPathPosition(path, ref PathPosition)) return;

            Vector2 nextPosition = path[PathPosition].Position;
            float distance = Vector2.Distance(Position, nextPosition);

            // if is distance less than 1px (1 tile = 32px) go to next point
            if (distance < SPEED)
            {
                MoveToNextNode(path, ref nextPosition);
            }
            Vector2 direction = Position - nextPosition;

            // change sprite orientation
            Rotation = (float)Math.Atan2(direction.Y, direction.X) - MathHelper.PiOver2;

            // if player backs when is in curve then is not enought distance and you must move to next position immediatly
            if (!IsAngleOrthogonal())
            {
                Position = path[PathPosition].Position;
                MoveToNextNode(path, ref nextPosition);
                direction = Position - nextPosition;
                Rotation = (float)Math.Atan2(direction.Y, direction.X) - MathHelper.PiOver2; ;
            }

            Vector2 posMove = direction;

            posMove.Normalize();
            // direction points from the target to the sprite, so subtracting it moves toward the
            // target by SPEED * fpsCoef, e.g. 0.3 * 2 = 0.6 px.
            Position -= (posMove * SPEED * fpsCoef);
        }

        private void MoveToNextNode(Dictionary<int, AINode> path, ref Vector2 nextPosition)
        {
            // Turning forward is checked first, so a node with PreviousID -1 and no next nodes
            // ends up walking backward.
            if (!frontDirection && path[PathPosition].PreviousID == -1) frontDirection = true;

            if (frontDirection && path[PathPosition].NextNodeIDs.Count == 0) frontDirection = false;

            if (frontDirection)
            {
                // Each branch has the same chance of being chosen.
                int next = rnd.Next(path[PathPosition].NextNodeIDs.Count);
                PathPosition = path[PathPosition].NextNodeIDs[next];
            }
            else
                PathPosition = path[PathPosition].PreviousID;

            // An ID that is not in the path sends the pedestrian back to PathStartPosition.
            CheckPathPosition(path, ref PathPosition);

            nextPosition = path[PathPosition].Position;
        }

        /// <summary>
        /// True if angle of player is like on line (0, 90, 180,...)
        /// </summary>
        private bool IsAngleOrthogonal()
        {
            if (Rotation < 0) Rotation += MathHelper.TwoPi;

            bool isOrthogonal = false;
            float allowedRotMin = (float)(Math.PI / 16);

            if (Math.Abs(Rotation - 0) < allowedRotMin)
                isOrthogonal = true;
            else if (Math.Abs(Rotation - (MathHelper.PiOver2)) < allowedRotMin)
                isOrthogonal = true;
            else if (Math.Abs(Rotation - MathHelper.Pi) < allowedRotMin)
                isOrthogonal = true;
            else if (Math.Abs(Rotation - MathHelper.Pi - MathHelper.PiOver2) < allowedRotMin)
                isOrthogonal = true;
            else if (Math.Abs(Rotation - MathHelper.TwoPi) < allowedRotMin)
                isOrthogonal = true;
            else
                isOrthogonal = false;

            return isOrthogonal;
        }

        /// <summary>
        /// Check if pathPosition exists in path
        /// </summary>
        /// <param name="path">Path</param>
        /// <param name="PathPosition">Path pos</param>
        /// <returns>True if pathPosition exists in path</returns>
        private bool CheckPathPosition(Dictionary<int, AINode> path, ref int PathPosition)
        {
            // Keeps the position if it exists, otherwise falls back to PathStartPosition, or to the
            // path's first node when that is missing too; returns false only when the path is empty.
            if (!path.ContainsKey(PathPosition))
                if (!path.ContainsKey(PathStartPosition))
                    if (path.Count > 0) PathPosition = path.Keys.First();
                    else return false;
                else
                    PathPosition = PathStartPosition;

            return true;
        }
    }
}
