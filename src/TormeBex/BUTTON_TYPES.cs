/*
 * Button kinds; NIL comes first, so it is the default zero value.
 */
namespace TormeBex
{
    public enum BUTTON_TYPES
    {
        NIL,
        A,
        B,
        X,
        Y,
        LT,
        RT,
        LB,
        RB,
        LS,
        RS,
        START,
        BACK,
        DPAD_LR,
        DPAD_UD,
    }
}
