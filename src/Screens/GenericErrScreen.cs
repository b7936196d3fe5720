using Microsoft.Xna.Framework;
using GameComponents;
using menus;

namespace Screens
{
    /// <summary>
    /// Notice screen that shows a message, one line per '\n', and closes when the given
    /// controller confirms or backs out.
    /// </summary>
    public class GenericErrScreen : Screen
    {
        SceneBackdrop m_backdrop;
        int m_controllerIndex;
        string[] m_lines;

        public GenericErrScreen(int controllerIndex, string message)
            : base(false, false, false)
        {
            m_controllerIndex = controllerIndex;
            m_lines = message.Split('\n');
            m_backdrop = new SceneBackdrop();
            m_backdrop.Title = "Mount Your Error";
            m_backdrop.SubTitle = "";
            m_backdrop.Corner = "sorry";
        }

        public override void Draw(TimeTracker gameTime)
        {
            m_backdrop.Draw(gameTime);
            // Same 70-unit line step as the other notice screens, starting at -30.
            for (int i = 0; i < m_lines.Length; i++)
                CommonComponents.CleanTextDraw(m_lines[i], 1.2f, new Vector2(0, -30 + 70 * i), true);
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            if (ControlManager.PressedActivate(m_controllerIndex)
                || ControlManager.PressedBackButton(m_controllerIndex)
                || ControlManager.PressedLeftClick())
            {
                ScreenStorage.PopScreen("");
            }
        }

        public override void Update(TimeTracker gameTime)
        {
            m_backdrop.Update(gameTime);
        }
    }
}
