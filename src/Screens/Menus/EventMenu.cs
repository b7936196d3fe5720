/*
 * Event menu offering quick rounds: two versus modes, three solo modes and an options screen. Each
 * option pops this screen and constructs the chosen game screen directly. PlaySolo is the shared
 * path for solo rounds: it builds single-entry name, flag, colour and outfit lists and sets
 * RoundOptions fields by game mode before creating a FieldScreen. Several Play wrappers pass other
 * modes to PlaySolo; only three of them are tied to menu options here.
 */
using System;
using System.Collections.Generic;
using Renderer;
using GameComponents;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using menus;
using TormeBex;

namespace Screens.Menus
{
    public class EventMenu : Screen
    {
        MenuContainer m_menu;
        SceneBackdrop m_backdrop;

        public EventMenu()
            : base(false, false, false)
        {
            // Resets the shared active menu index before the options are built.
            ControlManager.ActiveMenuIndex = 0;

            MusicPlayer.Mp3MusicPlayer.Initialize("incompetech/Eighties Action", true, false);
            // Music plays at a tenth of the saved music volume; a saved volume of 5 gives 0.5.
            MusicPlayer.Mp3MusicPlayer.Volume = SaveManager.MusicVolume * .1f;
            m_backdrop = new SceneBackdrop();
            m_menu = new MenuContainer(true);

            m_backdrop.Corner = "find us online at\nclimbgame.example";
            // Labels and handlers pair by position: Solo Coin Collect runs OBSTACLE_COURSE and
            // Solo 5 min Dash runs FIVE_MIN.
            m_menu.AddOption("1v1 Tower", SelectAction, Play1v1, new List<string>());
            m_menu.AddOption("1v1 Fencing", SelectAction, PlayFencing, new List<string>());
            m_menu.AddOption("Solo Coin Collect", SelectAction, PlayObstacle, new List<string>());
            m_menu.AddOption("Solo Long Climb", SelectAction, PlayLongClimb, new List<string>());
            m_menu.AddOption("Solo 5 min Dash", SelectAction, PlayDash, new List<string>());

            m_menu.AddOption("Options", SelectAction, OpenOptions, new List<string>());
            SelectAction();
        }

        public void PlayFencing()
        {
            ScreenStorage.PopScreen("");
            // Fencing gets a single empty outfit list and two team sizes of 0.
            List<List<OutfitDefinition>> outfits = new List<List<OutfitDefinition>>();
            outfits.Add(new List<OutfitDefinition>());
            List<int> teamSizes = new List<int>();
            teamSizes.Add(0);
            teamSizes.Add(0);
            new FencingGame(outfits, new RoundOptions(), teamSizes);
        }

        public void Play1v1()
        {
            ScreenStorage.PopScreen("");
            // Each player gets a placeholder name, a flag and a colour made from three random
            // components between 0 and 1.
            List<TournamentName> List = new List<TournamentName>();
            List.Add(new TournamentName("Player 1", "", ""));
            List.Add(new TournamentName("Player 2", "", ""));
            List<SpriteInstance> flags = new List<SpriteInstance>();
            flags.Add(NameGenerator.GetFlag());
            flags.Add(NameGenerator.GetFlag());
            List<Color> colors = new List<Color>();
            colors.Add(new Color(RandomGenConst.GetRand(0, 1), RandomGenConst.GetRand(0, 1), RandomGenConst.GetRand(0, 1)));
            colors.Add(new Color(RandomGenConst.GetRand(0, 1), RandomGenConst.GetRand(0, 1), RandomGenConst.GetRand(0, 1)));
            // One empty outfit list per player, matching the two names.
            List<List<TormeBex.OutfitDefinition>> option = new List<List<TormeBex.OutfitDefinition>>();
            option.Add(new List<TormeBex.OutfitDefinition>());
            option.Add(new List<TormeBex.OutfitDefinition>());
            new FieldScreen(List, flags, colors, GAME_MODES.BASIC_MIN, new RoundOptions(), option, -1, null, 0, true, 8);
        }

        public void OpenOptions()
        {
            ScreenStorage.PopScreen("");
            new OptionMenu();
        }

