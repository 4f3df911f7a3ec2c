namespace Pelsara.Galaga.Core
{
    /// <summary>
    /// Names of the screens looked up by name through the UIManager. Each value must equal the
    /// screen's GameObject name.
    /// </summary>
    public static class ScreenName
    {
        public const string Menu = "Menu";
        public const string Credits = "Credits";
        public const string GachaScreen = "GachaScreen";
        public const string ScreenBlocker = "ScreenBlocker";
    }
}
