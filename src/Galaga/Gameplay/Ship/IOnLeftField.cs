namespace Pelsara.Galaga.Gameplay.Ship
{
    /// <summary>
    ///    The interface to help understand how attach ships are removed.
    /// </summary>
    public interface IOnLeftField
    {
        /// <summary>
        ///    Called when the ship passes the border y limit.
        /// </summary>
        void LeftField();
    }
}
