/*
 * Builds the single-player mode menu and turns a chosen mode into a one-player round. Each menu
 * entry pairs a label with a select callback, a launch callback and lines of description. Each
 * launch method passes one mode to PlaySolo, which pops the current screen, builds one-element
 * lists for name, flag, colour and outfit, sets RoundOptions by mode, and constructs a
 * FieldScreen. Draw, Update and HandleInput forward to the backdrop and the menu each frame. Back
 * pops this screen and constructs OtherModes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Renderer;
using Screens;
using GameComponents;
using menus;
using TormeBex;
namespace Screens.Menus
{
    public class SinglePlayerModes : Screen
    {
        private MenuContainer m_menu;

        private SceneBackdrop m_backdrop;
        public SinglePlayerModes()
            : base(false, false, false)
        {
            m_backdrop = new SceneBackdrop();
            // Each list holds the lines shown for one option; a list is passed as the last
            // AddOption argument.
            List<string> desc = new List<string>();
            desc.Add("test your might in");
            desc.Add("the core mounting mode");
            List<string> desc2 = new List<string>();
            desc2.Add("2 minutes to get");
            desc2.Add("as high as possible");
            List<string> desc3 = new List<string>();
            desc3.Add("Go for a stroll");
            desc3.Add("and make some cash");
            List<string> desc4 = new List<string>();
            desc4.Add("Collect big money in");
            desc4.Add("the gemkini business");
            List<string> desc5 = new List<string>();
            desc5.Add("5 Minutes to make a");
            desc5.Add("tower as tall as");
            desc5.Add("you can");
            List<string> desc6 = new List<string>();
            desc6.Add("Make a man-bridge and");
            desc6.Add("get as far as possible");
            List<string> desc7 = new List<string>();
            desc7.Add("Be the king of swinging");
            desc7.Add("climb the roof as");
            desc7.Add("far as you can");
            List<string> desc8 = new List<string>();
            desc8.Add("Go for a quick run and");
            desc8.Add("see how far you can get");

            List<string> desc9 = new List<string>();
            desc9.Add("Explore your creative side");
            desc9.Add("without timers");


            // The order of the AddOption calls sets the order of the entries. Back is added last,
            // with an empty description list.
            m_menu = new MenuContainer(true);
            m_menu.AddOption("Long Distance Climb", new Action(SelectAction), new Action(PlayLongClimb), desc2);
            m_menu.AddOption("Coin Collect", new Action(SelectAction), new Action(PlayObstacle), desc3);
            m_menu.AddOption("Gem Collection", new Action(SelectAction), new Action(PlayGemCollect), desc4);
            m_menu.AddOption("5 Minute Dash", new Action(SelectAction), new Action(PlayDash), desc5);
            m_menu.AddOption("Horizontal Climb", new Action(SelectAction), new Action(PlayHorizontal), desc6);
            m_menu.AddOption("Hanging Dash", new Action(SelectAction), new Action(PlayCeiling), desc7);
            m_menu.AddOption("Long Distance Run", new Action(SelectAction), new Action(PlayLongRun), desc8);
            m_menu.AddOption("Man Crafting", new Action(SelectAction), new Action(PlayManCraft), desc9);
            m_menu.AddOption("Back", new Action(SelectAction), new Action(GoBack), new List<string>());
            // Runs the same call every option makes on selection, so the menu starts in the state
            // a selection would leave it in.
            SelectAction();
        }
        /// <summary>
        /// Pops this screen and starts a round for one player. Every per-player list gets exactly
        /// one entry, so index 0 of each list describes that player.
        /// </summary>
        public void PlaySolo( GAME_MODES mode)
        {
            // The flag is taken before the screen is popped and is reused as the player's only
            // flag.
            SpriteInstance flag = NameGenerator.GetFlag();

            ScreenStorage.PopScreen("");

            List<TournamentName> n = new List<TournamentName>();
            // A single blank name stands in for the solo player.
            n.Add(new TournamentName("", "", ""));
            
            List<SpriteInstance> flags = new List<SpriteInstance>();
            flags.Add(flag);
            List<Microsoft.Xna.Framework.Color> colors = new List<Microsoft.Xna.Framework.Color>();
            // Each colour channel is drawn separately from 0 to 1, so the player's colour changes
            // from round to round.
            colors.Add(new Microsoft.Xna.Framework.Color(RandomGenConst.GetRand(0f, 1f), RandomGenConst.GetRand(0f,1f), RandomGenConst.GetRand(0f,1f)));

            List<List<OutfitDefinition>> outfits = new List<List<OutfitDefinition>>();

            // A negative DefaultTeam means no saved team is chosen, so an empty outfit list is
            // passed instead of indexing Outfits.
            if (SaveManager.DefaultTeam >= 0)
            {
                outfits.Add(SaveManager.Outfits[SaveManager.DefaultTeam]);
            }
            else
            {
                outfits.Add(new List<OutfitDefinition>());
            }
            // Options keep their defaults unless a check below matches. For example, GEM_FIELD
            // gives a non-vertical goal, TurnTime 120000, TurnTimeRules 3, score collection and no
            // goat.
            RoundOptions opts = new RoundOptions();
            if (mode == GAME_MODES.FIELD_DASH || mode == GAME_MODES.HORIZ_BASIC_MIN 
                || mode == GAME_MODES.HANGING_DASH || mode == GAME_MODES.OBSTACLE_COURSE
                || mode == GAME_MODES.GEM_FIELD)
            {
                opts.IsVerticalGoal = false;
            }
            // FIVE_MIN gets 300000 below instead. HORIZ_BASIC_MIN, BASIC_MIN and TUTORIAL keep the
            // default TurnTime.
            if (mode == GAME_MODES.FIELD_DASH || mode == GAME_MODES.HANGING_DASH
                || mode == GAME_MODES.LONG_CLIMB
                || mode == GAME_MODES.OBSTACLE_COURSE || mode == GAME_MODES.GEM_FIELD)
            {
                opts.TurnTime = 120000;
            }
            if (mode == GAME_MODES.FIVE_MIN)
            {
                opts.TurnTime = 300000;
            }
            // Timed modes use rule set 3, FIVE_MIN uses 1 and TUTORIAL uses 2. Any other mode
            // keeps the default.
            if (mode == GAME_MODES.FIELD_DASH || mode == GAME_MODES.HANGING_DASH
                || mode == GAME_MODES.LONG_CLIMB
                || mode == GAME_MODES.OBSTACLE_COURSE || mode == GAME_MODES.GEM_FIELD)
            {
                opts.TurnTimeRules = 3;
            }
            if (mode == GAME_MODES.OBSTACLE_COURSE || mode == GAME_MODES.GEM_FIELD)
            {
                opts.CollectsScore = true;
            }
            if (mode == GAME_MODES.FIVE_MIN)
            {
                opts.TurnTimeRules = 1;
            }
            if (mode == GAME_MODES.TUTORIAL)
            {
                opts.TurnTimeRules = 2;
            }
            if (mode == GAME_MODES.GEM_FIELD)
            {
                opts.HasGoat = false;
            }

            // The new screen is not stored here, so anything that keeps it alive must happen
            // inside FieldScreen.
            new FieldScreen(n, flags, colors, mode, opts, outfits, -1, null, 0, true, 1, true);
        }
        public void PlayHorizontal()
        {
            PlaySolo(GAME_MODES.HORIZ_BASIC_MIN);
        }
        public void PlayCeiling()
        {
            PlaySolo(GAME_MODES.HANGING_DASH);
        }
        public void PlayObstacle()
        {
            PlaySolo(GAME_MODES.OBSTACLE_COURSE);
        }
        public void PlayGemCollect()
        {
            PlaySolo(GAME_MODES.GEM_FIELD);
        }
        public void PlayBasic()
        {
            PlaySolo(GAME_MODES.BASIC_MIN);
        }
        public void PlayDash()
        {
            PlaySolo(GAME_MODES.FIVE_MIN);
        }
        public void PlayLongClimb()
        {
            PlaySolo(GAME_MODES.LONG_CLIMB);
        }
        public void PlayLongRun()
        {
            PlaySolo(GAME_MODES.FIELD_DASH);
        }
        public void PlayManCraft()
        {
            PlaySolo(GAME_MODES.TUTORIAL);
        }
        /// <summary>
        /// Called on every selection change, and once from the constructor. It asks the menu to
        /// generate one person.
        /// </summary>
        public void SelectAction()
        {
            m_menu.GeneratePeople(1);
        }
        public void UseAction()
        {
            
        }
        /// <summary>
        /// Pops this menu before constructing the screen it returns to.
        /// </summary>
        public void GoBack()
        {
            ScreenStorage.PopScreen("");
            new OtherModes();
        }
        /// <summary>
        /// The backdrop is drawn before the menu so that the menu appears on top of it.
        /// </summary>
        public override void Draw(TimeTracker gameTime)
        {
            m_backdrop.Draw(gameTime);
            m_menu.Draw(gameTime);
        }
        public override void HandleInput(TimeTracker gameTime)
        {
            m_menu.HandleInput(gameTime);
        }
        public override void Update(TimeTracker gameTime)
        {
            m_backdrop.Update(gameTime);
            m_menu.Update(gameTime);
        }
    }
}
