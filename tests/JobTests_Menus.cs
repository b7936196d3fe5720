using Microsoft.Xna.Framework.Input;
using Screens.Menus;

[Collection("Game")]
public class MenuJobTests
{
    readonly GameFixture m_game;

    public MenuJobTests(GameFixture game)
    {
        m_game = game;
    }

    /// <summary>J03: the main menu leads to its categories, and back.</summary>
    [Fact]
    public void J03_MainMenuOpensItsCategoriesAndBack()
    {
        m_game.Run(() =>
        {
            m_game.ToTopMenu();
            m_game.Press(Keys.Down);
            m_game.Press(Keys.Enter);
            m_game.WaitFor<OtherModes>();
            m_game.Press(Keys.Escape);
            m_game.WaitFor<TopMenu>();
        });
    }
}
