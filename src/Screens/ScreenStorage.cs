using System;
using System.Collections.Generic;
using GameComponents;

namespace Screens
{
    /// <summary>
    /// The stack of screens. The top screen always gets Update, Draw and HandleInput; each screen
    /// below gets the call while the screen above it has the matching parent flag. Screens push
    /// and pop during these calls, so each walk works on a snapshot of the stack.
    /// </summary>
    public static class ScreenStorage
    {
        static List<Screen> sm_screens = new List<Screen>();

        public static void Initialize(Game1 game)
        {
            sm_screens = new List<Screen>();
        }

        internal static void PushScreen(Screen screen)
        {
            sm_screens.Add(screen);
        }

        public static void PopScreen(string info = "")
        {
            if (sm_screens.Count == 0)
                return;
            sm_screens.RemoveAt(sm_screens.Count - 1);
            if (sm_screens.Count > 0)
                sm_screens[sm_screens.Count - 1].OnRegainFocus(info);
        }

        public static Screen PeekScreen()
        {
            return sm_screens.Count > 0 ? sm_screens[sm_screens.Count - 1] : null;
        }

        public static int ScreenCount()
        {
            return sm_screens.Count;
        }

        public static int StackCount()
        {
            return ScreenCount();
        }

        /// <summary>
        /// The screens that get a call this frame, top first: the top screen, then each one below
        /// while the screen above it passes the call down.
        /// </summary>
        static List<Screen> Reached(Func<Screen, bool> passesDown)
        {
            List<Screen> reached = new List<Screen>();
            for (int i = sm_screens.Count - 1; i >= 0; i--)
            {
                reached.Add(sm_screens[i]);
                if (!passesDown(sm_screens[i]))
                    break;
            }
            return reached;
        }

        public static void Update(TimeTracker gameTime)
        {
            foreach (Screen s in Reached(s => s.UpdateParent))
                if (sm_screens.Contains(s))
                    s.Update(gameTime);
        }

        public static void HandleInput(TimeTracker gameTime)
        {
            foreach (Screen s in Reached(s => s.InputParent))
                if (sm_screens.Contains(s))
                    s.HandleInput(gameTime);
        }

        /// <summary>
        /// Draws bottom-up, so an overlay shows over the screen beneath it.
        /// </summary>
        public static void Draw(TimeTracker gameTime)
        {
            List<Screen> reached = Reached(s => s.DrawParent);
            reached.Reverse();
            foreach (Screen s in reached)
                if (sm_screens.Contains(s))
                    s.Draw(gameTime);
        }
    }
}
