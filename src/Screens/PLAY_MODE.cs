/*
 * Three play modes, valued 0 to 2 in declared order.
 */
namespace Screens
{
    public enum PLAY_MODE
    {
        SINGLE_ELIM,
        DOUBLE_ELIM,
        SURVIVAL
    }
}