        public void SelectAction()
        {
            m_menu.GeneratePeople(1);
        }

        public void PlaySolo(GAME_MODES mode)
        {
            // The flag is fetched before this screen is popped.
            SpriteInstance flag = TormeBex.NameGenerator.GetFlag();
            ScreenStorage.PopScreen("");
            List<TournamentName> List = new List<TournamentName>();
            List.Add(new TournamentName("", "", ""));
            List<SpriteInstance> flags = new List<SpriteInstance>();
            flags.Add(flag);
            List<Color> colors = new List<Color>();
            colors.Add(new Color(RandomGenConst.GetRand(0, 1), RandomGenConst.GetRand(0, 1), RandomGenConst.GetRand(0, 1)));
            List<List<TormeBex.OutfitDefinition>> option = new List<List<TormeBex.OutfitDefinition>>();
            // A non-negative DefaultTeam selects that saved outfit list for the solo player; a
            // negative value gives an empty list.
            if (SaveManager.DefaultTeam >= 0)
            {
                option.Add(SaveManager.Outfits[SaveManager.DefaultTeam]);
            }
            else
            {
                option.Add(new List<TormeBex.OutfitDefinition>());
            }
            // Starting from defaults, each mode changes only the fields below. OBSTACLE_COURSE
            // ends with IsVerticalGoal false, TurnTime 120000 ms, TurnTimeRules TOP and
            // CollectsScore true, while LONG_CLIMB keeps the default goal direction.
            RoundOptions roundOptions = new RoundOptions();
            if (mode == GAME_MODES.FIELD_DASH || mode == GAME_MODES.HORIZ_BASIC_MIN ||
                mode == GAME_MODES.HANGING_DASH || mode == GAME_MODES.OBSTACLE_COURSE ||
                mode == GAME_MODES.GEM_FIELD)
            {
                roundOptions.IsVerticalGoal = false;
            }
            if (mode == GAME_MODES.FIELD_DASH || mode == GAME_MODES.HANGING_DASH ||
                mode == GAME_MODES.LONG_CLIMB || mode == GAME_MODES.OBSTACLE_COURSE ||
                mode == GAME_MODES.GEM_FIELD)
            {
                // Two minutes in milliseconds: 2 × 60 × 1000 = 120000.
                roundOptions.TurnTime = 2 * 60 * 1000;
            }
            if (mode == GAME_MODES.FIVE_MIN)
            {
                // Five minutes: 5 × 60 × 1000 = 300000 ms.
                roundOptions.TurnTime = 5 * 60 * 1000;
            }
            if (mode == GAME_MODES.FIELD_DASH || mode == GAME_MODES.HANGING_DASH ||
                mode == GAME_MODES.LONG_CLIMB || mode == GAME_MODES.OBSTACLE_COURSE 
                || mode == GAME_MODES.GEM_FIELD)
            {
                roundOptions.TurnTimeRules = (int)TURN_TIME_RULES.TOP;
            }
            if (mode == GAME_MODES.OBSTACLE_COURSE || mode == GAME_MODES.GEM_FIELD)
            {
                roundOptions.CollectsScore = true;
            }
            // FIVE_MIN and BASIC_MIN set TurnTimeRules to the plain numbers 1 and 2 rather than to
            // named enum values.
            if (mode == GAME_MODES.FIVE_MIN)
            {
                roundOptions.TurnTimeRules = 1;
            }
            if (mode == GAME_MODES.BASIC_MIN)
            {
                roundOptions.TurnTimeRules = 2;
            }
            new FieldScreen(List, flags, colors, mode, roundOptions, option, -1);
        }

        /// <summary>
        /// HORIZ_BASIC_MIN only turns off the vertical goal in PlaySolo; its turn time and rules
        /// stay at their defaults.
        /// </summary>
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

        /// <summary>
        /// TUTORIAL matches none of PlaySolo's conditions, so it runs with default round options.
        /// </summary>
        public void PlayManCraft()
        {
            PlaySolo(GAME_MODES.TUTORIAL);
        }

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
