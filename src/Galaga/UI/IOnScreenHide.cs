namespace Pelsara.Galaga.UI
{
    /// <summary>
    ///  implement this interface if the class needs to be informed when a hide justed happened
    /// 
    ///  look: IOnScreenShow to find examples.
    /// </summary>
    public interface IOnScreenHide
    {
        /// <summary>
        /// Mirrors OnScreenShow, but for the hide transition.
        /// </summary>
        void OnScreenHide();
    }
}
