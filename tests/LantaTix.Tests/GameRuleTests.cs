using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BridaNia;
using BridaNia.Sprites;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SlXnaApp1_test;
using StandIn;
using Xunit;
using static LantaTix.Tests.PhoneRun;

namespace LantaTix.Tests
{
    // The rules the race rests on: the tilt's smoothing, collision geometry, map loading, walls.
    public class GameRuleTests
    {
        static Sprite Square(float x, float y, float size)
        {
            Sprite s = new Sprite { Position = new Vector2(x, y), Size = new Vector2(size, size) };
            s.SetDefaultOrientedRectangle();
            return s;
        }

        // Corners clockwise on the screen, as SetDefaultOrientedRectangle and the cars make them.
        static Sprite Quad(params float[] xy)
        {
            Sprite s = new Sprite();
            for (int i = 0; i < 4; i++)
                s.OrientedRectangle[i] = new Vector2(xy[2 * i], xy[2 * i + 1]);
            return s;
        }

        static Sprite Diamond(float x, float y, float r)
        {
            return Quad(x, y - r, x + r, y, x, y + r, x - r, y);
        }

        // GameScreen's test of a point against the wall segments of its collision tile.
        static bool WallAt(Map map, Vector2 point)
        {
            GameScreen screen = new GameScreen(null);
            typeof(GameScreen).GetField("map", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(screen, map);
            object[] args = { point, new List<Point> { new Point((int)point.X / 32, (int)point.Y / 32) }, null, null };
            return (bool)typeof(GameScreen).GetMethod("TestCollisionPoint", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(screen, args);
        }

        static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.True(Vector3.Distance(expected, actual) < 1e-4f, actual.ToString());
        }

        [Fact]
        public void AccelerometerAveragesTenReadingsAndIgnoresSmallChanges()
        {
            Start();
            AccelerometerInput input = new AccelerometerInput();
            input.StartReading();
            Func<float, float, float, int, Vector3> read = (x, y, z, frames) =>
            {
                Device.Tilt = new Vector3(x, y, z);
                for (int i = 0; i < frames; i++)
                    Device.Step(Frame);
                return input.Value;
            };
            Near(new Vector3(0.5f, -0.5f, -1), read(0.5f, -0.5f, -1, 1));
            Near(new Vector3(0.48f, -0.48f, -0.99f), read(0.3f, -0.3f, -0.9f, 1));
            Near(new Vector3(0.3f, -0.3f, -0.9f), read(0.3f, -0.3f, -0.9f, 9));
            // Under 0.03 from the reading it replaces, X and Y keep the old one; Z always follows.
            Near(new Vector3(0.3f, -0.3f, -0.92f), read(0.32f, -0.28f, -0.92f, 10));
            Near(new Vector3(0.34f, -0.26f, -0.92f), read(0.34f, -0.26f, -0.92f, 10));
        }

        [Fact]
        public void SpritesCollideOnlyWhenNoEdgeOfEitherSeparatesThem()
        {
            Sprite square = Square(0, 0, 10);
            Assert.True(Sprite.IsColliding(square, Square(5, 5, 10)));
            Assert.False(Sprite.IsColliding(square, Square(11, 0, 10)));
            Assert.True(Sprite.IsColliding(square, Diamond(12, 12, 7)));
            // Only the diamond's edge x + y = 21 separates it from the square's corner (10, 10).
            Assert.False(Sprite.IsColliding(square, Diamond(14, 14, 7)));
            Assert.False(Sprite.IsColliding(Diamond(14, 14, 7), square));
        }

        [Fact]
        public void OperationsTellTheSideOfALineAndProjectOntoIt()
        {
            // Screen coordinates: along +X, the right side is +Y; points on the line are on neither.
            Assert.True(Operations.IsPointOnRightSideYReversed(Vector2.Zero, Vector2.UnitX, new Vector2(0, 1)));
            Assert.False(Operations.IsPointOnRightSideYReversed(Vector2.Zero, Vector2.UnitX, new Vector2(0, -1)));
            Assert.False(Operations.IsPointOnRightSideYReversed(Vector2.Zero, Vector2.UnitX, new Vector2(5, 0)));
            Near(new Vector3(2, 4, 0), new Vector3(Operations.GetPointOnLine(new Vector2(2, 1), new Vector2(2, 9), new Vector2(7, 4)), 0));
            Near(new Vector3(5, 5, 0), new Vector3(Operations.GetPointOnLine(Vector2.Zero, new Vector2(10, 10), new Vector2(0, 10)), 0));
        }

        [Fact]
        public void MostCollidingPointIsTheDeepestWithItsFootOnTheNearestEdge()
        {
            Sprite wall = Square(0, 0, 100);
            // Inside points of the quad (corners and three per edge) lie 3 to 12 left of the edge x = 100.
            Operations.CollisionPoint? point = Operations.FindTheMostCollidingPoint(Quad(92, 40, 112, 40, 112, 60, 88, 60), wall);
            Assert.Equal(new Vector2(88, 60), point.Value.ColPoint);
            Assert.Equal(new Vector2(100, 60), point.Value.PointOnLine);
            Assert.Null(Operations.FindTheMostCollidingPoint(Square(101, 40, 20), wall));
        }

        [Fact]
        public void MapLoadsLayersObjectsPathsAndCollisions()
        {
            App app = Start();
            Map map = new Map();
            map.LoadContent(11, "yeti", app.Content, Device.GraphicsDevice);
            Assert.Equal(new[] { 14, 56, 32, 2, 14, 210, 2100, 120 },
                new[] { map.Width, map.Height, map.TileWidth, map.BestTime, map.WorstTime, map.MinScore, map.MaxScore, map.Timeout });

            // Layers are [column, row]: the walls are columns 3 and 10 and rows 0-1 and 54-55.
            Assert.Equal(new[] { 14, 56 }, new[] { map.OverlayIDs.GetLength(0), map.OverlayIDs.GetLength(1) });
            Assert.Equal(new[] { 3, 1, 5 }, new[] { map.BackgroundIDs[3, 30], map.BackgroundIDs[5, 30], map.BackgroundIDs[12, 30] });
            Assert.Equal(new[] { 7, 8, 9, 10, 0 },
                new[] { map.CollisionsIDs[3, 30], map.CollisionsIDs[10, 30], map.CollisionsIDs[5, 0], map.CollisionsIDs[5, 55], map.CollisionsIDs[5, 30] });

            Assert.Equal(new Vector2(207, 1688), map.Car.Position);
            Assert.Equal(0.93f, map.Car.DefaultSpeedCoef);
            Assert.Equal(new[] { 1, 2, 1, 3, 3, 0, 4 }, new[] { map.AICars.Count, map.Pedestrians.Count, map.Boosters.Count,
                map.Warnings.Count, map.Canals.Count, map.Flags.Count, map.TrackpointItems.Count });
            Assert.Equal(new Vector2(128, 640), map.Finish.Position);
            Assert.Equal(new Vector2(192, 64), map.Finish.Size);

            // Path 0 is a loop of nodes 1-4; path 1 runs 1 -> 2, whose default next (3) does not exist.
            AINode[] loop = Enumerable.Range(1, 4).Select(id => map.Paths[0][id]).ToArray();
            Assert.Equal(new[] { 2, 3, 4, 1 }, loop.Select(n => n.NextNodeIDs.Single()));
            Assert.Equal(new[] { 4, 1, 2, 3 }, loop.Select(n => n.PreviousID));
            Assert.Equal(new[] { 2 }, map.Paths[1][1].NextNodeIDs);
            Assert.Empty(map.Paths[1][2].NextNodeIDs);
            Assert.Equal(new[] { -1, 1 }, new[] { map.Paths[1][1].PreviousID, map.Paths[1][2].PreviousID });
            Assert.All(map.Paths.Skip(2), Assert.Empty);

            // Each wall tile's segment runs along its road edge, the wall on its right.
            Assert.Equal(64, map.CollisionTileSize);
            Assert.True(WallAt(map, new Vector2(127, 960)) && WallAt(map, new Vector2(321, 960)));
            Assert.True(WallAt(map, new Vector2(200, 63)) && WallAt(map, new Vector2(200, 1729)));
            Assert.False(WallAt(map, new Vector2(200, 960)));
            // A stored normal is a direction: its Y flips sign as the points' Y flips against the tile.
            Assert.Equal(new[] { Vector2.UnitX, -Vector2.UnitX, Vector2.UnitY, -Vector2.UnitY },
                map.CollisionTiles.Take(4).Select(t => t.Segments.Single().NormalVector));
        }

        // A tile cut from the tileset (no HQ image in the content) keeps the tileset's transparency.
        [Fact]
        public void TileCutFromTilesetKeepsItsTransparency()
        {
            App app = Start();
            Texture2D tileset = new Texture2D(Device.GraphicsDevice, 3, 1);
            tileset.SetData(new[] { Color.Red, Color.Transparent, Color.Blue });
            Texture2D tile = new Map().RenderTextureFromTileset(new Rectangle(1, 0, 2, 1), tileset, 1, app.Content, Device.GraphicsDevice);
            Color[] pixels = new Color[2];
            tile.GetData(pixels);
            Assert.Equal(new[] { Color.Transparent, Color.Blue }, pixels);
        }

        static Dictionary<int, AINode> Path(params float[] xy)
        {
            Dictionary<int, AINode> path = new Dictionary<int, AINode>();
            for (int id = 1; id <= xy.Length / 2; id++)
                path[id] = new AINode(new Vector2(xy[2 * id - 2], xy[2 * id - 1])) { ID = id, PreviousID = id - 1, NextNodeIDs = { id % (xy.Length / 2) + 1 } };
            return path;
        }

        [Fact]
        public void AICarStandingOnItsNodeDrivesOnToTheNext()
        {
            AICar car = new AICar { Position = new Vector2(100, 100), PathPosition = 1, PathStartPosition = 1 };
            car.MoveObjectByPath(new[] { Path(100, 100, 100, 0) }, new GameTimerEventArgs(), 1);
            Assert.Equal(2, car.PathPosition);
            Assert.Equal(100, car.Position.X);
            Assert.InRange(car.Position.Y, 99.9f, 100);
        }

        [Fact]
        public void PedestrianWalksStraightToItsNodeAndStartsOnAPathWithoutItsStart()
        {
            // Heading a hair left of straight up: it walks the 0.3 px of a frame toward node 1.
            Pedestrian walker = new Pedestrian { Position = new Vector2(101, 100), PathPosition = 1, PathStartPosition = 1 };
            walker.MoveObjectByPath(new[] { Path(100, 0, 100, -100) }, new GameTimerEventArgs(), 1);
            Assert.Equal(1, walker.PathPosition);
            Assert.Equal(99.7f, walker.Position.Y, 3);

            // Neither its position (0) nor its start (0) is a node of the path: it takes the path's first.
            Pedestrian lost = new Pedestrian { Position = new Vector2(50, 50) };
            lost.MoveObjectByPath(new[] { Path(50, 0, 0, 0) }, new GameTimerEventArgs(), 1);
            Assert.Equal(1, lost.PathPosition);
            Assert.Equal(50, lost.Position.X);
            Assert.Equal(49.7f, lost.Position.Y, 3);
        }

        [Fact]
        public void CarDrivenIntoAWallStaysOnTheMap()
        {
            // Steered hard right, then hard left (landscape: the tilt's Y) for 50 s: the car slides along
            // the walls, x 96 to 352 with their tiles, and round the corners, and its centre stays inside
            // them. A trackpoint off the map keeps the finish from ending the race.
            foreach (float steer in new float[] { -0.6f, 0.6f })
            {
                Map map = RaceTests.MapOf(RaceTests.Race(1, 0, "orientation", true));
                map.TrackpointItems.Add(Square(-1000, -1000, 32));
                Device.Tilt = new Vector3(0, steer, -1);
                for (int i = 0; i < 50 * 12; i++)
                {
                    Device.Step(TimeSpan.FromTicks(Frame.Ticks * 5));
                    Vector2 centre = (map.Car.OrientedRectangle[0] + map.Car.OrientedRectangle[2]) / 2f;
                    Assert.InRange(centre.X, 96, 352);
                    Assert.InRange(centre.Y, 32, map.Height * map.TileHeight - 32);
                }
            }

            // Head-on into the top wall (y below 64) at full speed; a trackpoint off the map keeps the
            // finish from ending the race.
            Map headOn = RaceTests.MapOf(RaceTests.Race(1, 4));
            headOn.TrackpointItems.Add(Square(-1000, -1000, 32));
            float top = float.MaxValue, speed = 0;
            for (int i = 0; i < 200; i++)
            {
                Device.Step(TimeSpan.FromTicks(Frame.Ticks * 3));
                top = Math.Min(top, headOn.Car.OrientedRectangle.Min(v => v.Y));
                if (top > 70)
                    speed = headOn.Car.RealSpeed;
            }
            Assert.True(speed > 200);
            Assert.InRange(top, 54, 70);
        }
    }
}
