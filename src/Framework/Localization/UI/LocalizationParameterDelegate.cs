namespace Pelsara.Framework.Localization.UI
{
    /// <summary>
    ///   Localization parameter delegate, for string.Format()
    /// </summary>
    /// <returns> Parameter object </returns>
    public delegate object LocalizationParameterDelegate();
}
