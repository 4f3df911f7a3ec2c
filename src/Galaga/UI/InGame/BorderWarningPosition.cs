/*
 * Side for a border warning, Left at 0 or Right at 1.
 */
namespace Pelsara.Galaga.UI.InGame
{
    public enum BorderWarningPosition
    {
        Left,
        Right
    }
}
