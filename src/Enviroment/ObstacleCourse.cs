/*
 * The course is an invisible floor strip, a tall wall on the left, one coin placed directly and
 * more coins added by a RockQuarry through the CreateCoin callback, with seven grass tiles as
 * ground art. Update advances the quarry and slides the floor under the camera. Draw snaps the
 * grass to the camera, then draws the quarry, the rectangles and each coin whose body is still
 * enabled. The score counts coins whose bodies are disabled, which only happens after a collected
 * coin has risen and faded out.
 */
using System.Collections.Generic;
using System.Linq;
using Renderer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PhysicsHandler;
using GameComponents;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics;
using TormeBex;
using MathTools;

namespace Enviroment
{
    public class ObstacleCourse : Enviroment
    {
        List<SimpleRect> m_rects = new List<SimpleRect>();
        List<CoinKini> m_coinKinis =
             new List<CoinKini>();
        RockQuarry m_rocks;
        List<SpriteInstance> m_ground;

        public ObstacleCourse()
        {
            // A 10000-wide floor from x -5000 with zero alpha: it collides but is not seen, and
            // Update keeps recentring it.
            m_rects.Add( new SimpleRect( new Rectangle(
                -5000, 500, 10000, 200 ) ) );
            m_rects.Last().PhysObj.CollisionCategory = Category.Cat1;
            m_rects[0].Sprite.Alpha = 0.0f;

            // Wall spanning x -1550 to -1500 and y -500 to 500, in Cat2 rather than the floor's
            // Cat1.
            m_rects.Add( new SimpleRect( new Rectangle(
                -1550, -500, 50, 1000 ) ) );
            m_rects.Last().PhysObj.CollisionCategory = Category.Cat2;

            CreateCoin( new Vector2( 60, -60 ) );

            // CreateCoin is passed as a callback, so the quarry adds its coins to the same list
            // that scoring and drawing walk.
            m_rocks = new RockQuarry( 0, 600, 100, 400,
                new Vector2(200, 400),
                CreateCoin, true );

            // Seven tiles at -3 to +3 widths; Draw overwrites these positions every frame.
            m_ground = new List<SpriteInstance>();
            m_ground.Add( TextureContainer.GetSprite( "images/grass",
                new Vector2(0, 600), 1.0f ) );        

            m_ground.Add( TextureContainer.GetSprite( "images/grass",
                new Vector2(-m_ground[0].SurfaceScale.X, 600), 1.0f ) );
            m_ground.Add( TextureContainer.GetSprite( "images/grass",
                new Vector2(m_ground[0].SurfaceScale.X, 600), 1.0f ) );

            m_ground.Add( TextureContainer.GetSprite( "images/grass",
                new Vector2(m_ground[0].SurfaceScale.X * 2, 600), 1.0f ) );
            m_ground.Add( TextureContainer.GetSprite( "images/grass",
                new Vector2(-m_ground[0].SurfaceScale.X * 2, 600), 1.0f ) );

            m_ground.Add( TextureContainer.GetSprite( "images/grass",
                new Vector2(m_ground[0].SurfaceScale.X * 3, 600), 1.0f ) );
            m_ground.Add( TextureContainer.GetSprite( "images/grass",
                new Vector2(-m_ground[0].SurfaceScale.X * 3, 600), 1.0f ) );


        }

        public void CreateCoin( Vector2 v )
        {
            // Every course coin has radius 30.
            m_coinKinis.Add( new CoinKini( v, 30 ) );
        }

        public override int GetScore()
        {
            int score = 0;
            for( int i = 0; i < m_coinKinis.Count; i++ )
            {
                // A coin counts only after its fly-away ends, not at the moment of contact.
                if( m_coinKinis[i].Obj.Enabled == false )
                {
                    score++;
                }
            }
            return score;
        }

        public override void Draw( TimeTracker gameTime )
        {
            for( int i = 0; i < m_ground.Count; i++ )
            {
                // Snaps to the tile grid using integer division, e.g. with tile width 512 and
                // camera X 1300: 1300/512 = 2, giving 1024, minus 1000 gives 24, and tile i lands
                // at 24 + i·512. Division truncates toward zero, so a negative camera X rounds
                // toward zero.
                m_ground[ i ].Position =
                    new Vector2(
                        m_ground[ i ].SurfaceScale.X *
                        ( (int)SceneRenderer.GetCameraPosition().X / 
                        (int) m_ground[ i ].SurfaceScale.X )
                        - 1000 +
                        i * m_ground[ i ].SurfaceScale.X,
                        600 );

                m_ground[i].Draw( gameTime );
            }

            m_rocks.Draw( gameTime );

            for( int i = 0; i < m_rects.Count; i++ )
            {
                m_rects[i].Draw( gameTime );
            }
            for( int i = 0; i < m_coinKinis.Count; i++ )
            {
                // Coins that have finished fading are skipped entirely.
                if( m_coinKinis[i].Obj.Enabled )
                {
                    m_coinKinis[i].Draw( gameTime );
                }
            }
        }

        public override void Update( TimeTracker gameTime, Vector2 camPos )
        {
            m_rocks.Update( gameTime, camPos );

            // Only X follows the camera, so the floor stays at its height and its 10000 width
            // always spans the view.
            m_rects[0].PhysObj.Position = new Vector2( camPos.X,
                m_rects[0].PhysObj.Position.Y );
        }

        public override void SetTeamColor( Color c )
        {

        }

        public override Rectangle GetEnvDim()
        {
            return new Rectangle( -1500, 300, 1000000, -1000000 );
        }
    }
}
