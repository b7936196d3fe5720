/*
 * A menu of two-player modes plus Back. Highlighting a mode calls SelectDual and highlighting Back
 * calls SelectAction. Each launcher pops this screen, builds a team list and constructs the game
 * screen without keeping it; most team lists come from LoadTeam, which always yields exactly two
 * teams.
 */
using System.Collections.Generic;
using menus;
using Renderer;
using TormeBex;
using Microsoft.Xna.Framework;
using GameComponents;

namespace Screens.Menus
{
    public class Tournaments : Screen
    {
        MenuContainer m_menu;
        SceneBackdrop m_backdrop;

        public Tournaments()
            : base( false, false, false )
        {

            m_backdrop = new SceneBackdrop();
            m_menu = new MenuContainer( true );

            List<string> descriptions1 = new List<string>();
            descriptions1.Add("Have a quick mount with" );
            descriptions1.Add("a friend" );

            List<string> descriptions2 = new List<string>();
            descriptions2.Add("Get your teams ready" );
            descriptions2.Add("for a group mounting");

            List<string> descriptions3 = new List<string>();
            descriptions3.Add("Have a run for the");
            descriptions3.Add("money with a friend");
            descriptions3.Add("-Controller required-");

            List<string> descriptions4 = new List<string>();
            descriptions4.Add( "Play the most dangerous");
            descriptions4.Add( "of mounting sports" );
            descriptions4.Add( "-Controller required-");

            List<string> descriptions5 = new List<string>();
            descriptions5.Add( "Become the king of the" );
            descriptions5.Add( "goats, own the crown" );
            descriptions5.Add( "-Controller required-");

            List<string> descriptions6 = new List<string>();
            descriptions6.Add( "Build bridges with" );
            descriptions6.Add( "a friend" );

            // Each mode's description lines are passed with its option.
            m_menu.AddOption( "Coin Race",
                SelectDual, PlayClock, descriptions3 );
            m_menu.AddOption( "Fencing",
                SelectDual, PlayFencing, descriptions4 );
            m_menu.AddOption( "King of the Goat",
                SelectDual, PlayGoat, descriptions5 );
            m_menu.AddOption( "1 vs 1 Horizontal Climb",
                SelectDual, Play1v1Horiz, descriptions6 );
            m_menu.AddOption( "Back", SelectAction, GoBack, 
                new List<string>() );

            // Initial call, so the menu starts with the Back-style count of 1 before anything is
            // highlighted.
            SelectAction();
        }

        public void SelectAction()
        {
            // The count given to GeneratePeople depends on the option: 1 here, 2 for two-player
            // modes, 5 in SelectMany.
            m_menu.GeneratePeople( 1 );
        }

        public void SelectDual()
        {
            m_menu.GeneratePeople( 2 );
        }

        public void SelectMany()
        {
            m_menu.GeneratePeople( 5 );
        }

        public void UseAction()
        {
        }

        /// <summary>
        /// Always appends exactly two lists: first from DefaultTeam, then from DefaultTeam2. A
        /// negative index gives an empty list, e.g. DefaultTeam 3 with DefaultTeam2 -1 gives
        /// [Outfits[3], empty]. The saved list object itself is added, so any change to it also
        /// appears in SaveManager.Outfits.
        /// </summary>
        public void LoadTeam( List<List<OutfitDefinition> > loadTo )
        {
            if( SaveManager.DefaultTeam >= 0 )
            {
                loadTo.Add( SaveManager.Outfits[SaveManager.DefaultTeam] );
            }
            else
            {
                loadTo.Add( new List<OutfitDefinition>() );
            }
            if( SaveManager.DefaultTeam2 >= 0 )
            {
                loadTo.Add( SaveManager.Outfits[ SaveManager.DefaultTeam2 ] );
            }
            else
            {
                loadTo.Add( new List<OutfitDefinition>() );
            }
        }

        public void PlayGoat()
        {
            ScreenStorage.PopScreen( "" );
            List<List<OutfitDefinition>> toPass =
                  new List<List<OutfitDefinition>>();

            LoadTeam( toPass );

            new KingGoat( toPass, new RoundOptions(),
                null );
        }

        /// <summary>
        /// Two fixed player names, a random flag for each, and a random colour for each with every
        /// channel between 0 and 1. The only differences from Play1v1 are IsVerticalGoal set to
        /// false and the horizontal mode.
        /// </summary>
        public void Play1v1Horiz()
        {
            ScreenStorage.PopScreen( "" );
            List<TournamentName> names = new List<TournamentName>();
            names.Add( new TournamentName(
               "Player 1", "", "" ) );
            names.Add( new TournamentName(
               "Player 2", "", "" ) );

            List<SpriteInstance> flags = new List<SpriteInstance>();
            flags.Add(
                NameGenerator.GetFlag() );
            flags.Add(
                NameGenerator.GetFlag() );

            List<Color> teamColor = new List<Color>();
            teamColor.Add( new Color(
                    RandomGenConst.GetRand(0.0f, 1.0f),
                    RandomGenConst.GetRand(0.0f, 1.0f ),
                    RandomGenConst.GetRand(0.0f, 1.0f) ) );
            teamColor.Add( new Color(
                    RandomGenConst.GetRand( 0.0f, 1.0f ),
                    RandomGenConst.GetRand( 0.0f, 1.0f ),
                    RandomGenConst.GetRand( 0.0f, 1.0f ) ) );

            List<List<OutfitDefinition>> toPass =
                new List<List<OutfitDefinition>>();

            LoadTeam( toPass );

            RoundOptions options = new RoundOptions();
            options.IsVerticalGoal = false;
            new FieldScreen( names, flags, teamColor,
                GAME_MODES.HORIZ_BASIC_MIN, options, toPass,
                -1, null, 0, true, 8, true );
        }

