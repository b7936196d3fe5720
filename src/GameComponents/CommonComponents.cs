/*
 * Holds shared setup and drawing helpers for the climbing rounds. InitContainers fills five
 * parallel lists with one entry per climber scale, and GeneratePlayer, GetDefinition and
 * GetImpulseMod read them by RoundOptions.ClimberScaleIndex, so InitContainers must run first.
 * GeneratePlayer builds a ragdoll PhysicsShape from the scaled definition, then places, colors and
 * dresses it. It also swaps sensor parts for small circles, adds joint friction and stores a
 * PlayerController in the caller's parallel lists at one index. The other helpers convert between
 * pixels and feet, name game modes, pick bright colors, draw layered text and start the music.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Renderer;
using PhysicsHandler;
using TormeBex;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Screens;
using MusicPlayer;
using FarseerPhysics.Dynamics.Joints;

namespace GameComponents
{
    public static class CommonComponents
    {
        //scaling
        static List<PhysicsShapeDefinition> m_playerDefs;
        /// <summary>
        /// Sprite scale per climber size, applied to sprite widths, origins and sticker offsets at
        /// the end of GeneratePlayer.
        /// </summary>
        static List<float> m_scales;
        /// <summary>
        /// Multiplier on the friction-joint torque in GeneratePlayer.
        /// </summary>
        static List<float> m_tensionMods;
        /// <summary>
        /// Multiplier on each body part's mass, together with RoundOptions.ClimberWeight.
        /// </summary>
        static List<float> m_massMods;
        /// <summary>
        /// Returned by GetImpulseMod and not used inside this class.
        /// </summary>
        static List<float> m_impulseMods;
        /// <summary>
        /// Rebuilds every list from empty, so repeated calls leave two entries each. Index 0 is
        /// full size and index 1 is three-quarter size, matching ClimberScaleIndex.
        /// </summary>
        public static void InitContainers()
        {
            Logger.Log("Initiating CommonComponents");
            // Gives the humanClean texture page its normal map before any player sprites are taken
            // from it.
            TextureContainer.GetPage("images/humanClean").NormTex = TextureContainer.GetTexture("images/humanCleanNorm");
            m_playerDefs = new List<PhysicsShapeDefinition>();
            m_scales = new List<float>();
            m_tensionMods = new List<float>();
            m_massMods = new List<float>();
            m_impulseMods = new List<float>();

            //full scale
            m_playerDefs.Add(PhysicsShapeDefinition.Generate(1));
            m_scales.Add(1.0f);
            m_tensionMods.Add(1.0f);
            m_massMods.Add(1.0f);
            m_impulseMods.Add(1.0f);
            //three quarter scale
            m_playerDefs.Add(PhysicsShapeDefinition.Generate(1));
            m_scales.Add(0.75f);
            // Scales the freshly generated definition in place, so index 1 holds a separate
            // shrunken copy.
            m_playerDefs.Last().Scale(m_scales.Last());
            m_tensionMods.Add(0.5f);
            // 0.5625 is 0.75 squared, so mass falls with the area of the smaller climber.
            m_massMods.Add(0.5625f);
            m_impulseMods.Add(0.5625f); //scale down impulses in additional to tension due to mass decreasing time
        }

        /// <summary>
        /// Returns a random color, rejecting any color whose three channels are all below 150. For
        /// example (100, 120, 160) is kept because blue reaches 150, while (100, 120, 140) is drawn
        /// again.
        /// </summary>
        public static Color GenColor()
        {
            Color c;
            do
            {
                c = new Color(RandomGenConst.GetRandInt(0, 255), RandomGenConst.GetRandInt(0, 255), RandomGenConst.GetRandInt(0, 255));
            }
            //we don't want super dark players
            while ((c.R < 150) && (c.G < 150) && (c.B < 150));
            return c;
        }

        /// <summary>
        /// Gives the display name of a mode. Any mode without a branch below yields an empty
        /// string.
        /// </summary>
        public static string GetModeString(GAME_MODES mode)
        {
            string s = "";
            if (mode == GAME_MODES.BASIC_MIN)
                s = "Basic Climb";
            else if (mode == GAME_MODES.FIELD_DASH)
                s = "Long Distance Run";
            else if (mode == GAME_MODES.FIVE_MIN)
                s = "5 min Dash";
            else if (mode == GAME_MODES.GEM_FIELD)
                s = "Gem Field";
            else if (mode == GAME_MODES.HANGING_DASH)
                s = "Hanging Dash";
            else if (mode == GAME_MODES.HORIZ_BASIC_MIN)
                s = "Horizontal Climb";
            else if (mode == GAME_MODES.LONG_CLIMB)
                s = "Long Distance Climb";
            else if (mode == GAME_MODES.OBSTACLE_COURSE)
                s = "Coin Collect";

            return s;
        }

        //function takes given position and translates to 'human feet', based on climber size, looks wierd to me too.
        public static int GetFeetDistance(float pixelPosition, bool isVertical)
        {
            // Feet measured upward from pixel 500, with 41 pixels per foot. For example, -320
            // gives (320 + 500) / 41 = 20, and 400 gives 100 / 41, which truncates to 2. The
            // result depends only on pixelPosition.
            return (int)((-pixelPosition + 500.0f) / 41.0f);
        }

        public static int GetFeetFromRange(float range)
        {
            // Converts a pixel span to whole feet, truncating toward zero, so a range of 100 gives
            // 2.
            return (int)(range / 41.0f);
        }

        //reverse of above, you want pixel pos from feet, odd I know - don't yell at me            
        public static float GetPixelDistance(int feetPosition, bool isVertical)
        {
            // Inverse of GetFeetDistance for whole feet. For example, 20 feet gives -(820 - 500) =
            // -320.
            return -(feetPosition * 41 - 500);
        }

        public static PhysicsShapeDefinition GetDefinition(RoundOptions o)
        {
            // Reads from the lists built by InitContainers, so ClimberScaleIndex must be 0 or 1
            // after a single call.
            return m_playerDefs[o.ClimberScaleIndex];
        }
        public static float GetImpulseMod(RoundOptions o)
        {
            return m_impulseMods[o.ClimberScaleIndex];
        }

        /// <summary>
        /// Builds or rebuilds the player at index and writes the results into players, playerShapes
        /// and controllers. playerColors must already hold an entry at index. index may equal the
        /// current count of playerShapes, because exactly one slot is appended.
        /// </summary>
        public static void GeneratePlayer(Vector2 pos, int index, List<PlayerController> players, List<PhysicsShape> playerShapes, List<List<OutfitDefinition>> outfits, List<int> controllers, List<Color> playerColors, RoundOptions roundOptions, Action endTurn, Category collisionCat, OnCollisionEventHandler collideEvent = null, bool isLocal = true)
        {
            Logger.Log("Generating Player from CommonComponents");
            //remove physics simulation from any current players
            int scaleInd = roundOptions.ClimberScaleIndex;
            if (index >= playerShapes.Count)
            {
                playerShapes.Add(null);
                players.Add(null);
            }
            else
                for (int i = 0; i < playerShapes[index].m_phyObjs.Count; ++i)
                    playerShapes[index].m_phyObjs[i].Enabled = false;
            Logger.Log("Generating Player shape");
            // The new shape replaces the old one in the slot. Only the old shape's physics objects
            // were disabled above.
            playerShapes[index] = new PhysicsShape(m_playerDefs[scaleInd], false);
            
            Logger.Log("Moving player");

            for (int i = 0; i < playerShapes[index].m_phyObjs.Count; ++i)
            {
                playerShapes[index].m_phyObjs[i].Position += new Vector2(5000.0f, -1000.0f);
                playerShapes[index].m_phyObjs[i].Position = pos;
                // Scales each part's existing mass. For example, a weight of 2 at three-quarter
                // scale multiplies mass by 2 * 0.5625 = 1.125.
                playerShapes[index].m_phyObjs[i].Mass *= roundOptions.ClimberWeight * m_massMods[scaleInd];
            }

            //Setup player
            //color base colors
            //pale : (253,200,158)
            //tan : (68,34,6)
            float bodyMult = RandomGenConst.GetRand(0.0f, 1.0f);
            bodyMult *= bodyMult;
            bodyMult = 1.0f - bodyMult;
            Vector3 white = new Vector3(253.0f / 255.0f, 200.0f / 255.0f, 158.0f / 255.0f);
            Vector3 tan = new Vector3(68.0f / 255.0f, 34.0f / 255.0f, 6.0f / 255.0f);
            Color bodyColor = new Color(white * bodyMult + tan * (1.0f - bodyMult));
            // A random depth shift for all sprites of this player, so overlapping players stack in
            // a consistent order per player.
            float depthMod = RandomGenConst.GetRand(0.0f, 4.0f);
            for (int i = 0; i < playerShapes[index].sprites.Count; ++i)
            {
                playerShapes[index].sprites[i].Depth += depthMod;
            }
            Color c = playerColors[index];
            OutfitDefinition outfit = null;
            // Outfits are optional per player: when the index is past the list or the list is
            // empty, a new OutfitDefinition(true) is applied instead.
            if (index < outfits.Count && outfits[index].Count > 0)
            {
                outfit = outfits[index][RandomGenConst.GetRandInt(0, outfits[index].Count)];
            }
            if (outfit == null || outfit.IsNil)
            {
                OutfitDefinition o = new OutfitDefinition(true);
                o.ApplyToModel(playerShapes[index], bodyColor, c, false);
            }
            else
            {
                Logger.Log("applying custom outfit");
                outfit.ApplyToModel(playerShapes[index], bodyColor, c, false);
            }
            
            
            
            Logger.Log("Setting player properties");
            for (int j = 0; j < playerShapes[index].m_phyObjs.Count; ++j)
            {
                //disable collisions between the player's own objects
                for (int k = 0; k < playerShapes[index].m_phyObjs.Count; ++k)
                    if (j != k)
                        playerShapes[index].m_phyObjs[j].GetGeom().IgnoreCollisionWith(playerShapes[index].m_phyObjs[k].GetGeom());

                //check each object for being sensor, if so check joints for replace
                if (playerShapes[index].m_phyObjs[j].Sensor)
                {
                    // Looks for the first joint attached to this sensor part. That joint is
                    // rebuilt on a new circle body of radius chestRad, placed at the definition's
                    // joint position, and the part is replaced.
                    for (int i = 0; i < playerShapes[index].jointObjs.Count; ++i)
                    {
                        //body topleft has radius 30, so 40 or greater will behave strangely(take part of fist down with body to create impulses
                        int chestRad = 20;
                        bool replace = false;
                        PhysicalRepresentation p = null;
                        
                        if (playerShapes[index].jointObjs[i].BodyA == playerShapes[index].m_phyObjs[j].GetGeom())
                        {
                            replace = true;
                            p = PhysicsObjectManager.CreatePhysicalRepresentation(chestRad, m_playerDefs[scaleInd].m_joints.m_pos[i] + pos, Category.Cat1, true);
                            PhysicsObjectManager.GetSimulation().RemoveJoint(playerShapes[index].jointObjs[i]);
                            // Recreates the joint with the circle as BodyA, anchored on BodyB at
                            // the circle's current position in BodyB's local space. The old joint
                            // is removed from the simulation before the new one is added.
                            playerShapes[index].jointObjs[i] = JointFactory.CreateRevoluteJoint(p.GetGeom(), playerShapes[index].jointObjs[i].BodyB, playerShapes[index].jointObjs[i].BodyB.GetLocalPoint(p.GetGeom().Position));
                            PhysicsObjectManager.GetSimulation().AddJoint(playerShapes[index].jointObjs[i]);
                        }
                        else if (playerShapes[index].jointObjs[i].BodyB == playerShapes[index].m_phyObjs[j].GetGeom())
                        {
                            replace = true;
                            // Both branches add pos to the anchor.
                            p = PhysicsObjectManager.CreatePhysicalRepresentation(chestRad, m_playerDefs[scaleInd].m_joints.m_pos[i] + pos, Category.Cat1, true);
                            PhysicsObjectManager.GetSimulation().RemoveJoint(playerShapes[index].jointObjs[i]);
                            // Mirror case with the circle as BodyB. Reading BodyA from the old
                            // joint works because the slot is overwritten only after the
                            // constructor call returns.
                            playerShapes[index].jointObjs[i] = JointFactory.CreateRevoluteJoint(playerShapes[index].jointObjs[i].BodyA, p.GetGeom(), p.GetGeom().GetLocalPoint(p.GetGeom().Position));
                            PhysicsObjectManager.GetSimulation().AddJoint(playerShapes[index].jointObjs[i]);
                        }
                        
                        if (replace)
                        {
                            p.Sensor = true;
                            // The old part is removed from the physics manager, and its sprite and
                            // offset are replaced so they follow the circle's center.
                            PhysicsObjectManager.RemoveObject(playerShapes[index].m_phyObjs[j]);
                            playerShapes[index].m_phyObjs[j] = p;
                            playerShapes[index].sprites[j] = TextureContainer.GetSprite("images/whitecircle", new Vector2(), playerShapes[index].sprites[j].Depth);
                            // Width 40 matches the circle's diameter. It is multiplied again by
                            // the scale factor further down, giving 30 at three-quarter scale.
                            playerShapes[index].sprites[j].WidthScale = chestRad * 2.0f;
                            playerShapes[index].offsets[j] = new Vector2();
                            //disable again
                            for (int k = 0; k < playerShapes[index].m_phyObjs.Count; ++k)
                                if (j != k)
                                    playerShapes[index].m_phyObjs[j].GetGeom().IgnoreCollisionWith(playerShapes[index].m_phyObjs[k].GetGeom());
                            // Only one joint is rebuilt per sensor part.
                            break;
                        }
                    }
                }
                playerShapes[index].sprites[j].FlatColor = false;
            }
            Logger.Log("Setting friction joints");
            // Every revolute joint except the last gets a parallel FrictionJoint that resists
            // rotation. The last one is given angle limits of ±0.5 instead.
            for (int i = 0; i < playerShapes[index].jointObjs.Count; ++i)
            {
                if (playerShapes[index].jointObjs[i] is RevoluteJoint)
                {
                    if (i < playerShapes[index].jointObjs.Count - 1)
                    {
                        FrictionJoint f = new FrictionJoint(playerShapes[index].jointObjs[i].BodyA, playerShapes[index].jointObjs[i].BodyB, ((RevoluteJoint)playerShapes[index].jointObjs[i]).LocalAnchorA, ((RevoluteJoint)playerShapes[index].jointObjs[i]).LocalAnchorB);
                        // Torque is 8 * JointTension * tension modifier. For example, tension 1 at
                        // three-quarter scale gives 8 * 1 * 0.5 = 4.
                        f.MaxTorque = 8.0f * roundOptions.JointTension * m_tensionMods[scaleInd];
                        PhysicsObjectManager.GetSimulation().AddJoint(f);
                    }
                    else
                    {
                        ((RevoluteJoint)playerShapes[index].jointObjs[i]).LowerLimit = -0.5f;
                        ((RevoluteJoint)playerShapes[index].jointObjs[i]).UpperLimit = 0.5f;
                    }
                }
            }
            Logger.Log("Creating playerController");
            players[index] = new PlayerController(playerShapes[index], m_playerDefs[scaleInd], endTurn, isLocal, roundOptions);
            Logger.Log("Setting controls");
            // A default control index is set first. It is replaced below whenever controllers
            // already holds an entry for this player.
            players[index].SetControls(playerShapes.Count - 1);
            if (controllers.Count < players.Count)
            {
                // When no stored controller exists, a -2 entry is appended, and the player keeps
                // the control set just above.
                controllers.Add(-2);
            }
            else
            {
                players[index].SetControls(controllers[index]);
            }
            for (int j = 0; j < playerShapes[index].m_phyObjs.Count; ++j)
            {
                // Applied after the sensor swap so the replacement circles also get the category.
                // Sensor parts get no collision handler.
                playerShapes[index].m_phyObjs[j].GetGeom().CollisionCategories = collisionCat;
                if (!playerShapes[index].m_phyObjs[j].Sensor && collideEvent != null)
                    playerShapes[index].m_phyObjs[j].SetCollisionHandler(collideEvent);
            }
            for (int i = 0; i < playerShapes[index].sprites.Count; ++i)
            {
                // Scaling sprites last means the sizes set earlier, including the circle width,
                // are all scaled once by the same factor.
                playerShapes[index].sprites[i].WidthScale *= m_scales[scaleInd];
                playerShapes[index].sprites[i].Origin *= m_scales[scaleInd];
            }
            //scale stickers if applicable
            for (int i = 0; i < playerShapes[index].Stickers.Count; ++i)
                for (int j = 0; j < playerShapes[index].Stickers[i].Count; ++j)
                {
                    playerShapes[index].Stickers[i][j].m_spr.WidthScale *= m_scales[scaleInd];
                    playerShapes[index].Stickers[i][j].m_offset *= m_scales[scaleInd];
                }
        }

        public static void CleanTextDraw(string s, float scale, Vector2 pos, bool centered = true)
        {
            // Default call: depth 10000 with the flickering light text color.
            CleanTextDraw(s, scale, pos, centered, 10000.0f, true);
        }

        /// <summary>
        /// Draws the string three times at depths depth, depth+1 and depth+2. Pass 0 is a
        /// half-transparent black shadow offset by (6, 6). Pass 1 is the Menu font in a flickering
        /// gray, or fixed 0.6 gray when light is false. Pass 2 is black text in the MenuBorder
        /// font.
        /// </summary>
        public static void CleanTextDraw(string s, float scale, Vector2 pos, bool centered, float depth, bool light)
        {
            //draw three version of text - one for shadow, two for outline to make a cleaner draw
            for (int i = 0; i < 3; ++i)
            {
                //offsets for various sections
                Vector2 offset = new Vector2(0.0f, 0.0f);
                Color text = Color.White;
                float val = TextDrawFlickerManager.GetVal(); //flicker randomally
                Color c = new Color(val, val, val);
                if (!light)
                {
                    c = new Color(0.6f, 0.6f, 0.6f);
                }
                fonts f = fonts.Menu;
                if (i == 2)
                {
                    text = Color.Black;
                    c = text;
                    f = fonts.MenuBorder;
                }
                else if (i == 0)
                {
                    text = Color.Black;
                    text.A = 128;
                    c = text;
                    offset = new Vector2(6.0f, 6.0f);
                }
                if (centered)
                    SceneRenderer.DrawStringCentered(f, s, pos + offset, c, new Vector2(scale, scale), depth + i);
                else
                    SceneRenderer.DrawString(f, s, pos + offset, c, new Vector2(scale, scale), depth + i);
            }
        }

        

        /// <summary>
        /// Hands a fixed four-track list to the MP3 player. fieldInit is passed through unchanged.
        /// </summary>
        public static void PlaySong(bool fieldInit)
        {
            Logger.Log("choosing a song");
            
            List<string> songs = new List<string>();
            songs.Add("incompetech/Hero Down");
            songs.Add("incompetech/Majestic Hills");
            songs.Add("incompetech/String Impromptu Number 1");
            songs.Add("incompetech/The Descent");
            Mp3MusicPlayer.Initialize(songs, true, true, fieldInit);
        }
    }
}
