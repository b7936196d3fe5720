/*
 * Settings screen for survival rounds, where the player cycles mode, environment, timer length and
 * spawn rule and then moves on to player setup. Each option pairs SelectAction or SelectMany,
 * which call GeneratePeople, with a handler that advances one setting index, wraps it and rewrites
 * the option label from the matching ...String method. The environment is stored in the static
 * RoundOptions.IsSpaceOrStorm, so it carries over between screens. The other indices are fields
 * that start at 0 whenever this screen is built. PlaySurvival pops this screen, copies the indices
 * into a new RoundOptions and opens NameEntry.
 */
#region Using Statements
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MathTools;
using Renderer;
#endregion
namespace Screens.Menus
{
    public class SurvivalSettingsMenu : Screen
    {
        menus.MenuContainer m_menu;
        menus.SceneBackdrop m_backdrop;

        /// <summary>
        /// Indices read by the ...String methods and by PlaySurvival; each one wraps back to 0
        /// after its last value.
        /// </summary>
        int m_climberScaleIndex = 0;
        int m_timerType = 0;
        int m_mode = 0;
        int m_spawn = 0;

        public SurvivalSettingsMenu()
            : base(false, false, false)
        {
            m_backdrop = new menus.SceneBackdrop();

            m_menu = new menus.MenuContainer(true);
            // These label prefixes must match the ones the change handlers pass to ChangeText, so
            // the text stays the same apart from the value after cycling.
            m_menu.AddOption("Mode: " + ModeString(), new Action(SelectAction), new Action(ChangeMode), new List<string>());
            m_menu.AddOption("Environment: " + EnvString(), new Action(SelectAction), new Action(ChangeEnv), new List<string>());
            m_menu.AddOption("Timer: " + TimerString(), new Action(SelectAction), new Action(ChangeTimer), new List<string>());

            m_menu.AddOption("Spawn: " + SpawnString(), new Action(SelectAction), new Action(ChangeSpawn), new List<string>());
            m_menu.AddOption("Setup Players", new Action(SelectMany), new Action(PlaySurvival), new List<string>());
            m_menu.AddOption("Back", new Action(SelectAction), new Action(GoBack), new List<string>());

            // Runs the first option's select action once during construction.
            SelectAction();
        }

        public void ChangeClimber()
        {
            
            m_climberScaleIndex++;
            // Two climber sizes, 0 Normal and 1 Small; PlaySurvival copies the value to
            // RoundOptions.ClimberScaleIndex.
            if (m_climberScaleIndex > 1)
                m_climberScaleIndex = 0;

            m_menu.ChangeText("Climber Type: " + (m_climberScaleIndex == 0 ? "Normal" : "Small"));
        }

        public string ModeString()
        {
           
            switch (m_mode)
            {
                case 0: return "Vertical";
                case 1: return "Horizontal";
                case 2: return "Edge Safe Vertical";
                case 3: return "Vertical Obstacles";
                // ChangeMode wraps with modulo 4, so this default is reached only if m_mode gets a
                // value some other way.
                default: return "Horizontal";
            }
        }

        public string EnvString()
        {
            
            switch (GameComponents.RoundOptions.IsSpaceOrStorm)
            {
                case 0:
                    return "Normal";
                case 1:
                    return "Space";
                default:
                    return "Storm";
            }
        }

        public void ChangeMode()
        {
            
            m_mode++;
            // E.g. from 3, the increment gives 4 and 4 % 4 gives 0.
            m_mode %= 4;



            
            m_menu.ChangeText("Mode: " + ModeString());
        }

        public void ChangeEnv()
        {
            
            GameComponents.RoundOptions.IsSpaceOrStorm++;
            // Cycles the shared static through 0 Normal, 1 Space and 2 Storm; EnvString maps
            // anything other than 0 or 1 to Storm.
            if (GameComponents.RoundOptions.IsSpaceOrStorm > 2)
                GameComponents.RoundOptions.IsSpaceOrStorm = 0;


            m_menu.ChangeText("Environment: " + EnvString());
        }

        public string SpawnString()
        {
            switch (m_spawn)
            {
                case 0: return "Alternating";
                case 1: return "Random";
                case 2: return "1-sided";
                default: return "Alternating";
            }
        }

        public string TimerString()
        {
            switch (m_timerType)
            {
                case 0: return "Normal - 1 min";
                case 1: return "Short - 40 sec";
                case 2: return "Long - 1 min 30 sec";
                default: return "Normal - 1 min";
            }
        }

        public void ChangeSpawn()
        {
            m_spawn++;
            if (m_spawn >= 3)
                m_spawn = 0;

            m_menu.ChangeText("Spawn: " + SpawnString());
        }

        private void ChangeTimer()
        {
            m_timerType++;
            if (m_timerType >= 3)
                m_timerType = 0;

            m_menu.ChangeText("Timer: " + TimerString());
        }

        public void PlaySurvival()
        {
            ScreenStorage.PopScreen("");
            GameComponents.RoundOptions roundOps = new GameComponents.RoundOptions();
            
            roundOps.ClimberScaleIndex = m_climberScaleIndex;
            // Milliseconds that match the TimerString labels: 60000 for 1 min, 40000 for 40 sec
            // and 90000 for 1 min 30 sec. No default is needed because ChangeTimer keeps the index
            // between 0 and 2.
            switch (m_timerType)
            {
                case 0: roundOps.TurnTime = 60000; break;
                case 1: roundOps.TurnTime = 40000; break;
                case 2: roundOps.TurnTime = 90000; break;
            }

            roundOps.SpawnRules = m_spawn;

            // Starts setup with empty name, sprite and outfit lists and passes the mode index
            // separately from roundOps; the new screen is not kept in any field here.
            new NameEntry(new List<GameComponents.TournamentName>(), new List<SpriteInstance>(), PLAY_MODE.SURVIVAL,
                new List<List<TormeBex.OutfitDefinition>>(), roundOps, m_mode);
        }

        public void SelectAction()
        {
            m_menu.GeneratePeople(1);
        }

        public void SelectMany()
        {
            // Used by "Setup Players"; it generates five people where SelectAction generates one.
            m_menu.GeneratePeople(5);
        }

        public void UseAction()
        {
        }

        public void GoBack()
        {
            ScreenStorage.PopScreen("");
            new BasicClimbs();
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
