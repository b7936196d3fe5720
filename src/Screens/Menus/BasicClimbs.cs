/*
 * Menu screen for choosing a climb mode: basic solo, one-on-one, custom, or back. Each option
 * pairs a callback that sets how many figures the menu shows with one that pops this screen and
 * then constructs the next screen. The play paths build parallel per-player lists of names, flags,
 * colours and outfits, where index i describes player i, plus a RoundOptions tuned to the game
 * mode, and pass them to a new FieldScreen.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Screens.Menus
{
    public class BasicClimbs : Screen
    {
        menus.MenuContainer m_menu;
        menus.SceneBackdrop m_backdrop;

        public BasicClimbs()
            : base(false, false, false)
        {
            m_backdrop = new menus.SceneBackdrop();

            m_menu = new menus.MenuContainer(true);

            List<string> setDesc = new List<string>();
            setDesc.Add("test your might in");
            setDesc.Add("the core mounting mode");

            List<string> setDesc2 = new List<string>();
            setDesc2.Add("Have a quick mount with");
            setDesc2.Add("a friend");

            List<string> setDesc3 = new List<string>();
            setDesc3.Add("Get your teams ready");
            setDesc3.Add("for a group mounting");

            // Basic and Back share SelectAction, so both show one figure; 1 vs 1 shows two and
            // Custom shows five.
            m_menu.AddOption("Basic Climb", SelectAction, PlayBasic, setDesc);
            m_menu.AddOption("1 vs 1 Climb", SelectDual, Play1v1, setDesc2);
            m_menu.AddOption("Custom Climb", SelectMany, PlaySurvival, setDesc3);
            m_menu.AddOption("Back", SelectAction, GoBack, new List<string>());

            // Applies the first option's figure count so the menu starts out showing one figure.
            SelectAction();
        }

        public void PlayBasic()
        {

            // BASIC_MIN only sets TurnTimeRules to 2 in PlaySolo; every other round option keeps
            // its default.
            PlaySolo(GAME_MODES.BASIC_MIN);
        }
        public void Play1v1()
        {
            // Both players get placeholder names, a random flag and a random colour, and LoadTeam
            // supplies their outfits from the two saved default teams.
            ScreenStorage.PopScreen("");
            List<GameComponents.TournamentName> names = new List<GameComponents.TournamentName>();
            names.Add(new GameComponents.TournamentName("Player 1", "", ""));
            names.Add(new GameComponents.TournamentName("Player 2", "", ""));

            List<Renderer.SpriteInstance> flags = new List<Renderer.SpriteInstance>();
            flags.Add(TormeBex.NameGenerator.GetFlag());
            flags.Add(TormeBex.NameGenerator.GetFlag());

            List<Microsoft.Xna.Framework.Color> colors = new List<Microsoft.Xna.Framework.Color>();
            // Each channel is drawn separately from 0 to 1, so the colour can be anything from
            // black to white.
            colors.Add(new Microsoft.Xna.Framework.Color(RandomGenConst.GetRand(0f, 1f), RandomGenConst.GetRand(0f, 1f), RandomGenConst.GetRand(0f, 1f)));
            colors.Add(new Microsoft.Xna.Framework.Color(RandomGenConst.GetRand(0f, 1f), RandomGenConst.GetRand(0f, 1f), RandomGenConst.GetRand(0f, 1f)));

            List<List<TormeBex.OutfitDefinition>> outfits = new List<List<TormeBex.OutfitDefinition>>();
            LoadTeam(outfits);

            new FieldScreen(names, flags, colors, GAME_MODES.BASIC_MIN, new GameComponents.RoundOptions(), outfits, -1, null, 0ul, true, 8, true);
        }
        public void PlaySurvival()
        {
            // Custom climbs go through the settings menu instead of starting a field directly.
            ScreenStorage.PopScreen("");
            new SurvivalSettingsMenu();
        }

        /// <summary>
        /// Always appends exactly two entries, the first for DefaultTeam and the second for
        /// DefaultTeam2; a negative index yields an empty outfit list instead of indexing Outfits.
        /// </summary>
        public void LoadTeam(List<List<TormeBex.OutfitDefinition>> loadTo)
        {
            if (SaveManager.DefaultTeam >= 0)
            {
                loadTo.Add(SaveManager.Outfits[SaveManager.DefaultTeam]);
            }
            else
            {
                loadTo.Add(new List<TormeBex.OutfitDefinition>());
            }
            if (SaveManager.DefaultTeam2 >= 0)
            {
                loadTo.Add(SaveManager.Outfits[SaveManager.DefaultTeam2]);
            }
            else
            {
                loadTo.Add(new List<TormeBex.OutfitDefinition>());
            }
        }

        public void SelectAction()
        {
            m_menu.GeneratePeople(1);
        }
        public void SelectDual()
        {
            m_menu.GeneratePeople(2);
        }
        public void SelectMany()
        {
            m_menu.GeneratePeople(5);
        }
        public void UseAction()
        {

        }
        public void GoBack()
        {
            ScreenStorage.PopScreen("");
            new TopMenu();
        }
        public override void Draw(TimeTracker gameTime)
        {
            // The backdrop is drawn first so the menu is drawn over it.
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

        public void PlaySingle()
        {
            ScreenStorage.PopScreen("");
            new SinglePlayerModes();
        }
        public void PlayMulti()
        {
            ScreenStorage.PopScreen("");
            new Tournaments();
        }
        /// <summary>
        /// Builds a one-player field: a single blank name, one flag, one random colour and the
        /// default team's outfits, then adjusts RoundOptions by mode.
        /// </summary>
        public void PlaySolo(GAME_MODES mode)
        {
            Renderer.SpriteInstance flag1 = TormeBex.NameGenerator.GetFlag();

            ScreenStorage.PopScreen("");

            List<GameComponents.TournamentName> names = new List<GameComponents.TournamentName>();
            names.Add(new GameComponents.TournamentName("", "", ""));

            List<Renderer.SpriteInstance> flags = new List<Renderer.SpriteInstance>();
            flags.Add(flag1);

            List<Microsoft.Xna.Framework.Color> colors = new List<Microsoft.Xna.Framework.Color>();
            colors.Add(new Microsoft.Xna.Framework.Color(RandomGenConst.GetRand(0f, 1f), RandomGenConst.GetRand(0f, 1f), RandomGenConst.GetRand(0f, 1f)));

            List<List<TormeBex.OutfitDefinition>> outfits = new List<List<TormeBex.OutfitDefinition>>();
            if (SaveManager.DefaultTeam >= 0)
            {
                outfits.Add(SaveManager.Outfits[SaveManager.DefaultTeam]);
            }
            else
            {
                outfits.Add(new List<TormeBex.OutfitDefinition>());
            }

            GameComponents.RoundOptions opts = new GameComponents.RoundOptions();
            // Horizontal modes turn off the vertical goal; every other mode keeps the default.
            if (mode == GAME_MODES.FIELD_DASH || mode == GAME_MODES.HORIZ_BASIC_MIN || mode == GAME_MODES.HANGING_DASH
                || mode == GAME_MODES.OBSTACLE_COURSE || mode == GAME_MODES.GEM_FIELD)
            {
                opts.IsVerticalGoal = false;
            }
            // For example, GEM_FIELD ends with IsVerticalGoal false, TurnTime 120000,
            // TurnTimeRules 3, CollectsScore true and HasGoat false, while FIVE_MIN gets TurnTime
            // 300000 and TurnTimeRules 1. No mode is given two TurnTime or two TurnTimeRules
            // values across these checks, so their order does not matter.
            if (mode == GAME_MODES.FIELD_DASH || mode == GAME_MODES.HANGING_DASH || mode == GAME_MODES.LONG_CLIMB || mode == GAME_MODES.OBSTACLE_COURSE
                || mode == GAME_MODES.GEM_FIELD)
            {
                opts.TurnTime = 120000;
            }
            if (mode == GAME_MODES.FIVE_MIN)
            {
                opts.TurnTime = 300000;
            }
            if (mode == GAME_MODES.FIELD_DASH || mode == GAME_MODES.HANGING_DASH || mode == GAME_MODES.LONG_CLIMB || mode == GAME_MODES.OBSTACLE_COURSE || mode == GAME_MODES.GEM_FIELD)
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
            if (mode == GAME_MODES.BASIC_MIN)
            {
                opts.TurnTimeRules = 2;
            }
            if (mode == GAME_MODES.GEM_FIELD)
            {
                opts.HasGoat = false;
            }
            // Outfits index 0 lines up with the single name, flag and colour at index 0.
            new FieldScreen(names, flags, colors, mode, opts, outfits, -1, null, 0ul, true, 1, true);
        }
    }
}
