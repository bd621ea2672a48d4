/*
 * Loads one mission from a Tiled TMX map file and from the binary collision file that the map
 * points to, and stores the results in this object's public fields. LoadContent reads the XML
 * once, in order, with an XmlReader. The map element gives the grid size. Its direct children fill
 * the mission properties, the three tilesets and the three ID layers. Object groups supply the
 * player car, AI cars, pedestrians, AI path nodes and area or reward sprites, chosen by each
 * object's name or by its tile number inside the objects tileset. After the XML is read,
 * ParseCollisions loads the collision segments, AI path nodes are linked to their successors and
 * predecessors, and the timeout becomes RemainingTime. The tileset named "objects" must appear
 * before any object group, because object tile numbers are computed from its first ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System.Xml;
using System.IO;
using BridaNia;
using BridaNia.Sprites;

namespace SlXnaApp1_test
{
    // class used to load and parse TMX (Tiled Map) files (which are actually XML files)
    // http://doc.mapeditor.org/reference/tmx-map-format
    public class Map
    {
        #region Poiters to specific parts
        /// <summary>
        /// Set from the tileset elements whose name attribute is "background", "collisions" or
        /// "objects". Any other tileset name is loaded but not kept.
        /// </summary>
        public Tileset Background;
        public Tileset Collisions;
        public Tileset Objects;

        /// <summary>
        /// GID grids indexed as [column, row], filled from the layers named "background", "overlay"
        /// and "collisions". A layer with any other name is parsed and then discarded.
        /// </summary>
        public int[,] BackgroundIDs;
        public int[,] OverlayIDs;
        public int[,] CollisionsIDs;
        #endregion

        #region Dimensions
        /// <summary>
        /// Width and Height count tiles and TileWidth and TileHeight are in pixels, all read from
        /// the root map element's attributes.
        /// </summary>
        public int Width;
        public int Height;
        public int TileWidth;
        public int TileHeight;
        #endregion

        #region Properties
        /// <summary>
        /// Mission settings read from the map's properties block. A property that the file omits
        /// keeps its default value for the field.
        /// </summary>
        public int BestTime;
        public bool CarCompete;
        public int Laps;
        public int MaxScore;
        public int MinScore;
        public bool ShowCompass;
        public float SpeedFactor;
        public int Timeout;
        public TimeSpan RemainingTime;
        public int Trackpoints;
        public int WorstTime;
        /// <summary>
        /// Static, so it is shared by every Map instance and is overwritten each time any map runs
        /// LoadContent.
        /// </summary>
        public static int MisionNumber;
        #endregion

        #region Mission elements
        /// <summary>
        /// Created here, so LoadContent fills them in place. The lists are never cleared, so
        /// loading a second mission into the same instance appends to the first mission's items.
        /// </summary>
        public CarItem Car = new CarItem();
        public Sprite Finish = new Sprite();

        public List<Sprite> TrackpointItems = new List<Sprite>();
        public List<Sprite> Boosters = new List<Sprite>();
        public List<Sprite> Flags = new List<Sprite>();
        public List<Sprite> Canals = new List<Sprite>();
        public List<Sprite> Warnings = new List<Sprite>();

        /// <summary>
        /// Holds one dictionary for each path-node tile, 5 to 12, keyed by the node ID taken from
        /// the object's name. Tile 5 maps to index 0 and tile 12 maps to index 7.
        /// </summary>
        public Dictionary<int, AINode>[] Paths = new Dictionary<int, AINode>[8];
        #endregion

        #region AI Elements
        /// <summary>
        /// Filled from objects with tile numbers 2 to 4, 21, 22, 15 and 19.
        /// </summary>
        public List<AICar> AICars = new List<AICar>();
        public List<Pedestrian> Pedestrians = new List<Pedestrian>();
        #endregion

        #region Collision tiles in background
        /// <summary>
        /// Indexed by collision tile ID. Slots that the collision file does not list stay null.
        /// </summary>
        public CollisionTile[] CollisionTiles;
        /// <summary>
        /// Replaced by the tile size read from the collision file.
        /// </summary>
        public float CollisionTileSize = 64;
        #endregion

        #region Random cars
        /// <summary>
        /// Copied into carNames, which serves both to check the player's requested car and as the
        /// pool from which each AI car's model is picked at random.
        /// </summary>
        private string[] carNamesArray = new string[]{"fabia", "fabia_montecarlo", "fabia_s2000", "octavia", "superb_combi", "yeti"};
        private List<string> carNames = new List<string>();
        Random rnd = new Random();
        #endregion

        /// <summary>
        /// Set after loading from Flags.Count, so it keeps the starting total while other code may
        /// later change the list.
        /// </summary>
        public int TotalFlagsCount;

        /// <summary>
        /// Built from the collisions tileset's image name. If the file has no tileset named
        /// "collisions", it stays empty.
        /// </summary>
        private string collisionFileName="";


        /// <summary>
        /// Creates all eight path dictionaries up front, so that Paths[index] is never null for
        /// indexes 0 to 7, even for missions that have no nodes on that path.
        /// </summary>
        public Map()
        {
            for (int i = 0; i < Paths.Length; i++)
                Paths[i] = new Dictionary<int, AINode>();
            carNames.AddRange(carNamesArray);
              
        }

        /// <summary>
        /// The mission number selects the file, as in "Content/Missions/mission3_csv.tmx", and also
        /// turns on the per-mission start fixes and the mission 9 lights. The content manager and
        /// graphics device are passed on to load or render every texture.
        /// </summary>
        public void LoadContent(int missionNumber, string carName, ContentManager content, GraphicsDevice device)
        {
            // The offsets defined below are applied as DrawShift: pedestrianShift to every
            // pedestrian, vehicleShift to the player car and to every AI car.
            MisionNumber = missionNumber;
            // offset for people
            Vector2 pedestrianShift = new Vector2(28, -4);
            // offset for vehicles
            Vector2 vehicleShift = new Vector2(17, -17);



            // The using block disposes of the reader even when a Convert call throws on a
            // malformed attribute. Such an exception leaves the map partly filled.
            using (XmlReader reader = XmlReader.Create("Content/Missions/mission" + missionNumber.ToString()  + "_csv.tmx"))
            {
                // One pass over the nodes. Each inner loop below advances this same reader, so
                // when it breaks, the outer loop resumes just after the element it has consumed.
                while (reader.Read())
                {
                    // get dimension information
                    if (reader.Depth==0 && reader.NodeType==XmlNodeType.Element && reader.Name=="map")
                    {
                        // Convert.ToInt32 turns a missing attribute, which arrives as null, into
                        // 0, and throws on text that is not a number.
                        Width=Convert.ToInt32(reader.GetAttribute("width"));
                        Height=Convert.ToInt32(reader.GetAttribute("height"));
                        TileWidth=Convert.ToInt32(reader.GetAttribute("tilewidth"));
                        TileHeight=Convert.ToInt32(reader.GetAttribute("tileheight"));                        
                    }

                    // this part loads the map properties
                    if (reader.Depth == 1 && reader.NodeType==XmlNodeType.Element)
                    {
                        // Only elements that are direct children of the root are examined here.
                        // Nested elements are reached by the inner loops instead.
                        if (reader.Name == "properties")
                        {
                            // Remembers the element name so the loop stops at its matching end tag
                            // and leaves the remaining children of the map to the outer loop.
                            string destinationName = reader.Name;
                            while (reader.Read())
                            {
                                if (reader.NodeType == XmlNodeType.Element && reader.Name == "property")
                                {
                                    string name = reader.GetAttribute("name");
                                    // Names that are not listed below are ignored. speedFactor is
                                    // parsed with the invariant culture, so "1.5" reads the same
                                    // on a device set to a comma-decimal locale. Booleans accept
                                    // "true" or "false" in any letter case.
                                    string value = reader.GetAttribute("value");
                                    // set up all the properties
                                    if (name == "bestTime")         BestTime = Convert.ToInt32(value);
                                    else if (name == "carCompete")  CarCompete = Convert.ToBoolean(value);
                                    else if (name == "laps")        Laps = Convert.ToInt32(value) ;
                                    else if (name == "maxScore")    MaxScore = Convert.ToInt32(value);
                                    else if (name == "minScore")    MinScore = Convert.ToInt32(value);
                                    else if (name == "showCompass") ShowCompass = Convert.ToBoolean(value);
                                    else if (name == "speedFactor") SpeedFactor = Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
                                    else if (name == "timeout")     Timeout = Convert.ToInt32(value);
                                    else if (name == "trackpoints") Trackpoints = Convert.ToInt32(value);
                                    else if (name == "worstTime")   WorstTime = Convert.ToInt32(value);
                                }
                                // Stopping at the end tag keeps this loop from reading past the
                                // properties block into the tilesets that follow.
                                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == destinationName)
                                {
                                    break;
                                }
                            }
                        }
                        // tileset parsing
                        else if (reader.Name == "tileset")
                        {
                            // get the name of tileset and where to put it
                            string name = reader.GetAttribute("name");
                            // firstgid is the first global tile ID that belongs to this tileset.
                            // The object parsing below subtracts it to get a tileset-relative
                            // number.
                            int firstID = Convert.ToInt32(reader.GetAttribute("firstgid"));
                            string source = "";
                            // read the source of the image
                            while (reader.Read())
                            {
                                // Skips forward to the tileset's image child and takes its source
                                // path. If no image follows, the reader runs on to the next image
                                // element later in the file.
                                if (reader.Name == "image")
                                {
                                    source = reader.GetAttribute("source");
                                    break;
                                }
                            }
                            // create a tileset and save it to a proper holder
                            Tileset tileset = new Tileset(source, firstID, content);
                            if (name == "background")   Background = tileset;
                            else if (name == "collisions")
                            {
                                Collisions = tileset;                                
                                // Drops the last four characters and adds ".bin", so an image
                                // named "roads.png" selects the collision file "roads.bin".
                                collisionFileName = source.Substring(0, source.Length - 4) + ".bin";
                            }
                            else if (name == "objects") Objects = tileset;

                        }
                        // layer
                        else if (reader.Name == "layer")
                        {
                            string name = reader.GetAttribute("name"); ;
                            int width = Convert.ToInt32(reader.GetAttribute("width"));
                            int height = Convert.ToInt32(reader.GetAttribute("height"));
                            // Sized from the layer's own width and height, so a layer can differ
                            // from the map's size.
                            int[,] ids = new int[width, height];
                            // get the comma separated list of GID's
                            string[] data = new string[1];
                            while (reader.Read())
                            {
                                if (reader.Name == "data")
                                {
                                    // Steps from the data element to its text node, which holds
                                    // the whole CSV list of GIDs in one value.
                                    reader.Read();
                                    // The list is row-major, so for a layer 10 tiles wide the GID
                                    // at column 3, row 2 is data[2 * 10 + 3] = data[23] and is
                                    // stored in ids[3, 2]. Convert.ToInt32 accepts the spaces and
                                    // line breaks around each number.
                                    data = reader.Value.Split(new char[] { ',' });
                                    break;
                                }
                            }
                            // parse the GIDs of tiles in a layer
                            for (int i = 0; i < width; i++)
                                for (int j = 0; j < height; j++)
                                    ids[i, j] = Convert.ToInt32(data[j * width + i]);
                            if (name == "background") BackgroundIDs = ids;
                            else if (name == "collisions") CollisionsIDs = ids;
                            else if (name == "overlay") OverlayIDs = ids;
                        }
                        // load missions items
                        else if (reader.Name == "objectgroup")
                        {
                            string name;
                            // Reads every object until the matching end of the objectgroup
                            // element. Objects are sorted first by name ("finish", "trackpoint")
                            // and otherwise by tile number.
                            string destinationName = reader.Name;
                            while (reader.Read())
                            {
                                if (reader.NodeType == XmlNodeType.Element && reader.Name == "object")
                                {
                                    name = reader.GetAttribute("name");
                                    // gid is converted below to a number relative to the objects
                                    // tileset, gid - FirstGID + 1. With a first ID of 257, gid 257
                                    // gives 1 (the player car) and gid 261 gives 5 (the first
                                    // path). An object with a name but no gid reaches
                                    // Convert.ToInt32 with null and becomes 1 - FirstGID, which
                                    // matches no branch.
                                    string gid = reader.GetAttribute("gid");
                                    // if not named and not a tile then skip
                                    if (name == "" && gid == "")
                                    {
                                        continue;
                                    }

                                    #region Just Sprite/coordinate ojects
                                    // parse "finish" object
                                    if (name == "finish")
                                    {
                                        // The finish area takes its position and size directly
                                        // from the object's x, y, width and height attributes. It
                                        // uses no texture.
                                        Finish.Position = new Vector2(Convert.ToInt32(reader.GetAttribute("x")), Convert.ToInt32(reader.GetAttribute("y")));
                                        Finish.Size = new Vector2(Convert.ToInt32(reader.GetAttribute("width")), Convert.ToInt32(reader.GetAttribute("height")));
                                        Finish.SetDefaultOrientedRectangle();
                                        continue;
                                    }
                                    // parse "trackpoint" object
                                    else if (name == "trackpoint")
                                    {
                                        // Each trackpoint gets a new sprite and is appended in
                                        // file order, so the list's order is the order of the
                                        // objects in the file.
                                        Sprite trackpoint = new Sprite();
                                        trackpoint.Position = new Vector2(Convert.ToInt32(reader.GetAttribute("x")), Convert.ToInt32(reader.GetAttribute("y")));
                                        trackpoint.Size = new Vector2(Convert.ToInt32(reader.GetAttribute("width")), Convert.ToInt32(reader.GetAttribute("height")));
                                        trackpoint.SetDefaultOrientedRectangle();
                                        TrackpointItems.Add(trackpoint);
                                        continue;
                                    }
                                    #endregion
                                    // get the tile id
                                    int tileID = Convert.ToInt32(gid) - Objects.FirstGID + 1;
                                    #region Car Item
                                    // add car
                                    if (tileID == 1)
                                    {
                                        // default colors and position
                                        Car.Position = new Vector2(Convert.ToInt32(reader.GetAttribute("x")), Convert.ToInt32(reader.GetAttribute("y")));
                                        Car.DrawShift = vehicleShift;
                                        // A name that is in carNames loads that model's textures.
                                        // Any other name, including null, renders the tile from
                                        // the objects tileset and uses that one texture for the
                                        // light, stop and light-stop states too.
                                        if (carNames.Contains(carName))
                                            Car.LoadCarByName(carName, content);
                                        // custom build default car (for test reasons considering the AI car)
                                        else
                                        {                                            
                                            // The original tile number (gid) is passed to pick the
                                            // source rectangle, while tileID picks the
                                            // high-quality image.
                                            Car.Texture = RenderTextureFromTileset( Objects.ReturnSourceRect(Convert.ToInt32(gid)), Objects.Texture, tileID, content, device); 
                                            Car.TextureLight = Car.TextureLightStop = Car.TextureStop = Car.Texture;
                                        }
                                        // Size and anchor come from the texture that was just
                                        // loaded, so the anchor sits at the centre. A 64 by 32
                                        // texture gives an anchor of (32, 16).
                                        Car.Size = new Vector2(Car.Texture.Width, Car.Texture.Height);
                                        // set up the anchor
                                        Car.AnchorPoint = new Vector2(Car.Texture.Width / 2.0f, Car.Texture.Height / 2.0f);
                                        // setup the velocity and angular velocity vector
                                        Car.SetupRigidBody();
                                        Car.SetupOrientedRectangle();
                                    }
                                    #endregion
                                    #region Ai car
                                    // add "car" object
                                    else if (Enumerable.Range(2, 3).Contains(tileID) || Enumerable.Range(21, 2).Contains(tileID))
                                    {
                                        // default position
                                        AICar aiCar = new AICar();
                                        // Tiles 2 to 4 and 21 to 22 become AI cars.
                                        // Enumerable.Range(2, 3) yields 2, 3 and 4, and Range(21,
                                        // 2) yields 21 and 22. The tile decides only that the
                                        // object is a car: its model is picked at random from
                                        // carNames.
                                        aiCar.Position = new Vector2(Convert.ToInt32(reader.GetAttribute("x")), Convert.ToInt32(reader.GetAttribute("y")));
                                        aiCar.DrawShift = vehicleShift;
                                        // load car texture
                                        string newCarName = carNames[rnd.Next(carNames.Count)];
                                        aiCar.LoadCarByName(newCarName, content);
                                        aiCar.Size = new Vector2(aiCar.Texture.Width, aiCar.Texture.Height);
                                        // set up the anchor
                                        aiCar.AnchorPoint = new Vector2(aiCar.Texture.Width / 2.0f, aiCar.Texture.Height / 2.0f);
                                        // set up other variables
                                        if (!reader.IsEmptyElement)
                                        {
                                            // A self-closing object has no property children, so
                                            // reading on would consume the next object. The loop
                                            // therefore runs only for non-empty elements and stops
                                            // at this object's own end tag.
                                            string objectName = reader.Name;
                                            while (reader.Read())
                                            {
                                                if (reader.NodeType == XmlNodeType.Element && reader.Name == "property")
                                                {
                                                    string propertyName = reader.GetAttribute("name");
                                                    // angle is given in whole degrees and converted to
                                                    // radians: 90 gives 90 / 180 * π = π/2.
                                                    // ActivationRadius and AvoidCars are parsed as
                                                    // booleans.
                                                    string value = reader.GetAttribute("value");
                                                    // set up all the properties
                                                    if (propertyName == "activationRadius") aiCar.ActivationRadius = Convert.ToBoolean(value);
                                                    else if (propertyName == "avoidCars")   aiCar.AvoidCars = Convert.ToBoolean(value);
                                                    else if (propertyName == "path")
                                                    {
                                                        aiCar.PathIndex = Convert.ToInt32(value);
                                                    }
                                                    else if (propertyName == "pathPosition")
                                                    {
                                                        aiCar.PathPosition = Convert.ToInt32(value);
                                                        // The start position takes the value of pathPosition
                                                        // only while PathStartPosition is still 0. A
                                                        // pathPosition of 0 leaves it unchanged.
                                                        if (aiCar.PathStartPosition == 0)
                                                            aiCar.PathStartPosition = aiCar.PathPosition;                                                        
                                                    }
                                                    else if (propertyName == "speed")
                                                    {
                                                        float speed = Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
                                                        // A speed of 0 is ignored, so the car keeps the
                                                        // speed it had before.
                                                        if (speed != 0)
                                                            aiCar.Speed = speed;
                                                    }
                                                    else if (propertyName == "angle")
                                                        aiCar.Rotation = Convert.ToInt32(value) / 180.0f * (float)Math.PI;
                                                }
                                                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == objectName)
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                        // The mission fixes below receive the path dictionary as
                                        // it stands at this moment, so they see only the nodes
                                        // that appeared earlier in the file. Missions 5 and 6
                                        // share the same fix.
                                        aiCar.SetupOrientedRectangle();                                        
                                        // some level 8 corrections!
                                        if (missionNumber == 8)
                                            aiCar.FixLevel8Start(Paths[aiCar.PathIndex]);
                                        // some level 3 corrections
                                        if (missionNumber == 3)
                                            aiCar.FixLevel3Start(Paths[aiCar.PathIndex]);
                                        // some level 5 and 6 corrections
                                        if (missionNumber == 5 || missionNumber == 6)
                                            aiCar.FixLevel5Start(Paths[aiCar.PathIndex]);
                                        // some level 1 corrections
                                        if (missionNumber == 1)
                                            aiCar.FixLevel1Start(Paths[aiCar.PathIndex]);
                                        AICars.Add(aiCar);

                                    }
                                    #endregion
                                    #region Pedestrian
                                    // add "pesant" object
                                    else if (tileID == 15 || tileID == 19)
                                    {
                                        // Tile 15 gives a woman and tile 19 gives a man. Only the
                                        // texture names differ.
                                        Pedestrian pedestrian = new Pedestrian();
                                        // default position
                                        pedestrian.Position = new Vector2(Convert.ToInt32(reader.GetAttribute("x")), Convert.ToInt32(reader.GetAttribute("y")));
                                        // default draw shift
                                        pedestrian.DrawShift = pedestrianShift;

                                        string sex = "woman";
                                        if (tileID == 19) sex = "man";

                                        // Four animation frames are loaded in the order 2, 1, 2,
                                        // 3, so frame 2 appears at indexes 0 and 2. Index 0 is
                                        // also the starting texture.
                                        pedestrian.Textures[0] = content.Load<Texture2D>("Pedestrians\\pedestrian_" + sex + "_2");
                                        pedestrian.Textures[1] = content.Load<Texture2D>("Pedestrians\\pedestrian_" + sex + "_1");
                                        pedestrian.Textures[2] = content.Load<Texture2D>("Pedestrians\\pedestrian_" + sex + "_2");
                                        pedestrian.Textures[3] = content.Load<Texture2D>("Pedestrians\\pedestrian_" + sex + "_3");

                                        pedestrian.Texture = pedestrian.Textures[0];

                                        pedestrian.Size = new Vector2(pedestrian.Texture.Width, pedestrian.Texture.Height);

                                        // set up the anchor                                                                                       
                                        pedestrian.AnchorPoint = new Vector2(pedestrian.Texture.Width / 2.0f, pedestrian.Texture.Height / 2.0f);
                                        // set up the rest of properties
                                        if (!reader.IsEmptyElement)
                                        {
                                            // The same bounded property loop as for AI cars,
                                            // reading only path, pathPosition and angle.
                                            string objectName = reader.Name;
                                            while (reader.Read())
                                            {
                                                if (reader.NodeType == XmlNodeType.Element && reader.Name == "property")
                                                {
                                                    string propertyName = reader.GetAttribute("name");
                                                    string value = reader.GetAttribute("value");
                                                    // all custom properties
                                                    if (propertyName == "path")
                                                        pedestrian.PathIndex = Convert.ToInt32(value);
                                                    else if (propertyName == "pathPosition")
                                                    {
                                                        // As with AI cars, the first pathPosition becomes
                                                        // the start position only while PathStartPosition is
                                                        // still 0.
                                                        pedestrian.PathPosition = Convert.ToInt32(value);
                                                        if (pedestrian.PathStartPosition == 0)
                                                            pedestrian.PathStartPosition = pedestrian.PathPosition;
                                                    }
                                                    else if (propertyName == "angle")
                                                        pedestrian.Rotation = Convert.ToInt32(value) / 180.0f * (float)Math.PI;
                                                }
                                                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == objectName)
                                                {
                                                    break;
                                                }
                                            }
                                        }                                        
                                        Pedestrians.Add(pedestrian);

                                    }
                                    #endregion
                                    #region Node from Path
                                    // add "path node" object
                                    else if (Enumerable.Range(5, 8).Contains(tileID))
                                    {
                                        // Tiles 5 to 12 are path nodes. The node's ID comes from
                                        // the object's name, which must be an integer, otherwise
                                        // Convert.ToInt32 throws.
                                        AINode node = new AINode(new Vector2(Convert.ToInt32(reader.GetAttribute("x")), Convert.ToInt32(reader.GetAttribute("y"))));
                                        // get the node ID (current)
                                        int nodeID = Convert.ToInt32(name);
                                        // parse the next nodes IDs property
                                        if (!reader.IsEmptyElement)
                                        {
                                            string objectName = reader.Name;
                                            while (reader.Read())
                                            {
                                                if (reader.NodeType == XmlNodeType.Element && reader.Name == "property")
                                                {
                                                    string propertyName = reader.GetAttribute("name");
                                                    string value = reader.GetAttribute("value");
                                                    // next holds comma-separated successor IDs such as
                                                    // "4,7,4". Repeated IDs are added only once, so that
                                                    // example gives [4, 7].
                                                    if (propertyName == "next")
                                                    {
                                                        // parse a list of numbers
                                                        var nextNodeIDs = value.Split(new char[] { ',' });
                                                        foreach (var id in nextNodeIDs)
                                                        {
                                                            // parse the id
                                                            int nextID = Convert.ToInt32(id);
                                                            // skip duplicate next IDs, considering some errors in AI paths
                                                            if (!node.NextNodeIDs.Contains(nextID))
                                                                node.NextNodeIDs.Add(nextID);
                                                        }
                                                    }
                                                }
                                                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == objectName)
                                                {
                                                    break;
                                                }
                                            }                                       
                                        }
                                        // update the next node ID in case it was not specified
                                        if (node.NextNodeIDs.Count == 0) node.NextNodeIDs.Add(nodeID + 1);
                                        // A node without a next property links to nodeID + 1, so
                                        // nodes 1, 2 and 3 form a chain by default. If two nodes
                                        // on one path share an ID, the first one read is kept.
                                        // Tile 7, for example, goes to Paths[2].
                                        node.ID = nodeID;
                                        // add the node to path
                                        if(!Paths[tileID-5].ContainsKey(nodeID))
                                            Paths[tileID-5].Add(nodeID, node);
                                    }
                                    #endregion
                                    #region Area-rewards and sprite items
                                    // parse first-border case
                                    else if (Enumerable.Range(13, 2).Contains(tileID) || Enumerable.Range(16, 3).Contains(tileID))
                                    {
                                        // prcess a normal object
                                        Sprite enviroment = new Sprite();
                                        // default position
                                        enviroment.Position = new Vector2(Convert.ToInt32(reader.GetAttribute("x")), Convert.ToInt32(reader.GetAttribute("y")));
                                        // default texture
                                        enviroment.Texture = RenderTextureFromTileset(Objects.ReturnSourceRect(Convert.ToInt32(gid)), Objects.Texture, tileID, content, device); 
                                        // Tiles 13, 14, 16, 17 and 18 become area sprites: 13 is a
                                        // booster, 14 a warning, 16 a flag, and 17 or 18 a canal.
                                        enviroment.Size = new Vector2(enviroment.Texture.Width, enviroment.Texture.Height);
                                        // The draw offset depends on the texture size: a 64 by 64
                                        // texture is shifted by (-16, -48).
                                        enviroment.DrawShift = new Vector2(-enviroment.Texture.Width / 4.0f, -(enviroment.Texture.Height / 2.0f + enviroment.Texture.Height / 4.0f));
                                        // fix the AABB
                                        enviroment.SetDefaultOrientedRectangle();
                                        // The four corners are moved by (+11, +11), (-11, +11),
                                        // (-11, -11) and (+11, -11). For corners ordered clockwise
                                        // from the top left, this shrinks the area by 11 on every
                                        // side, so a 64-wide box becomes 42 wide.
                                        Vector2 fix = new Vector2(11.0f, 11.0f);
                                        enviroment.OrientedRectangle[0] += new Vector2(fix.X, fix.Y);
                                        enviroment.OrientedRectangle[1] += new Vector2(-fix.X, fix.Y);
                                        enviroment.OrientedRectangle[2] += new Vector2(-fix.X, -fix.Y);
                                        enviroment.OrientedRectangle[3] += new Vector2(fix.X, -fix.Y);
                                        // add the item to the proper list
                                        if (tileID == 13)       Boosters.Add(enviroment);
                                        else if (tileID == 14)  Warnings.Add(enviroment);
                                        else if (tileID == 16)
                                        {
                                            // Flags get an extra shift of 5 to the right on all
                                            // four corners, after the shrink above.
                                            for (int i = 0; i < 4; i++) enviroment.OrientedRectangle[i].X += 5;
                                            Flags.Add(enviroment);
                                        }
                                        else
                                        {
                                            // Reached only by tiles 17 and 18, the only numbers in
                                            // the branch's ranges that are not handled above.
                                            Canals.Add(enviroment);
                                        }
                                    }
                                    #endregion
                                }
                                // Stops at the end of this object group so the outer loop can pick
                                // up the next group, layer or tileset.
                                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == destinationName)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // load collision
            this.ParseCollisions(collisionFileName);
            // resolve remaining AI Node IDs!
            for (int i = 0; i < Paths.Length; i++)
            {
                // Runs after every path node has been read, so links can point to nodes that
                // appear later in the file. Successor IDs that are missing from the same path are
                // removed. Each remaining target gets its PreviousID set, and when several nodes
                // point to the same target, the node visited last sets it.
                foreach (var node in Paths[i])
                {
                    // After RemoveAt, j-- makes the loop test the same index again, because the
                    // next element has moved into it. A default link from the last node, nodeID +
                    // 1, is dropped this way, so the chain ends with no successor.
                    for (int j = 0; j < node.Value.NextNodeIDs.Count; j++)
                        if (!Paths[i].ContainsKey(node.Value.NextNodeIDs[j]))
                            node.Value.NextNodeIDs.RemoveAt(j--);
                        else
                        {
                            // Only this node's own list is changed while its dictionary is
                            // enumerated. Setting a property on another node's value does not
                            // change the dictionary, so the enumeration stays valid.
                            Paths[i][node.Value.NextNodeIDs[j]].PreviousID=node.Value.ID;
                        }                    
                }
            }
            // ensure to immediately stop the car
            Car.Speed = 0;
            // in mission 9 all cars are lighted at start
            if (missionNumber == 9)
            {
                // Before this point the player car's Speed is set to 0. After it, the flag total
                // and RemainingTime are set, with a timeout of 120 giving a TimeSpan of two
                // minutes.
                Car.LightsOn = true;
                foreach (var aiCar in AICars)
                    aiCar.LightsOn = true;
            }
            // save the number of flags
            TotalFlagsCount = Flags.Count;
            // figure the remaining time in timespan
            RemainingTime = TimeSpan.FromSeconds(Timeout);
        }


        // load collisions from a file
        private void ParseCollisions(string collisionFileName)
        {
            // Reads a collision file with this layout: a one-byte version, a little-endian int,
            // then the big-endian tile count and tile size, followed by one record per tile.
            int count = 0;
            // The file is opened through TitleContainer under Content\Collisions, using the name
            // built from the collisions tileset image.
            using (BinaryReader reader = new BinaryReader(TitleContainer.OpenStream("Content\\Collisions\\" + collisionFileName)))
            {
                byte version = reader.ReadByte();
                int maxTile = reader.ReadInt32();
                count = ReadBEInt32(reader);

                int tileSize = ReadBEInt32(reader);

                // One slot for each tile in the collisions tileset image: columns times rows, with
                // both measured by TileWidth. A 512 by 256 image with 64-pixel tiles gives 8 * 4 =
                // 32 slots.
                CollisionTiles = new CollisionTile[(Collisions.Texture.Width / Collisions.TileWidth) * (Collisions.Texture.Height / Collisions.TileWidth)];
                CollisionTileSize = tileSize;
                // Each record holds a big-endian tile ID, a one-byte segment count, and then six
                // big-endian floats per segment: start x and y, end x and y, and normal x and y.
                for (int i = 0; i < count; i++)
                {
                    int tileID = ReadBEInt32(reader);
                    int segmentCount = reader.ReadByte();
                    CollisionTile ct = new CollisionTile();
                    ct.Segments = new List<CollisionTile.Segment>(segmentCount);

                    for (int j = 0; j < segmentCount; j++)
                    {
                        CollisionTile.Segment segment = new CollisionTile.Segment();
                        // C# evaluates arguments left to right, so x is read before y. Each y is
                        // subtracted from 64, which flips the vertical axis, so a stored y of 10
                        // becomes 54. The constant is 64 whatever tile size the file gives.
                        segment.StartPoint = new Vector2(((ReadBESingle(reader) / 4.0f)) * 4, 64 - ((ReadBESingle(reader) / 4.0f)) * 4);
                        segment.EndPoint = new Vector2(((ReadBESingle(reader) / 4.0f)) * 4, 64 - ((ReadBESingle(reader) / 4.0f)) * 4);
                        // The normal is a direction: its y only changes sign as the points flip.
                        segment.NormalVector = new Vector2(((ReadBESingle(reader) / 4.0f)) * 4, -((ReadBESingle(reader) / 4.0f)) * 4);
                        ct.Segments.Add(segment);
                    }
                    // A tile ID that appears twice is overwritten by the later record. An ID at or
                    // beyond the array length throws.
                    CollisionTiles[tileID] = ct;
                }
            }
        }
        // read a big-endian int
        int ReadBEInt32(BinaryReader b)
        {
            // The four bytes are read in file order and reversed, because BitConverter decodes in
            // the platform's byte order. On a little-endian platform this turns the big-endian
            // value into the correct integer.
            byte[] ret = new byte[4];
            ret = b.ReadBytes(4);
            // A stream that ends early gives fewer than four bytes, and BitConverter then throws.
            Array.Reverse(ret);
            return BitConverter.ToInt32(ret, 0);
        }
        // read a big-endian float
        float ReadBESingle(BinaryReader b)
        {
            // The same byte reversal as ReadBEInt32, decoded as an IEEE single-precision float.
            byte[] ret = new byte[4];
            ret = b.ReadBytes(4);
            Array.Reverse(ret);
            return BitConverter.ToSingle(ret, 0);
        }

        /// <summary>
        /// Gets the HQ image from content, or renders the tile from the tileset texture if there is none.
        /// </summary>
        public Texture2D RenderTextureFromTileset(Rectangle sourceRectangle, Texture2D texture, int id, ContentManager content, GraphicsDevice device)
        {
            // Tiles 21 and 22 are mapped to the images for tiles 4 and 3. The change applies only
            // inside this call, and the caller's tile number is unchanged.
            try
            {
                // fix for fencing ID's
                if (id == 21) id = 4;
                if (id == 22) id = 3;
                // Looks for a content asset named after the tile number, such as "HQImages\3". The
                // source rectangle and tileset are not used on this path.
                Texture2D hq = content.Load<Texture2D>("HQImages\\" + id.ToString());
                return hq;
            }
            catch
            {
                // Any exception from the load, such as a missing asset, falls back to rendering
                // the tile's source rectangle out of the tileset texture.
                return Operations.RenderTextureFromTexture(sourceRectangle, texture, content, device);
            }

        }

    }
}
