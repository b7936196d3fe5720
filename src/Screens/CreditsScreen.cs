/*
 * Shows a black full-screen backdrop with a fixed list of credit lines, centred and stacked
 * downward, and closes on back, start, B, activate or left click. AddLine appends to m_text and
 * m_sizes together, so the two lists stay index-aligned. Draw walks both lists, and the Y cursor
 * advances by a step scaled with each line's size.
 */
using System;
using System.Collections.Generic;
using Renderer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Screens
{
    public class CreditsScreen : Screen
    {
        SpriteInstance m_bg;
        List<string> m_text;
        List<float> m_sizes;

        public CreditsScreen()
            : base( false, false, false )
        {
            m_bg = TextureContainer.GetSprite( "images/whitesquare",
                new Vector2(), 0.0f );
            // The white square is stretched to the screen size and tinted black.
            m_bg.SurfaceScale = SceneRenderer.GetScreenDim();
            m_bg.Color = Color.Black;
            m_text = new List<string>();
            m_sizes = new List<float>();

            // Lines are added in display order; an empty string leaves a blank row with the same
            // spacing as text.
            AddLine( "Design and Development by", 1, false );
            AddLine( "Jamie Holt of Bright Fox Software Inc.", 1, false );
            AddLine( "www.brightfox.example", 1, false );
            AddLine( "Twitter: @BrightFoxGames", 1, false );
            AddLine( "", 1, false );

            AddLine( "XNA Button Pack 3 by", 1, false );
            AddLine( "Chris Mallory", 1, false );
            AddLine( "www.mallory.example", 1, false );
            AddLine( "Licensed under Creative Commons \"Attribution 3.0\"",
                1, false);
            AddLine( "creativecommons.org/licenses/by/3.0/", 1, false );
            AddLine( "", 1, false );

            AddLine( "Music", 1, false );
            AddLine( 
              "Eighties Action, Hero Down, Majestic Hills,", 1, false );
            AddLine( 
               "String Impromptu Number 1, and The Decent by", 1, false );
            AddLine( "Morgan Lane", 1, false );
            AddLine( "www.morganlane.example", 1, false );
            AddLine( "Licensed under Creative Commons \"Attribution 3.0\"",
                1, false);
            AddLine( "creativecommons.org/licenses/by/3.0/", 1, false );
            AddLine( "", 1, false );

            AddLine( "Special Thanks", 1.0f, false); 
            AddLine( "Riley Park - www.rileypark.example", 1.0f, false);
            AddLine( 
                "Casey Brooks - www.caseybrooks.example", 1.0f, false );
            AddLine( "Drew Ellis - www.drewellis.example", 1.0f, false);
            AddLine( "Quinn Avery - quinnavery.example", 1.0f, false);
            AddLine( "", 1.0f, false );
        }

        public void AddLine( string s, float scale, bool altFont )
        {
            m_text.Add( s );
            // A scale of 1 stores a draw size of 0.45.
            m_sizes.Add( 0.45f * scale );
        }

        public override void Draw( TimeTracker gameTime )
        {
            m_bg.Draw( gameTime);

            // Each row advances by 50·0.45 = 22.5, truncated to 22 per line. With the 25 lines
            // above, the first line sits at -270 and the last at -270 + 24·22 = 258.
            int stepSize = 50;
            int start = -270;

            for( int i = 0; i < m_text.Count; i++ )
            {
                SceneRenderer.DrawStringCentered(
                    fonts.DetailFont, m_text[i],
                    new Vector2( 0, start ),
                    Color.White,
                    new Vector2( m_sizes[ i ] ),
                    1 );
                start += (int)( stepSize * m_sizes[ i ] );
            }
        }

        public override void HandleInput( TimeTracker gameTime )
        {
            // Each of these inputs, read from the active menu controller or the mouse, closes the
            // screen.
            if( ControlManager.PressedBackButton(
                ControlManager.ActiveMenuIndex )
                || ControlManager.PressedStart(
                ControlManager.ActiveMenuIndex )
                || ControlManager.PressedButton(
                ControlManager.ActiveMenuIndex, Buttons.B )
                || ControlManager.PressedLeftClick( )
                || ControlManager.PressedActivate(
                ControlManager.ActiveMenuIndex ))
            {
                ScreenStorage.PopScreen( "" );
            }
        }

        public override void Update( TimeTracker gameTime )
        {
        }
    }
}