        /// <summary>
        /// Same setup as Play1v1Horiz, but with default round options and BASIC_MIN.
        /// </summary>
        public void Play1v1()
        {
            ScreenStorage.PopScreen( "" );
            List<TournamentName> names = new List<TournamentName>();
            names.Add( new TournamentName(
               "Player 1", "", "" ) );
            names.Add( new TournamentName(
               "Player 2", "", "" ) );

            List<SpriteInstance> flags = new List<SpriteInstance>();
            flags.Add(
                NameGenerator.GetFlag() );
            flags.Add(
                NameGenerator.GetFlag() );

            List<Color> teamColor = new List<Color>();
            teamColor.Add( new Color(
                    RandomGenConst.GetRand(0.0f, 1.0f),
                    RandomGenConst.GetRand(0.0f, 1.0f ),
                    RandomGenConst.GetRand(0.0f, 1.0f) ) );
            teamColor.Add( new Color(
                    RandomGenConst.GetRand( 0.0f, 1.0f ),
                    RandomGenConst.GetRand( 0.0f, 1.0f ),
                    RandomGenConst.GetRand( 0.0f, 1.0f ) ) );

            List<List<OutfitDefinition>> toPass =
                new List<List<OutfitDefinition>>();

            LoadTeam( toPass );

            new FieldScreen( names, flags, teamColor,
                GAME_MODES.BASIC_MIN, new RoundOptions(), toPass,
                -1, null, 0, true, 8, true );
        }

        public void PlayClock()
        {
            ScreenStorage.PopScreen( "" );
            List<List<OutfitDefinition>> toPass =
                new List<List<OutfitDefinition>>();

            LoadTeam( toPass );

            new ClockCatcher( toPass, new RoundOptions(),
                null );
        }

        public void LoadCustom()
        {
            ScreenStorage.PopScreen( "" );
            List<List<OutfitDefinition>> toPass =
                new List<List<OutfitDefinition>>();
            
            LoadTeam( toPass);

            new CustomLevel( toPass, new RoundOptions(),
                null );
        }

        public void PlayBall()
        {
            ScreenStorage.PopScreen( "" );
            List<List<OutfitDefinition>> toPass =
                new List<List<OutfitDefinition>>();
            // Unlike the other launchers, this passes one empty team instead of calling LoadTeam.
            toPass.Add( new List<OutfitDefinition>() );
            new BallGame( toPass );
        }

        public void PlayFencing()
        {
            ScreenStorage.PopScreen( "" );
            List<List<OutfitDefinition>> toPass =
                new List<List<OutfitDefinition>>();

            LoadTeam( toPass);

            // Two zero entries, the same count as the teams LoadTeam adds.
            List<int> churros = new List<int>();
            churros.Add( 0 );
            churros.Add( 0 );

            new FencingGame( toPass, new RoundOptions(),
                churros, null );
        }

        public void GoBack()
        {
            ScreenStorage.PopScreen( "" );
            // Back leads to OtherModes rather than the previous screen on the stack.
            new OtherModes();
        }

        public override void Draw( TimeTracker gameTime )
        {
            m_backdrop.Draw(gameTime);
            m_menu.Draw( gameTime );
        }

        public override void HandleInput( TimeTracker gameTime )
        {
            m_menu.HandleInput( gameTime );
        }

        public override void Update( TimeTracker gameTime )
        {
            m_backdrop.Update(gameTime);
            m_menu.Update( gameTime );
        }

        public void PlaySurvival()
        {
            ScreenStorage.PopScreen( "" );
            // The NameEntry launchers start with empty names, flags and teams and differ only in
            // the PLAY_MODE value.
            new NameEntry( new List<TournamentName>(),
                new List<SpriteInstance>(), PLAY_MODE.SURVIVAL,
                new List<List<OutfitDefinition> >(),
                new RoundOptions(), 0 );
        }

        public void PlayTourneySingle()
        {
            ScreenStorage.PopScreen( "" );
            new NameEntry( new List<TournamentName>(),
                new List<SpriteInstance>(), PLAY_MODE.SINGLE_ELIM,
                new List<List<OutfitDefinition>>(),
                new RoundOptions(), 0 );
        }

        public void PlayTourneyDouble()
        {
            ScreenStorage.PopScreen( "" );
            new NameEntry( new List<TournamentName>(),
                new List<SpriteInstance>(), PLAY_MODE.DOUBLE_ELIM,
                new List<List<OutfitDefinition>>(),
                new RoundOptions(), 0 );
        }

    }
}
