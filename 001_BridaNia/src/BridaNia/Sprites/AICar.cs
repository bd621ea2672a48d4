/*
 * Steers a computer-driven car along a graph of waypoint nodes, with one call of MoveObjectByPath
 * per frame. The car heads straight for its current target node and picks a random successor once
 * it comes within reach. It eases its heading toward the next leg over a stretch of travel set by
 * its own height. Speed rises toward a per-car limit and drops before sharp turns, judged by the
 * angle at the target node. Turn progress lives in fields that persist between frames, and each
 * step ends by rebuilding the collision rectangle from the new pose.
 */
using System;
using System.Collections.Generic;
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
    public class AICar : CarItem
    {
        /// <summary>
        /// One generator per car; FindNextNode uses it each time it chooses among a node's
        /// successors.
        /// </summary>
        Random rnd;
        bool nowRotating = false;
        /// <summary>
        /// Path length still to travel in the current turn; it counts down by the distance moved
        /// each frame.
        /// </summary>
        float rotationDistance = 0;
        float wholeRotationDistance = 0;
        /// <summary>
        /// Signed turn wrapped into [-π, π], so the car takes the shorter way round.
        /// </summary>
        float wholeRotationAngle = 0;
        float startRotationAngle = 0;
        const float NEXT_NODE_DISTANCE = 20;
        const float REACT_DISTANCE = 200;
        const float BRAKE_ANGLE = 3; //v radianech
        /// <summary>
        /// Selects which dictionary of the paths array this car follows.
        /// </summary>
        public int PathIndex = 0;
        /// <summary>
        /// Fallback node ID, used whenever the current or next ID is absent from the path.
        /// </summary>
        public int PathStartPosition = 0;
        public int PathPosition = 0;
        // zapne se, až se auto dostane na první node a pak se už nikdy nevypne
        public bool ActivationRadius = false;
        public bool AvoidCars = false;

        public AICar() { rnd = new Random(); }

        public void MoveObjectByPath(Dictionary<int, AINode>[] paths, GameTimerEventArgs e, float fpsCoef)
        {
            Dictionary<int, AINode> path = paths[PathIndex];
            // Turn length scales with sprite height: with Size.Y = 100, kolik = 36 and a full turn
            // spans 72 units of travel. Size follows SelectCarTexture, so switching the lights
            // changes it.
            float kolik = Size.Y * 0.5f * 0.9f  * 0.8f;
            wholeRotationDistance = kolik * 2;
            
            // Repairs PathPosition against the path; nothing moves when the path has no nodes.
            if (!CheckPathPosition(path, ref PathPosition)) return;

            Vector2 firstPosition = path[PathPosition].Position;
            float distance = Vector2.Distance(Position, firstPosition);

            // The node counts as reached once it is closer than NEXT_NODE_DISTANCE.
            if (distance < NEXT_NODE_DISTANCE)
            {
                PathPosition = FindNextNode(path, PathPosition);
                firstPosition = path[PathPosition].Position;
                BrakeOn = false;

                if (nowRotating)
                {
                    // A turn already under way is restarted toward the new target with at least
                    // half the full length left, so its progress starts at 0.5 or less.
                    rotationDistance = Math.Max(rotationDistance, kolik);

                    FindNewRotation(Position, firstPosition);
                }
            }

            // This is the look-ahead node for the turn and braking checks. It is drawn at random
            // anew every frame, so for a node with several successors it need not be the one
            // chosen when the target is reached.
            int nextNode = FindNextNode(path, PathPosition);
            Vector2 nextPosition = path[nextNode].Position;

            // Within kolik + 25 units of the target, the car starts turning toward the leg after
            // it, over the full length, so progress starts at 0.
            if (distance < kolik+25 && !nowRotating)
            {
                rotationDistance = kolik * 2;
                FindNewRotation(firstPosition, nextPosition);
            }

            // Points from the target back to the car; the car moves by subtracting this, so it
            // travels toward the target.
            Vector2 direction = Position - firstPosition;
            direction.Normalize();
            
            float Acceleration = 0.038f;
            float maxSpeed = MAX_SPEED * SpeedCoef;

            // Each frame adds 0.038 × Throttle/44 × fpsCoef while Speed is at or below the limit;
            // with Throttle 32 that is about 0.0276 at fpsCoef 1.
            if (Speed <= maxSpeed)
                Speed += Acceleration * (Throttle / MAX_THROTTLE) * fpsCoef;
            Speed = Math.Max(Speed, MAX_REVERSE_SPEED);

            
            //zpomaleni pred zatackou
            Vector2 direction1 = nextPosition - firstPosition;
            Vector2 direction2 = Position - firstPosition;
            direction1.Normalize();
            direction2.Normalize();
            // Cosine of the angle at the target between the car and the next node: about -1 when
            // the next leg continues straight on, 0 for a right-angle turn, and near 1 for a
            // U-turn.
            float angle = Vector2.Dot(direction1, direction2);

            // Braking starts within half of this distance: for a right-angle turn, (0 + 0.2 + 0.6)
            // × 300 = 240, so within 120 units. Below -0.8 the border is negative and the car
            // never brakes.
            float brakeRadBorder = (angle+DECCELERATION_START+0.6f) * REACT_DISTANCE*1.5f; 
	
            // uplne v koncich
            if (Vector2.Distance(Position,firstPosition) < brakeRadBorder/2)
            {
                // Only turns of more than about 79 degrees brake; each such frame takes
                // THROTTLE_COEF off Speed while Speed is at least 0.3.
                if (angle > -0.2f)
                {
                    BrakeOn = true;
                    if (Speed >= 0.3) Speed -= THROTTLE_COEF;
                }
            }

            // Step length is 1.5 × fpsCoef × Speed / MAX_SPEED: at Speed 3.5 and fpsCoef 1 the car
            // moves 1.5 units.
            Vector2 newCarVelocity = direction * 1.5f * fpsCoef / MAX_SPEED * Speed;
            Position -= newCarVelocity;

            //rotace
            if (nowRotating)
            {
                // Progress through the turn before and after this frame's movement, running from 0
                // at the start to 1 at the end.
                float rotationDistanceRatio1 = 1f - rotationDistance / wholeRotationDistance;
                rotationDistance -= newCarVelocity.Length();
                float rotationDistanceRatio2 = 1f - rotationDistance / wholeRotationDistance;
               
                // Heading follows the linear progress plus a term scaled by this frame's progress
                // step and by sin(π × progress), which is zero at both ends of the turn.
                float angleMod = wholeRotationAngle * (rotationDistanceRatio2 - rotationDistanceRatio1);

                angleMod = angleMod * (float)Math.Sin((Math.PI * rotationDistanceRatio2));

                angleMod = angleMod * (float)Math.PI / 2;

                Rotation = startRotationAngle + wholeRotationAngle * rotationDistanceRatio1 + angleMod;
           

                // Near the end the heading snaps to the exact target and turning stops, so
                // rounding leaves no residue.
                if (rotationDistanceRatio2 > 0.999f)
                {
                    Rotation = startRotationAngle + wholeRotationAngle;
                    nowRotating = false;
                }

            }
            
            SetupOrientedRectangle();
        }

        private void FindNewRotation(Vector2 firstPosition, Vector2 nextPosition)
        {
            // Vector from the next node back to the first; its atan2 less π/2 becomes the target
            // Rotation.
            Vector2 direction = firstPosition-nextPosition;

            //magicky natoceni grafiky sedan smerem doleva kvuli rotaci
            float wholeRAngle = (float)Math.Atan2(direction.Y, direction.X) - (float)Math.PI / 2f;
            
            startRotationAngle = Rotation;

            // Example: Rotation 3 and a target of -3 give -6, which wraps to about 0.28, a short
            // turn the other way.
            wholeRotationAngle = wholeRAngle - Rotation;
            //nejmensi uhel otoceni
            if (wholeRotationAngle > (float)Math.PI)
                wholeRotationAngle -= (float)Math.PI * 2;
            if (wholeRotationAngle < -(float)Math.PI)
                wholeRotationAngle += (float)Math.PI * 2;

            nowRotating = true;
        }

        //najde další node náhodně z navazujících node; pokud node žádný další nemá, použije startovní pozici
        private int FindNextNode(Dictionary<int, AINode> path, int pathPosition)
        {
            int newPosition = 0;

            int neco = path[pathPosition].NextNodeIDs.Count;


            // A node without successors yields -1, which CheckPathPosition replaces with
            // PathStartPosition or with the first key.
            if (neco > 0)
            {
                int i= rnd.Next(path[pathPosition].NextNodeIDs.Count);
                newPosition = path[pathPosition].NextNodeIDs[i];
            }
            else
                newPosition = -1;
            
            CheckPathPosition(path, ref newPosition);
            return newPosition;
        }

        //zkontroluje zda se v path nachazi PathPosition a pokud ne, nastavi startovni pozici
        private bool CheckPathPosition(Dictionary<int, AINode> path, ref int PathPosition)
        {
            // If PathStartPosition is also missing but the path isn't empty, its first node is used.
            if (!path.ContainsKey(PathPosition))
            {
                // The ref parameter shadows the PathPosition field, so a call from FindNextNode
                // repairs only the local candidate ID.
                if (!path.ContainsKey(PathStartPosition))
                {
                    if (path.Count > 0)
                        PathPosition = path.Keys.First();
                    else
                        return false;
                }
                else
                    PathPosition = PathStartPosition;
            }

            // Reached whenever the path has at least one node; the ID is valid by this point.
            return true;
        }

        // na 8 levelu se phyruška objevuje před domem. muselo se to fixnout
        public void FixLevel8Start(Dictionary<int, AINode> path)
        {
            // Moves a car that starts on any of the three listed node IDs to node 0; other
            // positions are untouched.
            if (PathPosition == 36 ||
                PathPosition == 39 ||
                PathPosition == 30)
                PathPosition = 0;
        }
        // phyruška někdy zůstává stát na startu
        public void FixLevel3Start(Dictionary<int, AINode> path)
        {
            // Only start node 0 is remapped, to node 1.
            if (PathPosition == 0)
                PathPosition = 1;
        }
        // phyruška někdy zůstává stát na startu
        public void FixLevel1Start(Dictionary<int, AINode> path)
        {
            // The checks run in order, but no target ID is tested again afterwards, so at most one
            // remap applies.
            if (PathPosition == 41)
                PathPosition = 35;
            if (PathPosition == 40)
                PathPosition = 42;
            if (PathPosition == 0)
                PathPosition = 1;
        }
        //fabia levý pruh, co to na startu bere?
        public void FixLevel5Start(Dictionary<int, AINode> path)
        {
            // Advances one random step from the current node, with the same fallback as
            // FindNextNode when there is no successor.
            PathPosition = FindNextNode(path, PathPosition);
        }
    }

}
