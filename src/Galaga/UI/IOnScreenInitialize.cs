namespace Pelsara.Galaga.UI
{
    using UI;

    /// <summary>
    /// Shares with the child class when the screen is available
    /// </summary>
    public interface IOnScreenInitialize
    {
        /// <summary>
        ///   this method is called once screen has been initialized
        /// </summary>
        /// <param name="baseScreen"></param>
        void OnScreenInitialize(UIBaseScreen baseScreen);
    }
}
