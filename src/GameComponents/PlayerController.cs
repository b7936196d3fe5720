/*
 * Drives one player's body, a set of physics parts in which every sensor part acts as a hand. A
 * hand grips by being pinned with a revolute joint to a small static anchor body placed under it.
 * Collision callbacks record what each hand touches, Update turns those contacts into welds for
 * every hand except the selected one, and HandleInput selects hands from input and pushes the
 * selected hand with impulses, far harder while some weld exists. Hand data lives in parallel
 * lists indexed by hand number, and a hand sprite's colour doubles as state: red means selected,
 * which Draw and WriteState read back. For network play, WriteState serialises the state,
 * ReadState buffers it in the same order, and CommitReadState applies it; ReadState must run
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PhysicsHandler;
using Renderer;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using FarseerPhysics.Factories;
using TormeBex;
using Microsoft.Xna.Framework.Input;
using FarseerPhysics.Dynamics.Joints;
using MathTools;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework.Audio;

namespace GameComponents
{
    // All around boss class for controlling the player. Especially the input and physical attachments
    public class PlayerController
    {
        /// <summary>
        /// The number of hands the input and anchor loops assume. HandleInput and WriteState index
        /// m_sensors from 0 to NUM_HOOKS - 1, so the body needs at least this many sensor parts.
        /// </summary>
        private const int NUM_HOOKS = 4;

        // The input controllers for the player
        private PlayerInput m_playerInput;

        // The player's physical container
        private PhysicsShape m_player;

        // The sprites for the player's hands
        private SpriteInstance m_glow, m_LS;

        // The physical hand objects
        private List<PhysicalRepresentation> m_sensors;
        /// <summary>
        /// One sprite per hand, in the same order as m_sensors. Its Color is also read as state:
        /// Red marks the selected hand, Lime a hand that just welded, and White a free or
        /// deselected hand.
        /// </summary>
        private List<SpriteInstance> m_sensorSprites;
        /// <summary>
        /// One glyph sprite per mapped control, built by SetControls. It stays null until then, and
        /// Draw indexes it by hand number, so SetControls must run before Draw shows controls.
        /// </summary>
        private List<SpriteInstance> m_buttonSprites;

        // For touching/gripping objects
        private List<Joint> m_welds;

        // The spite for the left/right tip arrow
        private SpriteInstance m_pointArrow, m_cursorLine;

        // The physical hand object that is currently being looked at
        private PhysicalRepresentation m_activeSensor;

        // Some things collided with me
        Dictionary<Fixture, List<Fixture>> m_collidedFixtures;

        // Where to weld on the object that I'm welded to
        List<PhysicalRepresentation> m_connectionPoints;

        // End my turn, chaa
        Action m_EndTurnAction;

        // Why not?
        SpriteInstance m_cursor;

        // Smashing noises
        List<SoundEffect> m_slaps, m_grunts;
        /// <summary>
        /// A fixed table of 100 values drawn once in the constructor. GetPsuedoRand and
        /// GetPsuedoRandInt both step through it using the shared m_randInd, so the combined
        /// sequence repeats every 100 calls.
        /// </summary>
        List<float> m_randLib;
        /// <summary>
        /// Grunt pacing in milliseconds. m_iGruntTimer accumulates elapsed time, and a grunt may
        /// play once it exceeds m_iGruntWait. The wait starts at 2000 and is re-rolled between 1500
        /// and 3500 after each grunt.
        /// </summary>
        int m_randInd, m_iGruntWait = 2000, m_iGruntTimer;

        // For playing the movement sfx
        float m_moveY;

        /// <summary>
        /// Set only by Kill; Disable turns the body off without marking it dead.
        /// </summary>
        private bool m_dead;

        // Whether I control it
        private bool m_isLocal;

        // Round options leak
        RoundOptions m_roundOpt;

        #region Network Vars

        /// <summary>
        /// Set by every Update call; Draw shows nothing until the first Update has run.
        /// </summary>
        public bool FirstFramePassed;

        /// <summary>
        /// Buffers filled by ReadState and applied by CommitReadState, with one entry per body part
        /// or anchor. They are created on the first ReadState, so calling CommitReadState before
        /// any ReadState would dereference null lists.
        /// </summary>
        List<Vector2> m_netSavedPos, m_netSavedVel, m_netSavedConnPos;
        List<float> m_netSavedRot;

        //[1] - Moving hand
        //[2] - I want to activate this hand
        //[0] - Neither
        List<byte> m_netSavedSensors;

        /// <summary>
        /// Receives the vector that follows each flag-1 byte in ReadState; when several hands carry
        /// flag 1, only the last vector is kept.
        /// </summary>
        Vector2 m_netSavedDirection;

        // Determines whether I should read this as a "complex" or "simple" packet
        bool m_wasComplexData;

        #endregion

        // Set some things
        public PlayerController(PhysicsShape player, PhysicsShapeDefinition playerDef, Action endTurn, bool localPlayer, RoundOptions roundOpt)
        {
            m_roundOpt = roundOpt;

            m_isLocal = localPlayer;

            m_dead = false;
            
            // Load in sounds
            m_slaps = new List<SoundEffect>();
            m_grunts = new List<SoundEffect>();
            m_randLib = new List<float>();
            // One hundred values from RandomGenConst fill the table used for picking sounds and
            // timing grunts.
            for (int i = 0; i < 100; i++)
            {
                m_randLib.Add(RandomGenConst.GetRand(0, 1));
            }

            // Asset names are numbered from 1, giving 7 grunts and 31 slaps; later random picks
            // index within these counts.
            for (int i = 1; i <= 7; i++)
                m_grunts.Add(SoundManager.GetSoundEffect("sfx/grunt" + i));

            for (int i = 1; i <= 31; i++)
                m_slaps.Add(SoundManager.GetSoundEffect("sfx/slap" + i));

            // Why not?
            m_cursor = TextureContainer.GetSprite("images/cursorhand", new Vector2(), 10000);
            m_cursor.Origin = -m_cursor.SurfaceScale / 2;
            m_cursor.WidthScale /= 2;
            m_cursor.GetSpriteImage().Height--;
            m_cursor.GetSpriteImage().Y++;
            m_cursor.Origin /= 2;

            // For finishing a turn when everything is still
            m_EndTurnAction = endTurn;

            // Initialize to nothing
            m_collidedFixtures = new Dictionary<Fixture, List<Fixture>>();

            // The physical representation
            m_player = player;

            // Deal with controls
            List<Keys> usedKeysUsed = new List<Keys>();
            for (int i = 0; i < SaveManager.KeysUsed.Count; i++)
            {
                usedKeysUsed.Add(SaveManager.KeysUsed[i]);
            }
            List<Buttons> usedButtonsUsed = new List<Buttons>();
            // Starts with keyboard control over a copy of the saved keys and no buttons.
            // SetControls later replaces this input and also builds the glyph sprites Draw needs.
            m_playerInput = new PlayerInput(-1, usedButtonsUsed, usedKeysUsed, null, SaveManager.KeysUsed[(int)MENUCONTROLMAP.CHECK_MARK]);

            // Some generic sprites
            m_glow = TextureContainer.GetSprite("images/glow", new Vector2(), 0);
            m_LS = ButtonManager.GetButton(BUTTON_TYPES.LS, true);

            // Containers for sensors
            m_sensors = new List<PhysicalRepresentation>();
            m_sensorSprites = new List<SpriteInstance>();

            // The physical objects and sprites used for attaching to objects
            m_connectionPoints = new List<PhysicalRepresentation>();
            for (int i = 0; i < NUM_HOOKS; i++)
            {
                // Each anchor is a 10 by 10 static sensor body in category 2. OnSensorCollide
                // ignores category 2, so hands never record anchors as touched objects.
                m_connectionPoints.Add(PhysicsObjectManager.CreatePhysicalRepresentation(new Rectangle(0, 0, 10, 10), Category.Cat2, true));
                m_connectionPoints.Last().Sensor = true;
                m_connectionPoints.Last().Static = true;
            }

            // Find and initialize the sensors
            for (int i = 0; i < m_player.m_phyObjs.Count; i++)
            {
                // Get the sensors
                if (m_player.m_phyObjs[i].Sensor)
                {
                    // Every body part flagged as a sensor becomes a hand, in body order. Its
                    // sprite is taken from the same index in m_player.sprites, and its first
                    // fixture becomes a key in m_collidedFixtures. The collision callbacks and
                    // Update look hands up by that fixture, and a lookup with any other fixture
                    // throws KeyNotFoundException.
                    m_sensors.Add(m_player.m_phyObjs[i]);

                    ( m_player.m_phyObjs[i]).SetCollisionHandler(OnSensorCollide);
                    ( m_player.m_phyObjs[i]).SetSeparateHandler(OnSensorSeparate);
                    m_sensorSprites.Add(m_player.sprites[i]);
                    m_sensorSprites.Last().Depth = 0;
                    m_player.sprites[i].Alpha = 0.8f;
                    m_player.sprites[i].Color = Color.White;

                    // Make an entry in the collided dictionary for each sensor
                    m_collidedFixtures.Add(m_sensors.Last().GetGeom().FixtureList[0], new List<Fixture>());
                }
            }

            // The joins used for welding
            m_welds = new List<Joint>();

            // The prompt that indicates the left/right direction
            m_pointArrow = TextureContainer.GetSprite("images/humanClean", new Rectangle(15, 339, 254, 44), new Vector2(), 10000);
            m_cursorLine = TextureContainer.GetSprite("images/whitesquare", new Vector2(), 8000);

            m_activeSensor = null;
        }

        public bool IsDead { get { return m_dead; } }

        // Killx
        public void Kill()
        {
            // Disables every joint in the first body part's joint list; joints attached only to
            // other parts are not touched here.
            JointEdge currJoint = m_player.m_phyObjs[0].GetGeom().JointList;
            while (currJoint != null)
            {
                currJoint.Joint.Enabled = false;
                currJoint = currJoint.Next;
            }
            // Hands are switched off, and every other part gets a random velocity with each
            // component between -100 and 100. Then every pair of distinct parts is told to collide
            // with each other again.
            for (int i = 0; i < m_player.m_phyObjs.Count; i++)
            {
                if (m_player.m_phyObjs[i].Sensor)
                {
                    m_player.m_phyObjs[i].Enabled = false;
                }
                else
                {
                    m_player.m_phyObjs[i].Velocity = new Vector2(RandomGenConst.GetRand(-100, 100), RandomGenConst.GetRand(-100, 100));
                }
                for (int j = 0; j < m_player.m_phyObjs.Count; j++)
                {
                    if (i == j) continue;
                    m_player.m_phyObjs[i].GetGeom().RestoreCollisionWith(m_player.m_phyObjs[j].GetGeom());
                }
            }
            m_dead = true;
        }

        public void Disable()
        {
            // Uses the same joint walk as Kill, but switches off every part, hands included, and
            // sets no velocity and no dead flag.
            JointEdge currJoint = m_player.m_phyObjs[0].GetGeom().JointList;
            while (currJoint != null)
            {
                currJoint.Joint.Enabled = false;
                currJoint = currJoint.Next;
            }
            for (int i = 0; i < m_player.m_phyObjs.Count; i++)
            {
                m_player.m_phyObjs[i].Enabled = false;
                
            }
        }

        // Specifies input stuffs
        public void SetControls(int joystick)
        {
            m_buttonSprites = new List<SpriteInstance>();
            // A negative joystick index selects keyboard control with the saved keys; any other
            // index uses the saved gamepad buttons. Either way one glyph is built per mapped
            // control, in control-map order, and Draw pairs glyph i with hand i.
            if (joystick < 0)
            {
                // Get the keyboard input
                List<Keys> usedKeysUsed = new List<Keys>();
                for (int i = 0; i < SaveManager.KeysUsed.Count; i++)
                {
                    usedKeysUsed.Add(SaveManager.KeysUsed[i]);
                    m_buttonSprites.Add(ButtonManager.GetKey(usedKeysUsed[i]));
                }
                m_playerInput = new PlayerInput(-1, new List<Buttons>(), usedKeysUsed, null, SaveManager.KeysUsed[(int)MENUCONTROLMAP.CHECK_MARK]);
            }
            else
            {
                List<Buttons> usedButtonsUsed = new List<Buttons>();
                for (int i = 0; i < SaveManager.ButtonsUsed.Count; i++)
                {
                    usedButtonsUsed.Add(SaveManager.ButtonsUsed[i]);
                    m_buttonSprites.Add(ButtonManager.GetButton(SaveManager.ButtonsUsed[i], false));
                }
                m_playerInput = new PlayerInput(joystick, usedButtonsUsed, new List<Keys>(), SaveManager.ButtonsUsed[(int)MENUCONTROLMAP.CHECK_MARK], null);
            }
        }

        // I either didn't have some welds, or I lost them all
        public void ClearWelds()
        {
            // Each joint is disabled and removed from the simulation before the list is emptied.
            // Sprite colours and the selected hand are left unchanged.
            for (int i = 0; i < m_welds.Count; i++)
            {
                m_welds[i].Enabled = false;
                PhysicsObjectManager.GetSimulation().RemoveJoint(m_welds[i]);
            }
            m_welds.Clear();
        }

        public float GetBoundingHeight()
        {
            // Negates the bounds' minimum Y so that an extent above the origin comes back
            // positive; for example, mins.Y = -120 gives 120.
            return -m_player.GetBoundMins().Y;
        }

        public float GetBoundingHoriz()
        {
            return m_player.GetBoundMaxs().X;
        }

        /// <summary>
        /// Controls are drawn only after FirstFramePassed is set and while the first hand is
        /// enabled, so they vanish once Kill or Disable switches the hands off.
        /// </summary>
        public void Draw(TimeTracker gameTime)
        {
            // Only show controls to local users
            if (FirstFramePassed && m_sensors[0].Enabled)
            {
                if (m_playerInput.IsMouseControlled)
                {
                    m_cursor.Position = ControlManager.CursorPositionCamera() / SceneRenderer.GetCameraZoom();
                    m_cursor.Draw(gameTime);
                }

                // Only the red, selected hand gets the glow, direction arrow and cursor line.
                for (int i = 0; i < m_sensorSprites.Count; i++)
                {
                    if (m_sensorSprites[i].Color != Color.Red)
                    {
                        continue;
                    }
                    m_glow.Position = m_sensorSprites[i].Position;


                    float size = 170;
                    // Maps the flicker value linearly: 0.8 gives alpha 0.5, 0.9 gives 0.75 and 1.0
                    // gives 1.
                    float alpha = (0.5f + 0.5f * (TextDrawFlickerManager.GetVal() - 0.8f) / 0.2f) ;
                    m_glow.WidthScale = size;
                    m_glow.Depth = m_sensorSprites[i].Depth - 1f;

                    m_glow.Alpha = alpha;
                    m_glow.Draw(gameTime);

                    // Draw the hand hint thing
                    m_LS.Alpha += 2 * gameTime.FractionOfSecond;
                    m_LS.Position = m_glow.Position;

                    Vector2 dir = m_playerInput.Direction(m_sensorSprites[i].Position);
                    // Stores the vertical input for Update's grunt check; HandleInput also writes
                    // it.
                    m_moveY = dir.Y;

                    // The visible slice of the arrow image shrinks as the input weakens, while its
                    // right edge stays at 269 (15 + 254). A unit-length direction gives X = 91 and
                    // Width = 178; a zero direction gives X = 269 and Width = 0.
                    m_pointArrow.GetSpriteImage().X = (int)(15 + 254 * 0.3f + 254 * 0.7f * (1 - dir.Length()));
                    m_pointArrow.GetSpriteImage().Width = 254 - m_pointArrow.GetSpriteImage().X + 15;
                    m_pointArrow.RecalcTexCoordinates();
                    m_pointArrow.FlatColor = true;
                    m_pointArrow.Color = Color.Black;
                    // Origin and scale use integer halves of the slice width, so the arrow's drawn
                    // length follows the input strength.
                    m_pointArrow.Origin = new Vector2(-m_pointArrow.GetSpriteImage().Width / 4, 0);
                    m_pointArrow.SurfaceScale = new Vector2(m_pointArrow.GetSpriteImage().Width / 2, 22) * 1;
                    m_pointArrow.Position = m_glow.Position;
                    m_pointArrow.Depth = m_glow.Depth - 1;
                    m_pointArrow.Rotation = VectorTools.GetAngleFromVector(dir);
                    m_pointArrow.Alpha += 2 * gameTime.FractionOfSecond;
                    // Remote players' arrows are updated but not drawn.
                    if (m_isLocal)
                    {
                        m_pointArrow.Draw(gameTime);
                    }

                    // Mouse players also get a red line, centred midway between cursor and arrow
                    // and stretched to the distance between them. Its angle comes from the input
                    // direction, not from those two points.
                    if (m_playerInput.IsMouseControlled)
                    {
                        // Draw the fancy hint
                        m_cursorLine.Position = (m_cursor.Position + m_pointArrow.Position) / 2;
                        m_cursorLine.SurfaceScale = new Vector2((m_cursor.Position - m_pointArrow.Position).Length(), 6);
                        m_cursorLine.Rotation = VectorTools.GetAngleFromVector(dir);
                        m_cursorLine.Depth = m_pointArrow.Depth - 1;
                        m_cursorLine.Alpha = m_pointArrow.Alpha * 0.75f;
                        m_cursorLine.Color = Color.Red;

                        if (m_isLocal)
                            m_cursorLine.Draw(gameTime);
                    }
                }
                // Every hand is drawn at its physics position, with the glyph of control i at the
                // same spot and the hand sprite's depth kept 0.01 below the glyph's. This assumes
                // there are at least as many mapped controls as hands.
                for (int i = 0; i < m_sensorSprites.Count; i++)
                {
                    m_sensorSprites[i].WidthScale = 40;
                    m_sensorSprites[i].Alpha = 1;
                    m_sensorSprites[i].Depth = m_buttonSprites[i].Depth - 0.01f;
                    m_sensorSprites[i].Position = m_sensors[i].Position;
                    m_sensorSprites[i].Draw(gameTime);
                    m_buttonSprites[i].Position = m_sensors[i].Position;
                    m_buttonSprites[i].WidthScale = 32;
                    m_buttonSprites[i].Draw(gameTime);
                }
            }
        }

        // Something smashes into me
        #region Collision Stuff

        // Just gimme their shit!
        public bool OnSensorCollide(Fixture f1, Fixture f2, Contact c)
        {
            // f1 must be a hand fixture registered in the constructor. Category 2 fixtures and
            // other sensors are never recorded, and duplicates are skipped. Returning true lets
            // the contact proceed.
            if (f2.CollisionCategories != Category.Cat2 && !f2.IsSensor && !m_collidedFixtures[f1].Contains(f2))
            {
                m_collidedFixtures[f1].Add(f2);
            }
            return true;
        }

        // Well they're gone, forget this!
        public void OnSensorSeparate(Fixture f1, Fixture f2)
        {
            // Fixtures that were never recorded are ignored.
            if (m_collidedFixtures[f1].Contains(f2))
                m_collidedFixtures[f1].Remove(f2);
        }

        #endregion

        // Grunt noises and welding hands to whatever they touch
        public void Update(TimeTracker gameTime)
        {
            FirstFramePassed = true;

            // A grunt needs a selected hand, at least one weld, upward input stronger than 0.5
            // (negative Y), the first body part's Velocity.Y below -500, and the timer past its
            // wait.
            m_iGruntTimer += gameTime.ElapsedMilli;
            // Play a grunt sound when we're applying a bunch of thrust in the welded state
            if (m_activeSensor != null && m_welds.Count > 0 && m_moveY < -0.5f && m_player.m_phyObjs[0].Velocity.Y < -500 && m_iGruntTimer > m_iGruntWait)
            {
                m_iGruntTimer = 0;
                // The next wait is 1500 + floor(2000 * r) for the next table value r; for example,
                // r = 0.25 gives 2000 ms.
                m_iGruntWait = GetPsuedoRandInt(1500, 3500);
                SoundManager.AddSoundToPlay(m_grunts[GetPsuedoRandInt(0, m_grunts.Count)]);
            }

            // Only local users weld their hands
            if (m_isLocal)
            {
                // Every recorded contact is re-offered to SensorApplication each frame. A hand
                // that was selected when it first touched something therefore welds as soon as it
                // is deselected while still touching. Remote players get welds only through
                // CommitReadState.
                for (int i = 0; i < m_sensors.Count; i++)
                {
                    List<Fixture> touching = m_collidedFixtures[m_sensors[i].GetFixtures()[0]];
                    for (int j = 0; j < touching.Count; j++)
                    {
                        SensorApplication(m_sensors[i].GetFixtures()[0], touching[j]);
                    }
                }
            }
        }

        // I need to be controlled
        public void HandleInput(TimeTracker gameTime)
        {
            // Only process input for local users
            if (IsLocalPlayer())
            {
                // Handle hand-switching input (possibly local)
                // If they want to switch
                if (m_activeSensor != null)
                {
                    // If the selected hand's button is no longer held, calling SetHandle with that
                    // same index deselects the hand and frees its welds.
                    for (int i = 0; i < NUM_HOOKS; i++)
                    {
                        if (m_sensors[i] == m_activeSensor)
                        {
                            if (!m_playerInput.IsHolding(i))
                            {
                                SetHandle(i);
                            }
                        }
                    }
                }
                // A fresh press, or holding a button while nothing is selected, selects that hand.
                // If several buttons qualify in one frame, the highest-index fresh press wins;
                // otherwise the lowest-index held button wins.
                for (int i = 0; i < NUM_HOOKS; i++)
                {
                    if (m_playerInput.IsPressed(i) || (m_activeSensor == null && m_playerInput.IsHolding(i)))
                    {
                        if (m_sensors[i] != m_activeSensor)
                        {
                            SetHandle(i);
                        }
                    }
                }

                // HitComplete ends the turn through the callback given to the constructor.
                if (m_playerInput.HitComplete())
                {
                    // Done with turn I guess
                    m_EndTurnAction();
                }
            }
            // With some weld to push against, the impulse is 10000 * direction * seconds * round
            // modifier; a selected hand with no welds gets a tenth of that. For example, a unit
            // direction over a 1/60 s frame with modifier 1 gives about 167, versus about 17.
            // Remote players keep a zero direction here, so they get no push.
            if (CanMove())
            {
                Vector2 direction = new Vector2();
                if (IsLocalPlayer())
                {
                    direction = m_playerInput.Direction(m_activeSensor.Position);
                }
                
                m_moveY = direction.Y;
                
                m_activeSensor.ApplyImpulse(10000 * direction * gameTime.FractionOfSecond * CommonComponents.GetImpulseMod(m_roundOpt));
            }
            else if (m_activeSensor != null)
            {
                Vector2 direction = new Vector2();
                if (IsLocalPlayer())
                {
                    direction = m_playerInput.Direction(m_activeSensor.Position);
                }
                m_activeSensor.ApplyImpulse(1000 * direction * gameTime.FractionOfSecond * CommonComponents.GetImpulseMod(m_roundOpt));
            }
        }
        public bool IsLocalPlayer()
        {
            return m_isLocal;
        }
        public bool CanMove()
        {
            return m_welds.Count > 0 && m_activeSensor != null;
        }

        /// <summary>
        /// Resets the pointer and zeroes the hint alphas so Draw fades them back in.
        /// </summary>
        public void SetHandle(int i)
        {
            m_playerInput.ResetCursor();
            m_LS.Alpha = 0;
            m_pointArrow.Alpha = 0;
            // Choosing a different hand makes it the selected, red hand, returns the old one to
            // white, and drops the new hand's own welds so it can move. Choosing the already
            // selected hand deselects it instead.
            if (m_sensors[i] != m_activeSensor)
            {
                if (m_activeSensor == null)
                {
                    m_activeSensor = m_sensors[i];
                    m_sensorSprites[i].Color = Color.Red;
                }
                else
                {
                    // Change the texture of the past marked one
                    for (int j = 0; j < m_sensors.Count; j++)
                    {
                        if (m_sensors[j] == m_activeSensor)
                        {
                            m_sensorSprites[j].Color = Color.White;
                            m_activeSensor = m_sensors[i];
                            m_sensorSprites[i].Color = Color.Red;
                            break;
                        }
                    }
                }
                // Iterates backwards so that RemoveAt skips no entries. A weld belongs to a hand
                // when its BodyA is that hand's body, which is the order WeldJoint uses.
                for (int i2 = m_welds.Count - 1; i2 >= 0; i2--)
                {
                    if (m_welds[i2].BodyA == m_activeSensor.GetGeom())
                    {
                        m_welds[i2].Enabled = false;
                        PhysicsObjectManager.GetSimulation().RemoveJoint(m_welds[i2]);
                        m_welds.RemoveAt(i2);
                        if (m_activeSensor != null)
                        {
                            m_activeSensor.Position = m_activeSensor.Position;
                        }
                    }
                }
                return;
            }
            // On the same-hand path, the selected hand's welds are dropped, its sprite turns white
            // and no hand stays selected.
            for (int i2 = m_welds.Count - 1; i2 >= 0; i2--)
            {
                if (m_welds[i2].BodyA == m_activeSensor.GetGeom())
                {
                    m_welds[i2].Enabled = false;
                    PhysicsObjectManager.GetSimulation().RemoveJoint(m_welds[i2]);
                    m_welds.RemoveAt(i2);
                    if (m_activeSensor != null)
                    {
                        m_activeSensor.Position = m_activeSensor.Position;
                    }
                }
            }
            for (int j = 0; j < m_sensors.Count; j++)
            {
                if (m_sensors[j] == m_activeSensor)
                {
                    m_sensorSprites[j].Color = Color.White;
                    break;
                }
            }
            m_activeSensor = null;
        }
        public bool Welded
        {
            get { return m_welds.Count > 0; }
        }

        /// <summary>
        /// Matches welds by BodyA, which WeldJoint always sets to the hand's body.
        /// </summary>
        public bool HasWeld(PhysicalRepresentation r)
        {
            for (int i = 0; i < m_welds.Count; i++)
            {
                if (m_welds[i].BodyA == r.GetGeom())
                {
                    return true;
                }
            }
            return false;
        }

        #region Sensor collisions
        /// <summary>
        /// Accepts a sensor and non-sensor pair in either order, ignoring category 2 fixtures.
        /// </summary>
        public void SensorApplication(Fixture f1, Fixture f2)
        {
            // A hand is touching something else
            if ((f1.IsSensor && !f2.IsSensor && f2.CollisionCategories != Category.Cat2) || (f2.IsSensor && !f1.IsSensor && f1.CollisionCategories != Category.Cat2))
            {
                for (int i = 0; i < m_sensors.Count; i++)
                {
                    // The selected hand is skipped so it can be steered freely. Any other hand on
                    // either fixture's body welds once, and a slap plays if either fixture is in
                    // category 3.
                    if (m_sensors[i].GetGeom() == f1.Body && m_activeSensor != m_sensors[i] || m_sensors[i].GetGeom() == f2.Body && m_activeSensor != m_sensors[i])
                    {
                        // Weld it if it's not already welded
                        if (!HasWeld(m_sensors[i]))
                        {
                            WeldJoint(i, f1.CollisionCategories == Category.Cat3 || f2.CollisionCategories == Category.Cat3);
                        }
                    }
                }
            }
        }
        public float GetPsuedoRand(float min, float max)
        {
            // The index advances before reading, so the first call reads entry 1. The stored value
            // is scaled into the range; for example, min 2, max 4 and a stored 0.25 give 2.5.
            m_randInd++;
            if (m_randInd >= m_randLib.Count)
            {
                m_randInd = 0;
            }
            return min + (max - min) * m_randLib[m_randInd];
        }
        public int GetPsuedoRandInt(int min, int max)
        {
            m_randInd++;
            if (m_randInd >= m_randLib.Count)
            {
                m_randInd = 0;
            }
            // Floors the scaled offset; with min 0, max 31 (the slap count) and a stored 0.5, the
            // result is 15.
            return min + (int)Math.Floor( (max - min) * m_randLib[m_randInd]);
        }
        public void WeldJoint(int i, bool slapNoise)
        {
            
            // Moves anchor i under hand i, then joins the hand body (BodyA) to the anchor with a
            // revolute joint at the hand's centre. The hand stays pinned to that point but can
            // still rotate.
            m_connectionPoints[i].Position = m_sensors[i].Position;
            m_welds.Add(JointFactory.CreateRevoluteJoint(PhysicsObjectManager.GetSimulation(), m_sensors[i].GetGeom(), m_connectionPoints[i].GetGeom(), m_connectionPoints[i].GetGeom().GetLocalPoint(m_sensors[i].GetGeom().WorldCenter)));
            if (slapNoise)
                SoundManager.AddSoundToPlay(m_slaps[GetPsuedoRandInt(0, m_slaps.Count)]);
            // Rumble strength is hand speed / 2000, capped at 0.25; for example, speed 300 gives
            // 0.15 and any speed from 500 up gives 0.25.
            if (IsLocalPlayer() && m_playerInput.ControlIndex >= 0 && SaveManager.Vibration)
                ControlManager.SetVibration(m_playerInput.ControlIndex, Math.Min(0.25f, m_sensors[i].Velocity.Length() / 2000));
            // Lime replaces the hand's colour; elsewhere only Red is tested, and welds are checked
            // through HasWeld.
            m_sensorSprites[i].Color = Color.Lime;
        }
        public void UnweldJoint(int i)
        {
            // Removes every weld on hand i, iterating backwards; unlike SetHandle, it leaves the
            // sprite colour and the selection unchanged.
            for (int j = m_welds.Count - 1; j >= 0; j--)
            {
                if (m_welds[j].BodyA == m_sensors[i].GetGeom())
                {
                    m_welds[j].Enabled = false;
                    PhysicsObjectManager.GetSimulation().RemoveJoint(m_welds[j]);
                    m_welds.RemoveAt(j);
                }
            }
        }
        #endregion

        // Out over the network
        public void WriteState(bool complexData)
        {
            // ReadState must mirror this layout exactly. A complex packet starts with the
            // position, rotation and velocity of every body part. Every packet then has one
            // position per anchor and one flag byte per hand.
            if (complexData)
            {
                for (int i = 0; i < m_player.m_phyObjs.Count; i++)
                {
                    Steam.P2PNetworking.Write(m_player.m_phyObjs[i].Position);
                    Steam.P2PNetworking.Write(m_player.m_phyObjs[i].Rotation);
                    Steam.P2PNetworking.Write(m_player.m_phyObjs[i].Velocity);
                }
            }
            for (int i = 0; i < m_connectionPoints.Count; i++)
            {
                // Sends the anchor position for a welded hand and the hand's own position for a
                // free one; in simple packets the receiver snaps hands to these positions.
                if (HasWeld(m_sensors[i]))
                {
                    Steam.P2PNetworking.Write(m_connectionPoints[i].Position);
                }
                else
                {
                    Steam.P2PNetworking.Write(m_sensors[i].Position);
                }
            }
            for (int i = 0; i < m_sensorSprites.Count; i++)
            {
                // Flag 1, for the selected hand, is followed by the current input direction. Flag
                // 2 marks a welded hand that is not selected, and 0 a free, unselected hand.
                if (m_sensorSprites[i].Color == Color.Red)
                {
                    Steam.P2PNetworking.Write((byte)1);
                    Vector2 indir = m_playerInput.Direction(m_sensorSprites[i].Position);
                    Steam.P2PNetworking.Write(indir);
                }
                else if (HasWeld(m_sensors[i]))
                {
                    Steam.P2PNetworking.Write((byte)2);
                }
                else
                {
                    Steam.P2PNetworking.Write((byte)0);
                }
            }
        }
        
        // Deal with bytewise manipulation
        void Insert(byte[] container, byte[] toInsert, int startIndex, int len)
        {
            // Copies the first len bytes of toInsert into container starting at startIndex;
            // Array.Copy throws if either range runs past the end of its array.
            Array.Copy(toInsert, 0, container, startIndex, len);
        }

        // Benjamin Button
        public void CommitReadState()
        {
            // Only process a "complex" packet in a  "complex" call
            if (m_wasComplexData)
            {
                // Complex packets overwrite the full pose of every part before hands and anchors
                // are reconciled.
                for (int i = 0; i < m_player.m_phyObjs.Count; i++)
                {
                    m_player.m_phyObjs[i].Position = m_netSavedPos[i];
                    m_player.m_phyObjs[i].Rotation = m_netSavedRot[i];
                    m_player.m_phyObjs[i].Velocity = m_netSavedVel[i];
                }
            }
            for (int i = 0; i < m_connectionPoints.Count; i++)
            {
                m_connectionPoints[i].Position = m_netSavedConnPos[i];
            }
            for (int i = 0; i < m_sensorSprites.Count; i++)
            {
                // Deal with "simple" calls
                if (m_wasComplexData == false)
                {
                    // Simple packets carry only anchor positions, so each hand is snapped to its
                    // received value. That value is the anchor position for a welded hand and the
                    // hand's own position otherwise.
                    m_sensors[i].Position = m_connectionPoints[i].Position;
                }
                
                // Well, actually deal with everything
                byte flag = m_netSavedSensors[i];
                // Flag 1 selects this hand if it is not already selected, which also drops its
                // welds through SetHandle.
                if (flag == 1)
                {
                    // Force them to this sensor
                    if (m_activeSensor != m_sensors[i])
                    {
                        SetHandle(i);
                    }
                }
                else if (flag == 2)
                {
                    // Some shenanigans that shouldn't happen in real-play, forcefully weldin' stuffs ain't easy
                    if (m_activeSensor == m_sensors[i])
                    {
                        // Ahh, they want this person
                        SetHandle(i);
                    }
                    // After any deselection above, a missing weld is recreated with a slap sound.
                    // WeldJoint moves the anchor to the hand's current position, which in a simple
                    // packet is the anchor position just received.
                    if (!HasWeld(m_sensors[i]))
                    {
                        WeldJoint(i, true);
                    }
                }
                else
                {
                    // Flag 0 means the hand must be neither selected nor welded, so either state
                    // is undone if present.
                    if (m_activeSensor == m_sensors[i])
                    {
                        SetHandle(i);
                    }
                    if (HasWeld(m_sensors[i]))
                    {
                        UnweldJoint(i);
                    }
                }
            }
            // Cleared so the next commit applies a full pose only if another complex packet is
            // read in the meantime.
            m_wasComplexData = false;
        }

        // Read data off my dick
        public void ReadState(bool complexData)
        {
            // OR-ing keeps a complex packet pending: if a complex and then a simple packet arrive
            // before one commit, the pose from the complex packet is still applied.
            m_wasComplexData = m_wasComplexData || complexData;
            // The buffers are sized once, on the first call, from the part, anchor and hand
            // counts.
            if (m_netSavedPos == null)
            {
                m_netSavedPos = new List<Vector2>();
                m_netSavedRot = new List<float>();
                m_netSavedVel = new List<Vector2>();
                for (int i = 0; i < m_player.m_phyObjs.Count; i++)
                {
                    m_netSavedPos.Add(new Vector2());
                    m_netSavedRot.Add(new float());
                    m_netSavedVel.Add(new Vector2());
                }

                m_netSavedConnPos = new List<Vector2>();
                for (int i = 0; i < m_connectionPoints.Count; i++)
                {
                    m_netSavedConnPos.Add(new Vector2());
                }

                m_netSavedSensors = new List<byte>();
                for (int i = 0; i < m_sensorSprites.Count; i++)
                {
                    m_netSavedSensors.Add(0);
                }
                m_netSavedDirection = new Vector2();
            }
            // Reads in exactly the order WriteState writes. The direction vector after a flag-1
            // byte must be consumed to keep later reads aligned.
            if (complexData)
            {
                for (int i = 0; i < m_player.m_phyObjs.Count; i++)
                {
                    m_netSavedPos[i] = Steam.P2PNetworking.GetVector2();
                    m_netSavedRot[i] = Steam.P2PNetworking.GetSingle();
                    m_netSavedVel[i] = Steam.P2PNetworking.GetVector2();
                }
            }
            for (int i = 0; i < m_connectionPoints.Count; i++)
            {
                m_netSavedConnPos[i] = Steam.P2PNetworking.GetVector2();
            }
            for (int i = 0; i < m_sensorSprites.Count; i++)
            {
                m_netSavedSensors[i] = Steam.P2PNetworking.GetByte();
                if (m_netSavedSensors[i] == 1)
                {
                    m_netSavedDirection = Steam.P2PNetworking.GetVector2();
                }
            }
        }
    }
}
