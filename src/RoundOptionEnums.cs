public static class RoundOptionEnums
{
    /// <summary>
    /// Values of RoundOptions.IsSpaceOrStorm.
    /// </summary>
    public static class IsSpace
    {
        public const int normal = 0, space = 1, storm = 2;
    }
}
