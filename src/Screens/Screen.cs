using GameComponents;

namespace Screens
{
    /// <summary>
    /// A screen on the stack. Constructing one pushes it onto ScreenStorage.
    /// updateParent, drawParent and inputParent let the screen beneath keep updating, drawing
    /// or taking input while this one is above it.
    /// </summary>
    public abstract class Screen
    {
        public bool UpdateParent { get; private set; }
        public bool DrawParent { get; private set; }
        public bool InputParent { get; private set; }

        protected Screen(bool updateParent, bool drawParent, bool inputParent)
        {
            UpdateParent = updateParent;
            DrawParent = drawParent;
            InputParent = inputParent;
            ScreenStorage.PushScreen(this);
        }

        public abstract void Update(TimeTracker gameTime);
        public abstract void Draw(TimeTracker gameTime);
        public abstract void HandleInput(TimeTracker gameTime);

        /// <summary>
        /// Called when the screen above this one is popped, with the text it was popped with.
        /// </summary>
        public virtual void OnRegainFocus(string applicatorInfo)
        {
        }
    }
}
