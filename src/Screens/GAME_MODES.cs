namespace Screens
{
    public enum GAME_MODES
    {
        TUTORIAL,
        BASIC_MIN,
        LONG_CLIMB,
        FIVE_MIN,
        FIELD_DASH,
        OBSTACLE_COURSE,
        GEM_FIELD,
        HORIZ_BASIC_MIN,
        HANGING_DASH,
        CLOCK_FIELD,
        /// <summary>
        /// A field with one spawn zone; FieldScreen tests for it, and no menu starts it.
        /// </summary>
        FIELD_BASIC,
        /// <summary>
        /// Count of modes; keep last so loops over modes stop before it.
        /// </summary>
        MAX
    }
}
