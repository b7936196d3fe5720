/*
 * A collectible pairs a static sensor circle in the physics world with a stack of sprites: a gem,
 * a tinted band, and a swinging piece drawn as a coloured front over a slightly wider black copy.
 * The first contact goes through OnCollide, which clears Enabled, detaches the handler, bursts
 * twenty gem particles and plays the coin sound. From then on Draw lifts the body each frame,
 * fades the gem once it is above Y -400, and finally disables the body. Enabled marks the moment
 * of collection and Obj.Enabled the end of the fly-away, and owners read the second one.
 */
using System;
using PhysicsHandler;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Renderer;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using MathTools;

namespace Enviroment
{
    class CoinKini
    {
        /// <summary>
        /// The physics body is the single source of position; Draw copies its position to the gem
        /// and derives every other sprite from that.
        /// </summary>
        PhysicalRepresentation m_orb;
        SpriteInstance m_spr;
        public bool Enabled;

        SpriteInstance m_band;
        SpriteInstance m_ding1, m_ding2;

        /// <summary>
        /// Millisecond clock that drives the swing; the random start between 0 and 19000 gives each
        /// pickup its own swing phase.
        /// </summary>
        int m_timer;
        SoundEffect m_sfx;

        public CoinKini( Vector2 pos, int radius )
        {
            m_sfx = SoundManager.GetSoundEffect( "sfx/coins" );
            m_timer = RandomGenConst.GetRandInt( 0, 19000 );
            Enabled = true;
            m_orb = PhysicsObjectManager.CreatePhysicalRepresentation(
                radius, pos, Category.Cat1, true );
            // A static sensor reports contacts to OnCollide but neither moves nor pushes anything.
            m_orb.Sensor = true;
            m_orb.Static = true;
            m_orb.SetCollisionHandler( OnCollide );

            // One random tint, shared by the band and the coloured swinging piece.
            Color c = new Color(
                RandomGenConst.GetRand( 0.0f, 1.0f ),
                RandomGenConst.GetRand( 0.0f, 1.0f ),
                RandomGenConst.GetRand( 0.0f, 1.0f ) );

            // The gem page's normal and specular maps are assigned on every construction, before
            // the gem sprite is taken from that page.
            TextureContainer.GetPage("images/gem").NormTex = 
                TextureContainer.GetTexture( "images/gemnorm" );
            TextureContainer.GetPage( "images/gem" ).SpecTex =
                TextureContainer.GetTexture( "images/blacksquare" );

            m_spr = TextureContainer.GetSprite(
                "images/gem", new Rectangle( 113, 6, 82, 82 ),
                new Vector2(), 100.0f );
            // Width equals the diameter, e.g. radius 30 gives 60.
            m_spr.WidthScale = radius * 2;

            m_band = TextureContainer.GetSprite( "images/humanClean",
                 new Rectangle( 903, 181, 100, 25 ),
                 new Vector2( 0.0f, 34.0f ),
                 m_spr.Depth + RandomGenConst.GetRand( 0.0f, 1.0f ) );
            m_band.WidthScale = radius * 2;
            m_band.Color = c;

            // Depth sits up to 0.01 above the band's depth, while m_ding2 sits up to 0.01 below
            // it, so the coloured piece and its black copy fall on opposite sides of the band.
            m_ding1 = TextureContainer.GetSprite( "images/humanClean",
                new Rectangle( 407, 21, 46, 40 ), 
                new Vector2( 0.0f, 34.0f ), 
                m_band.Depth + RandomGenConst.GetRand( 0.0f, 0.01f ) );
            m_ding1.WidthScale = radius;

            m_ding1.Color = c;

            m_ding2 = TextureContainer.GetSprite( "images/humanClean",
                new Rectangle( 407, 21, 46, 40 ), 
                new Vector2( 0.0f, 34.0f ), 
                m_band.Depth - RandomGenConst.GetRand( 0.0f, 0.01f ) );
            // Flat black copy 20% wider than the coloured piece, e.g. 30 becomes 36 for radius 30.
            m_ding2.FlatColor = true;
            m_ding2.WidthScale = m_ding1.WidthScale * 1.2f;
            m_ding2.Color = Color.Black;

            // Both origins come from m_ding1's width, so the two pieces pivot at the same point,
            // e.g. (0, -7.5) for radius 30.
            m_ding1.Origin = new Vector2( 0, -m_ding1.WidthScale / 4.0f );
            m_ding2.Origin = new Vector2( 0, -m_ding1.WidthScale / 4.0f );

        }

