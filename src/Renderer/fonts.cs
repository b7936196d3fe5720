namespace Renderer
{
    /// <summary>
    /// Every font name the screens use. SceneRenderer maps each one to one of a few built fonts.
    /// </summary>
    public enum fonts
    {
        TimesNewRoman, Menu, Title, font, MenuFont, veraBd32, Basic, MenuBorder, MenuFontSmall, vera32,
        CheeryBig, Small, DefaultFont, system, MenuBold, Miramonte24, lato, MenuItems, gameFont, Arial32,
        Border, Normal, ImprintMT64, PressStart, Blocks_35, Blocks_35Black, xnaFont, geramFont, TextFont, DetailFont,
        ComicSans20, ComicSans20Outlined, main20, main30, Jura, SegoeUILight, File300_Outline, File300_Big, MonoBiggerS, MonoBigger,
        Cheery, Default, BigMenuFont, HeaderFont, baseFont, menuFontSmall, wfont, Arial12, benlo, TitleOutline,
        Pericles32, Arial12Bold
    }
}
