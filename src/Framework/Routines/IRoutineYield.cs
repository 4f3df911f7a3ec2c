namespace Pelsara.Framework.Routines
{
    /// <summary>
    ///    Description of the routine.
    /// </summary>
    public interface IRoutineYield
    {
        /// <summary>
        ///    Flags this routine as finished.
        ///    This will force the IRoutineController to stop executing this routine in the next frame
        /// </summary>
        /// <value> <c>true</c> if finished; otherwise, <c>false</c> . </value>
        bool Finished { get; set; }

        /// <summary>
        ///    Flags this routine as stopped.
        ///    This will force the IRoutineController to interrupt the execution and stop the routine
        /// </summary>
        /// <value> <c>true</c> if stopped; otherwise, <c>false</c> . </value>
        bool Stopped { get; set; }
    }
}