        public void Draw(TimeTracker gameTime)
        {
            // The timer keeps advancing after pickup, so the swing continues while the gem flies
            // off.
            m_timer += gameTime.ElapsedMilli;

            // Runs only between collection and the final disable; the body rises 1000 units per
            // second of frame time.
            if( !Enabled && m_orb.Enabled )
            {
                m_orb.Position -= new Vector2(
                    0, gameTime.FractionOfSecond * 1000 );
                if( m_orb.Position.Y < -400 )
                {
                    // Fading starts only above Y -400 and removes 2 alpha per second; the body is
                    // disabled once alpha reaches zero, and the owner then stops drawing it.
                    m_spr.Alpha -= gameTime.FractionOfSecond * 2;
                    if( m_spr.Alpha <= 0 )
                    {
                        m_orb.Enabled = false;
                    }
                }
            }

            m_spr.Position = m_orb.Position;
            m_spr.Draw( gameTime );

            // The band hangs a quarter of its width below the gem (15 for radius 30), and the
            // swinging piece an eighth below the band (7.5).
            m_band.Position = m_spr.Position + new Vector2(
                0, m_band.WidthScale * 0.25f );
            m_band.Draw(gameTime);

            // Swings between -1 and +1 radian, with a period of 2π·400, about 2513 ms.
            m_ding1.Rotation = (float)Math.Sin( m_timer / 400.0f );
            m_ding2.Rotation = m_ding1.Rotation;

            m_ding1.Position = m_band.Position + new Vector2(
                0, m_band.WidthScale * 0.125f );
            m_ding1.Draw( gameTime );

            m_ding2.Position = m_ding1.Position;
            m_ding2.Draw( gameTime );
        }

        /// <summary>
        /// Clearing Enabled and removing the handler limit the burst and sound to the first
        /// contact. Returning false tells Farseer to ignore the contact.
        /// </summary>
        public bool OnCollide( Fixture f1, Fixture f2, Contact c )
        {
            if( Enabled )
            {
                Enabled = false;
                m_orb.SetCollisionHandler( null );

                // Each particle starts from (0, -1) rotated up to 0.8 radian either way and is
                // scaled by 300 to 600, so the burst sprays upward.
                for( int i = 0; i < 20; i++ )
                {
                    ParticleManager.GetParticle().Initialize(
                        m_spr.GetSpriteImage(),
                        m_spr.Position,
                        m_spr.Depth + RandomGenIncon.GetRand( 0.0f, 0.1f ),
                        RandomGenIncon.GetRandInt( 600, 1000 ),
                        RandomGenIncon.GetRand( 300, 600 ) *
                         VectorTools.Rotate( new Vector2( 0, -1 ),
                         RandomGenIncon.GetRand( -0.8f, 0.8f ) ),
                         true,
                        Color.White, Color.White, m_spr.WidthScale,
                        m_spr.WidthScale * 0.2f, false,
                        new Vector2( 0, 400 ), 0, 0, new Vector2(), false );
                }

                SoundManager.AddSoundToPlay(
                    m_sfx, 1.0f, RandomGenIncon.GetRand( -0.3f, 0.3f ),
                    0 );
            }
            return false;
        }

        /// <summary>
        /// Owners test Obj.Enabled to learn whether the fly-away has finished.
        /// </summary>
        public PhysicalRepresentation Obj
        {
            get { return m_orb; }
        }
    }
}
