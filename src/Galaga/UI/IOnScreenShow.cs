namespace Pelsara.Galaga.UI
{
    /// <summary>
    ///   implement this interface if the class needs to be informed when a show justed happened
    /// 
    ///   Example: wait till a show animation finished and then fade-in a text only can be done by using this interface
    /// </summary>
    public interface IOnScreenShow
    {
        /// <summary>
        /// OnScreenInitialize runs once, while this one runs each time a show happens.
        /// </summary>
        void OnScreenShow();
    }
}
