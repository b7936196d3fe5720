/*
 * Shows the title screen and main menu over ragdoll figures that wobble in the physics simulation
 * behind the text. Each menu is three parallel lists (labels, activate actions and highlight
 * actions) rebuilt by BaseMenu, SoloMenu or TourneyMenu. HandleInput moves m_iCursor through these
 * lists and calls the matching delegate. Each highlight action rebuilds the figures by calling
 * ClearPeople, filling m_personOffs and then calling GeneratePeople, and may also fill
 * m_descriptions for the side panel. Update drags each figure toward a fresh random point every
 * 500 ms and steps the physics, while Draw slides the menu markers and layers the text in three
 * passes. Several entries pop this screen before constructing the next one, and trial builds send
 * locked modes to the purchase screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Renderer;
using PhysicsHandler;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;
using GameComponents;
using TormeBex;
using MusicPlayer;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;


namespace Screens
{
    /// <summary>
    /// Builds all of its physics, audio and menu state in the constructor, so the screen is usable
    /// as soon as it is constructed.
    /// </summary>
    public class IntroScreen : Screen
    {
        /// <summary>
        /// Slap sounds loaded as sfx/slap1 to sfx/slap31; HandleInput plays a random one for each
        /// menu input.
        /// </summary>
        List<SoundEffect> m_slaps;

        /// <summary>
        /// Background figures, one per entry of m_personOffs; GeneratePeople rebuilds this list and
        /// ClearPeople tears it down.
        /// </summary>
        List<PhysicsShape> m_player;
        /// <summary>
        /// For each figure, its sensor physics objects in shape order; GeneratePeople pins the
        /// first two of them in place.
        /// </summary>
        List<List<PhysicalRepresentation>> m_Sensors;
        /// <summary>
        /// One mouse joint per figure on its first body; Update moves its target to make the figure
        /// sway.
        /// </summary>
        List<FixedMouseJoint> m_hold;
        /// <summary>
        /// Placement offset of each figure relative to the (0, 200) base position; its Y also
        /// shifts the figure's sprite depth.
        /// </summary>
        List<Vector2> m_personOffs;


        /// <summary>
        /// Full-screen menu background, stretched to the screen size in the constructor.
        /// </summary>
        SpriteInstance m_Bg;
        /// <summary>
        /// Milliseconds accumulated toward the next 500 ms retarget of the hold joints.
        /// </summary>
        int m_timer;

        /// <summary>
        /// m_text, m_actions, m_highlightActions and m_menuMarker are parallel by index; Update
        /// removes the Purchase entry from all four together so they stay aligned.
        /// </summary>
        List<string> m_text;
        List<System.Action> m_actions;
        List<System.Action> m_highlightActions;
        List<SpriteInstance> m_menuMarker;
        /// <summary>
        /// Index into the parallel menu lists; it wraps within the first seven entries.
        /// </summary>
        int m_iCursor;
        /// <summary>
        /// Shape definition shared by every generated figure; the constructor must set it before
        /// the first GeneratePeople call.
        /// </summary>
        PhysicsShapeDefinition m_playerDef;

        /// <summary>
        /// 0 for the base menu and 1 for a submenu; it decides whether B returns to the title
        /// prompt or to the base menu.
        /// </summary>
        int m_iSubMenu;

        /// <summary>
        /// Single light placed relative to the camera, used with the humanClean normal map.
        /// </summary>
        RenderLight m_light;
        /// <summary>
        /// Marker sprite whose position tracks the first figure's hold target in Draw.
        /// </summary>
        SpriteInstance m_holdMarker;

        /// <summary>
        /// Lines shown centered in the side panel; rebuilt by each highlight action and drawn only
        /// while a controller owns the menu.
        /// </summary>
        List<string> m_descriptions;

        /// <summary>
        /// Disables and removes every joint listed in each figure's jointObjs, then removes its
        /// physics objects; does nothing before the first GeneratePeople call, when m_player is
        /// still null.
        /// </summary>
        public void ClearPeople()
        {
            if (m_player != null)
            {
                for (int i = 0; i < m_player.Count; i++)
                {
                    for (int j = 0; j < m_player[i].jointObjs.Count; j++)
                    {
                        m_player[i].jointObjs[j].Enabled = false;
                        PhysicsObjectManager.GetSimulation().RemoveJoint(m_player[i].jointObjs[j]);
                    }

                    for (int j = 0; j < m_player[i].m_phyObjs.Count; j++)
                    {
                        PhysicsObjectManager.RemoveObject(m_player[i].m_phyObjs[j]);
                    }
                }
            }
        }

        /// <summary>
        /// Creates one figure per m_personOffs entry, replacing m_player, m_Sensors and m_hold. It
        /// needs PhysicsObjectManager initialized and m_playerDef set, because it adds joints
        /// straight to the simulation.
        /// </summary>
        public void GeneratePeople()
        {
            m_holdMarker = TextureContainer.GetSprite("images/whitesquare", new Vector2(), 10000f);

            m_player = new List<PhysicsShape>();
            m_Sensors = new List<List<PhysicalRepresentation>>();
            m_hold = new List<FixedMouseJoint>();

            for (int i = 0; i < m_personOffs.Count; i++)
            {
                m_player.Add(new PhysicsShape(m_playerDef, false));
                // Skin tone blend factor b = 1 - r*r, which favours the first colour; for example
                // r = 0.5 gives b = 0.75, so the tint is 75% black plus 25% white.
                float b = RandomGenIncon.GetRand(0f, 1f);
                b *= b;
                b = 1 - b;
                Vector3 black = new Color(253, 200, 158).ToVector3(),
                    white = new Color(68, 34, 6).ToVector3();

                m_Sensors.Add(new List<PhysicalRepresentation>());

                int j;
                for (j = 0; j < m_player.Last().sprites.Count; j++)
                {
                    SpriteInstance sp = m_player.Last().sprites[j];
                    // Moves every sprite's depth by the figure's Y offset minus 100, so figures
                    // placed at different heights layer consistently; an offset with Y = 80 lowers
                    // depth by 20.
                    sp.Depth += (m_personOffs[i].Y - 100f);
                }
                int q, z;
                // The inner loop sets CollidesWith to 0 on each object whenever the shape has any
                // other object, so the body parts stop colliding.
                for (q = 0; q < m_player.Last().m_phyObjs.Count; q++)
                {
                    for (z = 0; z < m_player.Last().m_phyObjs.Count; z++)
                    {
                        if (q != z)
                        {
                            m_player.Last().m_phyObjs[q].CollidesWith = 0;
                        }
                    }

                    // Places each part at the base position (0, 200) plus this figure's offset.
                    m_player.Last().m_phyObjs[q].Position += new Vector2(0f, 200f) + m_personOffs[i];
                    m_player.Last().sprites[q].Color = new Color(black * b + white * (1f - b));

                    // Sensor parts are collected for pinning and hidden with zero alpha; the
                    // flicker in Draw only touches sprites with alpha above zero, so they stay
                    // hidden.
                    if (m_player.Last().m_phyObjs[q].Sensor)
                    {
                        m_Sensors.Last().Add(m_player.Last().m_phyObjs[q]);
                        m_player.Last().sprites[q].Alpha = 0f;
                    }
                }



                // Each revolute joint in jointObjs gets a companion friction joint (max torque 10)
                // on the same bodies and anchors, which damps limb swinging. The joint in the last
                // slot, if it is revolute, instead gets limits of plus or minus 0.5.
                for (j = 0; j < m_player.Last().jointObjs.Count; j++)
                {
                    if (m_player.Last().jointObjs[j] is RevoluteJoint)
                    {

                        if (j < m_player.Last().jointObjs.Count - 1)
                        {
                            FrictionJoint f = new
                                FarseerPhysics.Dynamics.Joints.FrictionJoint(m_player.Last().jointObjs[j].BodyA, m_player.Last().jointObjs[j].BodyB,
                                ((FarseerPhysics.Dynamics.Joints.RevoluteJoint)m_player.Last().jointObjs[j]).LocalAnchorA,
                                ((FarseerPhysics.Dynamics.Joints.RevoluteJoint)m_player.Last().jointObjs[j]).LocalAnchorB);
                            f.MaxTorque = 10f;
                            PhysicsObjectManager.GetSimulation().AddJoint(f);
                        }
                        else
                        {
                            ((FarseerPhysics.Dynamics.Joints.RevoluteJoint)m_player.Last().jointObjs[j]).LowerLimit = -.5f;
                            ((FarseerPhysics.Dynamics.Joints.RevoluteJoint)m_player.Last().jointObjs[j]).UpperLimit = .5f;
                        }
                    }
                }


                // Pins the first two sensors, which requires the shape definition to hold at least
                // two sensor objects; with fewer, this indexing throws.
                m_Sensors.Last()[1].Static = true;
                m_Sensors.Last()[0].Static = true;

                // Keeps the first body from rotating, so the figure hangs upright from it.
                FixedAngleJoint j2 = new FixedAngleJoint(m_player.Last().m_phyObjs[0].GetGeom());
                PhysicsObjectManager.GetSimulation().AddJoint(j2);


                // Hold joint on the first body with force capped at 400. Its target is reset to
                // the origin right after creation and stays there until Update first retargets it
                // after 500 ms.
                m_hold.Add(new FarseerPhysics.Dynamics.Joints.FixedMouseJoint(m_player.Last().m_phyObjs[0].GetGeom(),
                    m_player.Last().m_phyObjs[0].GetGeom().Position));
                m_hold.Last().MaxForce = 400f;
                PhysicsObjectManager.GetSimulation().AddJoint(m_hold.Last());
                m_hold.Last().WorldAnchorB = new Vector2();

                // Outfit colour is random per figure, while the skin colour is the tint already
                // applied to sprite 0.
                Color chosenColor = new Color(RandomGenConst.GetRand(0f, 1f), RandomGenConst.GetRand(0f, 1f), RandomGenConst.GetRand(0f, 1f));

                new OutfitDefinition(true).ApplyToModel(m_player.Last(), m_player.Last().sprites[0].Color, chosenColor, false);
            }
        }

        /// <summary>
        /// Order matters here: physics is initialized and m_playerDef is generated before BaseMenu,
        /// because BaseMenu calls SelectSolo, which builds a figure.
        /// </summary>
        public IntroScreen()
            : base(false, false, false)
        {
            Mp3MusicPlayer.Initialize("incompetech/Eighties Action", true, false);
            Mp3MusicPlayer.Volume = SaveManager.MusicVolume * 0.1f;

            
            m_slaps = new List<SoundEffect>();
            // Loads slap1 through slap31, so m_slaps always holds 31 entries.
            for (int i = 1; i <= 31; i++)
            {
                m_slaps.Add(SoundManager.GetSoundEffect("sfx/slap" + i.ToString()));
            }
            

            SceneRenderer.MoveCamera(new Vector2(), 0f);


            #region addback lighting
            // Attaches the normal map to the human sprite page so that m_light can shade the
            // figures.
            TextureContainer.GetPage("images/humanClean").NormTex = TextureContainer.GetTexture("images/humanCleanNorm");

            m_light = new RenderLight(new Vector3(300f, -100f, 130f), 1f, 1000, Color.Cyan);
            m_light.range = 10000;
            m_light.color = Color.LightGoldenrodYellow;

            // Light position is derived from the camera, with the camera Y negated, after the
            // constructor moved the camera to the origin.
            m_light.pos = new Vector3(SceneRenderer.GetCameraPosition().X + 900f, -SceneRenderer.GetCameraPosition().Y + 400f, 140f);
            #endregion


            m_playerDef = PhysicsShapeDefinition.Generate(1);

            m_Bg = TextureContainer.GetSprite("images/menuBg", new Vector2(), -1000f);
            m_Bg.SurfaceScale = SceneRenderer.GetScreenDim();
            SceneRenderer.MoveCamera(new Vector2(), 0f);
            PhysicsObjectManager.Initialize(400f, 200f);

            BaseMenu();

            // With no controller owning the menu yet, the single figure from BaseMenu is swapped
            // for the eight-figure title grid.
            if (ControlManager.ActiveMenuIndex < 0)
            {
                SelectAAAA();
            }
        }

        /// <summary>
        /// Rebuilds the top-level menu. The cursor is reset to 0 and the first highlight action is
        /// run so that the figures and description match entry 0.
        /// </summary>
        public void BaseMenu()
        {
            m_iCursor = 0;
            m_iSubMenu = 0;
            m_highlightActions = new List<System.Action>();

            m_text = new List<string>();
            m_actions = new List<System.Action>();

            m_text.Add("Challenges");
            m_actions.Add((SoloMenu));
            m_highlightActions.Add(SelectSolo);



            m_text.Add("1 vs 1 Match");
            m_actions.Add((Play1V1));
            m_highlightActions.Add(Select1V1);



            m_text.Add("Multiplayer Modes");
            m_actions.Add(PlayTourney);
            m_highlightActions.Add(SelectTourney);

            m_text.Add("Play Online");
            m_actions.Add((PlayOnline));
            m_highlightActions.Add((SelectOnline));

            m_text.Add("Customize");
            m_actions.Add((Customize));
            m_highlightActions.Add(SelectCustomize);

            m_text.Add("Purchase");
            m_actions.Add((Purchase));
            m_highlightActions.Add((SelectPurchase));

            m_text.Add("Credits");
            m_actions.Add((Credits));
            m_highlightActions.Add(SelectCredits);

            // Exit Game is the eighth entry; only seven entries are drawn or reachable, so it
            // becomes reachable once Update removes Purchase in a full build.
            m_text.Add("Exit Game");
            m_actions.Add(Game1.ExitGame);
            m_highlightActions.Add(SelectCredits);

            SelectSolo();

            m_menuMarker = new List<SpriteInstance>();
            for (int i = 0; i < m_text.Count; i++)
            {
                // Markers start at X = -1000 relative to the left half-screen, which is off
                // screen, and Y rows 55 apart; on a 1280 by 720 screen, row 0 sits at (-1640, -60)
                // until Draw clamps X to -1000.
                m_menuMarker.Add(TextureContainer.GetSprite("images/menuMarker", new Vector2()));
                m_menuMarker[i].Position = -SceneRenderer.GetScreenDim() / 2 + new Vector2(-1000f, 300 + i * 55);
            }
        }

        /// <summary>
        /// Submenu for the multiplayer modes; Back rebuilds the base menu.
        /// </summary>
        public void TourneyMenu()
        {
            m_iCursor = 0;
            m_iSubMenu = 1;
            m_highlightActions = new List<System.Action>();

            m_text = new List<string>();
            m_actions = new List<System.Action>();

            m_text.Add("Survival");
            m_actions.Add((PlaySurvival));
            m_highlightActions.Add((SelectSurvival));

            m_text.Add("Single Elimination");
            m_actions.Add(PlayTourneySingle);
            m_highlightActions.Add((SelectSingleElim));

            m_text.Add("Double Elimination");
            m_actions.Add(PlayTourneyDouble);
            m_highlightActions.Add((SelectDoubleElimination));

            m_text.Add("Back");
            m_actions.Add(BaseMenu);
            m_highlightActions.Add(SelectSolo);



            SelectSurvival();

            m_menuMarker = new List<SpriteInstance>();
            for (int i = 0; i < m_text.Count; i++)
            {
                m_menuMarker.Add(TextureContainer.GetSprite("images/menuMarker", new Vector2()));
                m_menuMarker[i].Position = -SceneRenderer.GetScreenDim() / 2 + new Vector2(-1000f, 300 + i * 55);
            }
        }

        /// <summary>
        /// Submenu for the solo modes; it is built the same way as TourneyMenu, with Back returning
        /// to BaseMenu.
        /// </summary>
        public void SoloMenu()
        {
            m_iCursor = 0;
            m_iSubMenu = 1;
            m_highlightActions = new List<System.Action>();

            m_text = new List<string>();
            m_actions = new List<System.Action>();

            

            m_text.Add("Basic Climb");
            m_actions.Add(PlaySoloBasic);
            m_highlightActions.Add(SelectBasic);

            m_text.Add("5 Minute Dash");
            m_actions.Add(PlaySoloFiveMin);
            m_highlightActions.Add(SelectDash);

            m_text.Add("Long Distance Climb");
            m_actions.Add(PlaySoloLongDist);
            m_highlightActions.Add(SelectLongClimb);

            m_text.Add("ManCraft");
            m_actions.Add((PlaySoloTutorial));
            m_highlightActions.Add(SelectManCraft);

            m_text.Add("Change Default Team");
            m_actions.Add((ChangeTeam));
            m_highlightActions.Add(SelectTeam);

            m_text.Add("Back");
            m_actions.Add(BaseMenu);
            m_highlightActions.Add(SelectSolo);


            SelectBasic();

            m_menuMarker = new List<SpriteInstance>();
            for (int i = 0; i < m_text.Count; i++)
            {
                m_menuMarker.Add(TextureContainer.GetSprite("images/menuMarker", new Vector2()));
                m_menuMarker[i].Position = -SceneRenderer.GetScreenDim() / 2 + new Vector2(-1000f, 300 + i * 55);
            }
        }

        /// <summary>
        /// Starts a one-player FieldScreen after popping this screen. The flag is fetched before
        /// the pop. The player's outfits are the saved default team if one is set (index 0 or
        /// more), otherwise an empty list.
        /// </summary>
        public void PlaySolo(GAME_MODES mode)
        {
            SpriteInstance s = NameGenerator.GetFlag();
            ScreenStorage.PopScreen("");
            List<TournamentName> tn = new List<TournamentName>();
            tn.Add(new TournamentName("", "", ""));
            List<SpriteInstance> flags = new List<SpriteInstance>();
            flags.Add(s);
            List<Color> colors = new List<Color>();
            colors.Add(new Color(RandomGenConst.GetRand(0f, 1f), RandomGenConst.GetRand(0f, 1f), RandomGenConst.GetRand(0f, 1f)));

            List<List<OutfitDefinition>> defs = new List<List<OutfitDefinition>>();
            if (SaveManager.DefaultTeam >= 0)
            {
                defs.Add(SaveManager.Outfits[SaveManager.DefaultTeam]);
            }
            else
            {
                defs.Add(new List<OutfitDefinition>());
            }

            new FieldScreen(tn, flags, colors, mode, new RoundOptions(), defs);
        }

        /// <summary>
        /// Locked in trial builds, where it opens the purchase screen instead; PlaySoloLongDist and
        /// PlaySoloTutorial follow the same rule.
        /// </summary>
        public void PlaySoloFiveMin()
        {
            if (Game1.IsTrial())
            {
                Purchase();
                return;
            }
            PlaySolo(GAME_MODES.FIVE_MIN);
        }

        public void PlaySoloLongDist()
        {
            if (Game1.IsTrial())
            {
                Purchase();
                return;
            }
            PlaySolo(GAME_MODES.LONG_CLIMB);
        }

        public void PlaySoloTutorial()
        {
            if (Game1.IsTrial())
            {
                Purchase();
                return;
            }
            PlaySolo(GAME_MODES.TUTORIAL);
        }

        /// <summary>
        /// Basic mode is the only solo mode with no trial check.
        /// </summary>
        public void PlaySoloBasic()
        {
            PlaySolo(GAME_MODES.BASIC_MIN);
        }

        /// <summary>
        /// Shows one figure and clears the description; the other solo highlight actions call this
        /// first and then append their own lines.
        /// </summary>
        public void SelectSolo()
        {
            ClearPeople();

            m_descriptions = new List<string>();
            m_personOffs = new List<Vector2>();
            m_personOffs.Add(new Vector2(300f, 80f));
            

            GeneratePeople();
        }

        /// <summary>
        /// Appends a blank spacer and "Locked in trial" in trial builds; Update strips that last
        /// line once the game is no longer a trial.
        /// </summary>
        public void SelectLongClimb()
        {
            SelectSolo();
            m_descriptions.Add("One man climbing");
            m_descriptions.Add("as high as possible");
            if (Game1.IsTrial())
            {
                m_descriptions.Add("");
                m_descriptions.Add("Locked in trial");
            }
        }

        public void SelectManCraft()
        {
            SelectSolo();
            m_descriptions.Add("Freely build however");
            m_descriptions.Add("you want!");
            if (Game1.IsTrial())
            {
                m_descriptions.Add("");
                m_descriptions.Add("Locked in trial");
            }
        }

        public void SelectTeam()
        {
            SelectSolo();
            m_descriptions.Add("Change your default");
            m_descriptions.Add("climber team outfits!");
        }

        /// <summary>
        /// Builds on SelectTourney's four figures, then adds the description.
        /// </summary>
        public void SelectSingleElim()
        {
            SelectTourney();
            m_descriptions.Add("Single bracket elimination");
            m_descriptions.Add("with automatic matchups");
            

            if (Game1.IsTrial())
            {
                m_descriptions.Add("");
                m_descriptions.Add("Locked in trial");
            }
        }

        public void SelectDoubleElimination()
        {
            SelectTourney();
            m_descriptions.Add("Double elimination rules");
            m_descriptions.Add("with a losers bracket");
            m_descriptions.Add("2 losses and you're out");
            if (Game1.IsTrial())
            {
                m_descriptions.Add("");
                m_descriptions.Add("Locked in trial");
            }
        }

        public void SelectBasic()
        {
            SelectSolo();

            m_descriptions.Add("Practice your skills alone");
            m_descriptions.Add("get as high as you can");
        }

        public void SelectDash()
        {
            SelectSolo();
            m_descriptions.Add("5 Minutes Total");
            m_descriptions.Add("to build the highest tower");
            if (Game1.IsTrial())
            {
                m_descriptions.Add("");
                m_descriptions.Add("Locked in trial");
            }
        }

        public void SelectSurvival()
        {
            SelectTourney();

            m_descriptions.Add("Everyone together");
            m_descriptions.Add("last still climbing wins");
        }

        /// <summary>
        /// Starts a two-player basic match with fixed names, random flags and colours, and empty
        /// outfit lists for both players.
        /// </summary>
        public void Play1V1()
        {
            ScreenStorage.PopScreen("");
            List<TournamentName> tn = new List<TournamentName>();
            tn.Add(new TournamentName("Player 1", "", ""));
            tn.Add(new TournamentName("Player 2", "", ""));
            List<SpriteInstance> flags = new List<SpriteInstance>();
            flags.Add(NameGenerator.GetFlag());
            flags.Add(NameGenerator.GetFlag());
            List<Color> colors = new List<Color>();
            colors.Add(new Color(RandomGenConst.GetRand(0f, 1f), RandomGenConst.GetRand(0f, 1f), RandomGenConst.GetRand(0f, 1f)));
            colors.Add(new Color(RandomGenConst.GetRand(0f, 1f), RandomGenConst.GetRand(0f, 1f), RandomGenConst.GetRand(0f, 1f)));

            List<List<OutfitDefinition>> defs = new List<List<OutfitDefinition>>();
            defs.Add(new List<OutfitDefinition>());
            defs.Add(new List<OutfitDefinition>());
            new FieldScreen(tn, flags, colors, GAME_MODES.BASIC_MIN, new RoundOptions(), defs);
        }

        /// <summary>
        /// Shows two figures side by side for the 1 vs 1 entry.
        /// </summary>
        public void Select1V1()
        {
            m_descriptions.Clear();
            ClearPeople();
            m_descriptions = new List<string>();
            m_personOffs = new List<Vector2>();
            m_personOffs.Add(new Vector2(400f, 75f));
            m_personOffs.Add(new Vector2(200f, 80f));

            GeneratePeople();
        }

        /// <summary>
        /// Opens team selection for the active controller; ReturnChangeTeam is its callback.
        /// </summary>
        public void ChangeTeam()
        {
            ScreenStorage.PopScreen("");
            new ChooseTeam(ReturnChangeTeam, false, ControlManager.ActiveMenuIndex);
        }

        /// <summary>
        /// Stores the chosen team as both defaults. An index at or past Outfits.Count becomes -1:
        /// with 3 outfits, index 3 is stored as -1. It then saves, pops and rebuilds a fresh
        /// IntroScreen.
        /// </summary>
        public static void ReturnChangeTeam(int index)
        {
            SaveManager.DefaultTeam = index;
            SaveManager.DefaultTeam2 = index;
            if (SaveManager.DefaultTeam >= SaveManager.Outfits.Count)
            {
                SaveManager.DefaultTeam = -1;
            }
            if (SaveManager.DefaultTeam2 >= SaveManager.Outfits.Count)
            {
                SaveManager.DefaultTeam2 = -1;
            }

            SaveManager.Save();
            ScreenStorage.PopScreen("");
            new IntroScreen();
        }

        /// <summary>
        /// Only opens the tournament submenu; the modes themselves start from its entries.
        /// </summary>
        public void PlayTourney()
        {
            TourneyMenu();
        }

        /// <summary>
        /// Survival starts name entry with empty player, flag and outfit lists; it has no trial
        /// check, unlike the two elimination modes.
        /// </summary>
        public void PlaySurvival()
        {
            ScreenStorage.PopScreen("");
            new NameEntry(new List<TournamentName>(), new List<SpriteInstance>(), PLAY_MODE.SURVIVAL, new List<List<OutfitDefinition>>(),
                new RoundOptions(), 0);
        }

        public void PlayTourneySingle()
        {
            if (Game1.IsTrial())
            {
                Purchase();
                return;
            }
            ScreenStorage.PopScreen("");
            new NameEntry(new List<TournamentName>(), new List<SpriteInstance>(), PLAY_MODE.SINGLE_ELIM, new List<List<OutfitDefinition>>(),
                new RoundOptions(), 0);
        }

        public void PlayTourneyDouble()
        {
            if (Game1.IsTrial())
            {
                Purchase();
                return;
            }
            ScreenStorage.PopScreen("");
            new NameEntry(new List<TournamentName>(), new List<SpriteInstance>(), PLAY_MODE.DOUBLE_ELIM, new List<List<OutfitDefinition>>(),
                new RoundOptions(), 0);
        }

        /// <summary>
        /// Shows four staggered figures for the multiplayer entries.
        /// </summary>
        public void SelectTourney()
        {
            ClearPeople();

            m_descriptions = new List<string>();
            m_personOffs = new List<Vector2>();
            m_personOffs.Add(new Vector2(400f, 80f));
            m_personOffs.Add(new Vector2(300f, 40f));
            m_personOffs.Add(new Vector2(100f, 0f));
            m_personOffs.Add(new Vector2(450f, -20f));
            

            GeneratePeople();
        }

        /// <summary>
        /// Title grid of 4 columns by 2 rows: X is -400, -100, 200 or 500, and Y is about -260 or
        /// 40 plus up to 4 units of random jitter.
        /// </summary>
        public void SelectAAAA()
        {
            ClearPeople();

            m_descriptions = new List<string>();
            m_personOffs = new List<Vector2>();
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    m_personOffs.Add(new Vector2(-400 + i * 300, -260 + j * 300 + RandomGenIncon.GetRand(0f, 4f)));
                }
            }



            GeneratePeople();
        }

        /// <summary>
        /// In full builds this shows an error screen with the Gold-account message and leaves this
        /// screen on the stack.
        /// </summary>
        public void PlayOnline()
        {
            if (Game1.IsTrial())
            {
                Purchase();
                return;
            }
            new GenericErrScreen(ControlManager.ActiveMenuIndex, "You require an XBox Live Gold account\nto play online.");

        }

        /// <summary>
        /// Turns the single figure into a cyan additive silhouette. Draw keys its flicker on sprite
        /// 0 being additive, and the next highlight rebuilds the figure, which clears the effect.
        /// </summary>
        public void SelectOnline()
        {
            SelectSolo();
            for (int i = 0; i < m_player[0].sprites.Count; i++)
            {
                m_player[0].sprites[i].Color = Color.Cyan;
                m_player[0].sprites[i].Additive = true;
            }
            m_descriptions = new List<string>();
            if (Game1.IsTrial())
            {
                m_descriptions.Add("Locked in trial");
            }
        }

        public void Purchase()
        {
            Game1.ShowPurchaseScreen(ControlManager.ActiveMenuIndex);
        }

        public void SelectPurchase()
        {
            SelectSolo();
            m_descriptions = new List<string>();
        }

        /// <summary>
        /// Pushes credits without popping this screen.
        /// </summary>
        public void Credits()
        {
            new CreditsScreen();
        }

        public void SelectCredits()
        {
            SelectSolo();
            m_descriptions = new List<string>();
        }

        /// <summary>
        /// Pops this screen and opens customization with index 0, not the active controller.
        /// </summary>
        public void Customize()
        {
            ScreenStorage.PopScreen("");
            new CustomizeScreen(0);
        }

        public void SelectCustomize()
        {
            SelectSolo();
            m_descriptions = new List<string>();
        }

        /// <summary>
        /// The additive flicker maps the value v to alpha 0.1 + 0.9 * (v - 0.8) / 0.2, so v = 1
        /// gives 1 and v = 0.8 gives 0.1. Only visible sprites are touched.
        /// </summary>
        public override void Draw(TimeTracker gameTime)
        {
            if (m_player[0].sprites[0].Additive)
            {
                for (int i = 0; i < m_player[0].sprites.Count; i++)
                {
                    if (m_player[0].sprites[i].Alpha > 0f)
                    {
                        m_player[0].sprites[i].Alpha = .1f + .9f * (TextDrawFlickerManager.GetVal() - .8f) / .2f;
                    }
                }
            }
            // m_holdMarker follows the first figure's hold target, converted from physics units to
            // render units.
            m_holdMarker.Position = PhysicsObjectManager.CONVERSION * m_hold[0].WorldAnchorB;
            m_light.Draw(gameTime);
            
            // The selected marker slides right at 3000 units per second up to X = -270, and the
            // others slide back to -1000. Only the first seven markers are drawn.
            for (int i = 0; i < Math.Min(m_menuMarker.Count,7); i++)
            {
                if (i == m_iCursor && ControlManager.ActiveMenuIndex >= 0)
                {
                    if (ControlManager.ActiveMenuIndex >= 0)
                    {
                        m_menuMarker[i].Position += new Vector2(3000f * gameTime.FractionOfSecond, 0);
                        if (m_menuMarker[i].Position.X > -270f)
                        {
                            m_menuMarker[i].Position = new Vector2(-270f, m_menuMarker[i].Position.Y);
                        }
                    }
                }
                else
                {
                    m_menuMarker[i].Position -= new Vector2(3000f * gameTime.FractionOfSecond, 0);
                    if (m_menuMarker[i].Position.X < -1000f)
                    {
                        m_menuMarker[i].Position = new Vector2(-1000f, m_menuMarker[i].Position.Y);
                    }
                }
                m_menuMarker[i].Draw(gameTime);
            }
            m_Bg.Draw(gameTime);
            for (int i = 0; i < m_player.Count; i++)
            {
                m_player[i].Draw(gameTime);
            }
            // Three text passes at increasing depth: pass 0 is a half-transparent black shadow
            // offset by (6, 6), pass 1 is flickering grey on the big font, and pass 2 is black in
            // the header font.
            for (int i = 0; i < 3; i++)
            {
                Vector2 off = new Vector2(0, 0);
                Color c = Color.White, c2;
                float bah = TextDrawFlickerManager.GetVal();
                c2 = new Color(bah, bah, bah);
                fonts f = fonts.BigMenuFont;
                if (i == 2)
                {
                    c = Color.Black;
                    c2 = c;
                    f = fonts.HeaderFont;
                }
                if (i == 0)
                {
                    c = Color.Black;
                    c.A = 128;
                    c2 = c;
                    off = new Vector2(6, 6);
                }

                SceneRenderer.DrawStringCentered(f, "MOUNT YOUR FRIENDS", new Vector2(0, -220) + off,
                      c2, new Vector2(1.25f, 1.25f), 100 + i);

                SceneRenderer.DrawStringCentered(f, "A SIMULATED SPORTSLIKE EXPERIENCE", new Vector2(180, -160) + off,
                    c2, new Vector2(.5f, .5f), 100 + i);

                SceneRenderer.DrawStringCentered(f, "Find us at belronex.example", new Vector2(220, 285) + off,
                    c2, new Vector2(.5f, .5f), 100 + i);

                if (ControlManager.ActiveMenuIndex < 0)
                {
                    SceneRenderer.DrawStringCentered(f, "PRESS A", new Vector2(0, 50) + off, c2, new Vector2(1.25f, 1.25f), 100 + i);
                }
                else
                {
                    for (int j = 0; j < Math.Min(m_text.Count,7); j++)
                    {
                        // Menu labels skip the shadow pass. In pass 1, unselected entries are 0.6
                        // grey and the selected one flickers; in pass 2 all entries are black.
                        if (i != 0)
                        {
                            Color c3 = c;
                            if (j == m_iCursor)
                            {
                                c3 = c2;
                            }
                            else
                            {
                                if (i == 1)
                                {
                                    c3 = new Color(.6f, .6f, .6f);
                                }
                            }
                            SceneRenderer.DrawString(f, m_text[j], new Vector2(-560, -90 + j * 55) + off,
                                c3, new Vector2(.85f, .85f), 100 + i);
                        }
                    }


                    for (int j = 0; j < m_descriptions.Count; j++)
                    {
                        if (i != 0)
                        {
                            SceneRenderer.DrawStringCentered(f, m_descriptions[j], new Vector2(280, -70 + j * 30) + off,
                                c2, new Vector2(.5f, .5f), 100 + i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Until a controller claims the menu, any detected input plays a slap, shows one figure
        /// and makes that controller the only one read afterwards.
        /// </summary>
        public override void HandleInput(TimeTracker gameTime)
        {
            if (ControlManager.ActiveMenuIndex < 0)
            {
                if (ControlManager.DetectInput() >= 0)
                {
                    SoundManager.AddSoundToPlay(m_slaps[RandomGenIncon.GetRandInt(0, m_slaps.Count)], 1f, -0.2f);
                    SelectSolo();
                    ControlManager.ActiveMenuIndex = ControlManager.DetectInput();
                }
            }
            else
            {
                // In the base menu, B or Back releases the controller and returns to the title
                // grid; the return stops B from also being handled below.
                if (m_iSubMenu == 0)
                {
                    if (ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B) || ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex))
                    {
                        SoundManager.AddSoundToPlay(m_slaps[RandomGenIncon.GetRandInt(0, m_slaps.Count)], 1f, -0.2f);
                        ControlManager.ActiveMenuIndex = -1;
                        SelectAAAA();
                        return;
                    }
                }
                // In a submenu, B returns to the base menu.
                if (m_iSubMenu > 0 && ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B))
                {
                    SoundManager.AddSoundToPlay(m_slaps[RandomGenIncon.GetRandInt(0, m_slaps.Count)], 1f, -0.2f);
                    BaseMenu();
                }
                // Down and Up wrap within the first seven entries and run the new entry's
                // highlight action; Up plays the slap at pitch 0.2, the opposite of Down.
                if (ControlManager.PressedDown(ControlManager.ActiveMenuIndex))
                {
                    SoundManager.AddSoundToPlay(m_slaps[RandomGenIncon.GetRandInt(0, m_slaps.Count)], 1f, -0.2f);
                    m_iCursor++;
                    if (m_iCursor >= Math.Min(m_text.Count, 7))
                    {
                        m_iCursor = 0;
                    }
                    m_highlightActions[m_iCursor]();
                }
                if (ControlManager.PressedUp(ControlManager.ActiveMenuIndex))
                {
                    SoundManager.AddSoundToPlay(m_slaps[RandomGenIncon.GetRandInt(0, m_slaps.Count)], 1f, 0.2f);
                    m_iCursor--;
                    if (m_iCursor < 0)
                    {
                        m_iCursor = Math.Min(m_text.Count,7) - 1;
                    }
                    m_highlightActions[m_iCursor]();
                }
                if (ControlManager.PressedActivate(ControlManager.ActiveMenuIndex))
                {
                    SoundManager.AddSoundToPlay(m_slaps[RandomGenIncon.GetRandInt(0, m_slaps.Count)], 1f, 0f);
                    // Runs the entry under the cursor; that action may pop this screen or rebuild
                    // the menu lists.
                    m_actions[m_iCursor]();
                }
            }
        }

        /// <summary>
        /// Once the game is no longer a trial, removes the Purchase entry from the three parallel
        /// lists and drops one marker so the counts still match. The cursor is reset to 0 because
        /// the indexes shift.
        /// </summary>
        public override void Update(TimeTracker gameTime)
        {
            if (m_actions.Contains(Purchase) && !Game1.IsTrial())
            {
                m_iCursor = 0;
                int i = m_actions.IndexOf(Purchase);
                m_actions.RemoveAt(i);
                m_highlightActions.RemoveAt(i);
                m_text.RemoveAt(i);
                m_menuMarker.RemoveAt(m_menuMarker.Count - 1);
            }
            // Drops the trailing lock notice as soon as the game is no longer a trial.
            if (m_descriptions.Count > 0 &&
                m_descriptions.Last() == "Locked in trial" && !Game1.IsTrial())
            {
                m_descriptions.RemoveAt(m_descriptions.Count - 1);
            }
            m_timer += gameTime.ElapsedMilli;

            bool bah = false;
            // Fires at most once per frame and keeps the remainder: with 16 ms frames the total
            // reaches 512 after 32 frames, 12 ms carries over, and the targets move.
            if (m_timer > 500)
            {
                m_timer -= 500;
                bah = true;
            }
            for (int i = 0; i < m_personOffs.Count; i++)
            {
                if (bah)
                {
                    // Target is a random point on an ellipse of radii 0.5 and 0.25 physics units
                    // around the figure's base position, which is converted from render units by
                    // dividing by CONVERSION.
                    Vector2 rand = MathTools.VectorTools.Rotate(new Vector2(.5f, 0f), RandomGenIncon.GetRand(0f, (float)Math.PI * 2f));
                    rand.Y = rand.Y / 2f;
                    m_hold[i].WorldAnchorB = rand + (m_personOffs[i] + new Vector2(0f, 200f)) / PhysicsObjectManager.CONVERSION;
                }
                // Assumes m_hold and m_player have one entry per m_personOffs entry, as
                // GeneratePeople builds them.
                m_player[i].Update(gameTime);
            }
            PhysicsObjectManager.Update(gameTime, 1f);
        }

    }
}
