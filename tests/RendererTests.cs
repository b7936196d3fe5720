using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// The renderer rules the screens rest on, drawn through a real GraphicsDevice. The virtual
/// screen is 200x100 and is rendered into a 400x200 target, so one virtual unit is 2 pixels.
/// </summary>
[Collection("Game")]
public class RendererTests
{
    readonly GameFixture m_gfx;

    public RendererTests(GameFixture gfx)
    {
        m_gfx = gfx;
        m_gfx.Run(() =>
        {
            TextureContainer.Initialize(m_gfx.Device, m_gfx.Game.Content);
            SceneRenderer.Initialize(m_gfx.Device, m_gfx.Game.Content, 200, 100);
            ParticleManager.Initialize();
            // Camera at the origin with zoom 1, so world (0, 0) lands at the virtual centre (100,
            // 50): pixel (200, 100).
            SceneRenderer.MoveCamera(Vector2.Zero, 0f, 1f);
        });
    }

    static SpriteInstance Square(Vector2 pos, float depth, Color color, float size)
    {
        SpriteInstance spr = TextureContainer.GetSprite("images/whitesquare", pos, depth);
        spr.SurfaceScale = new Vector2(size);
        spr.Color = color;
        return spr;
    }

    /// <summary>Higher depth is in front, whatever the queue order; a whole-page sprite given no
    /// depth is a backdrop, behind a field's boxes (-0.1).</summary>
    [Fact]
    public void HigherDepthDrawsInFrontWhateverTheQueueOrder()
    {
        m_gfx.Run(() =>
        {
            Square(Vector2.Zero, 5f, Color.Red, 20).Draw(new TimeTracker());
            Square(Vector2.Zero, -0.1f, Color.Blue, 40).Draw(new TimeTracker());
            SpriteInstance backdrop = TextureContainer.GetSprite("images/whitesquare");
            backdrop.SurfaceScale = new Vector2(200, 100);
            backdrop.Color = Color.Lime;
            backdrop.Draw(new TimeTracker());
            // Pixels read row * 400 + column. Column 230 is 15 units right of the origin: past the
            // red square, within the blue; only the backdrop reaches column 300.
            Color[] px = m_gfx.Render(400, 200);
            Assert.Equal(Color.Red, px[100 * 400 + 200]);
            Assert.Equal(Color.Blue, px[100 * 400 + 230]);
            Assert.Equal(Color.Lime, px[100 * 400 + 300]);
        });
    }

    [Fact]
    public void WorldMapsToScreenUnderCameraMoveAndZoom()
    {
        m_gfx.Run(() =>
        {
            SceneRenderer.MoveCamera(new Vector2(30, 10), 0f, 2f);
            // Virtual screen = (world - camera) * zoom + screenDim / 2 = (140, 70): pixel (280, 140).
            Square(new Vector2(50, 20), 0f, Color.White, 4).Draw(new TimeTracker());
            Color[] px = m_gfx.Render(400, 200);
            Assert.Equal(Color.White, px[140 * 400 + 280]);
            // The centre now shows the camera's position (30, 10), where nothing is drawn, so it
            // stays black.
            Assert.Equal(Color.Black, px[100 * 400 + 200]);
            // The inverse that ControlManager uses maps the virtual point back to the sprite.
            Vector2 world = SceneRenderer.GetCameraPosition() + (new Vector2(140, 70) - SceneRenderer.GetScreenDim() / 2f) / SceneRenderer.GetCameraZoom();
            // Exact equality holds: (140 - 100) / 2 + 30 = 50 and (70 - 50) / 2 + 10 = 20, all
            // exact in float.
            Assert.Equal(new Vector2(50, 20), world);
        });
    }

    [Fact]
    public void ChangedSpriteImageTakesEffectAfterRecalcTexCoordinates()
    {
        m_gfx.Run(() =>
        {
            Texture2D tex = new Texture2D(m_gfx.Device, 4, 1);
            tex.SetData(new[] { Color.Red, Color.Red, Color.Lime, Color.Lime });
            TextureContainer.SetSpecialPage(tex, "testpage", true);
            SpriteInstance spr = TextureContainer.GetSprite("testpage", new Rectangle(0, 0, 2, 1), Vector2.Zero, 0f);
            spr.SurfaceScale = new Vector2(20);
            // Editing the image rectangle alone changes nothing drawn; the cached texture
            // coordinates still show the red half until RecalcTexCoordinates.
            spr.GetSpriteImage().X = 2;
            spr.Draw(new TimeTracker());
            Assert.Equal(Color.Red, m_gfx.Render(400, 200)[100 * 400 + 200]);
            spr.RecalcTexCoordinates();
            spr.Draw(new TimeTracker());
            Assert.Equal(Color.Lime, m_gfx.Render(400, 200)[100 * 400 + 200]);
        });
    }

    [Fact]
    public void AnimatedRenderSpriteAdvancesAndLoopsItsFrames()
    {
        m_gfx.Run(() =>
        {
            SpriteInstance first = Square(Vector2.Zero, 0f, Color.White, 1);
            SpriteInstance second = Square(Vector2.Zero, 0f, Color.White, 1);
            AnimatedRenderSprite anim = new AnimatedRenderSprite(new List<SpriteInstance> { first, second }, new List<float> { 0.1f, 0.3f }, true);
            TimeTracker step = new TimeTracker();
            step.ElapsedMilli = 50;
            anim.Update(step);
            Assert.Same(first, anim.GetRenderSprite());
            step.ElapsedMilli = 100;
            anim.Update(step);
            Assert.Same(second, anim.GetRenderSprite());
            step.ElapsedMilli = 200;
            anim.Update(step);
            Assert.Same(first, anim.GetRenderSprite());
        });
    }

    [Fact]
    public void StringWidthIsTheMeasuredSizeOfTheText()
    {
        m_gfx.Run(() =>
        {
            Vector2 one = SceneRenderer.GetStringWidth(fonts.PressStart, "M");
            Vector2 four = SceneRenderer.GetStringWidth(fonts.PressStart, "MMMM");
            Assert.True(one.X > 0 && one.Y > 0);
            // Four copies of one glyph are four times as wide, within half a unit; the height is
            // one line whatever the length.
            Assert.Equal(4 * one.X, four.X, 0.5f);
            Assert.Equal(one.Y, four.Y);
        });
    }
}
