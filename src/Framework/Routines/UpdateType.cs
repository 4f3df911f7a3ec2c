namespace Pelsara.Framework.Routines
{
    /// <summary>
    ///    what type of update method is this routine attached to
    /// </summary>
    public enum UpdateType
    {
        /// <summary>
        /// Normal has the value 0, so an unassigned UpdateType field means Normal.
        /// </summary>
        Normal,
        Fixed,
        EndOfFrame
    }
}
