namespace Pelsara.Framework.Routines
{
    /// <summary>
    /// Yielded inside a routine, links the given routine to it so that stopping the yielding
    /// routine also stops the linked one. The yielding routine goes on at once, in the same frame.
    /// </summary>
    public class LinkToStopRoutine
    {
        private readonly Routine linkedRoutine;

        public LinkToStopRoutine(Routine linkedRoutine)
        {
            this.linkedRoutine = linkedRoutine;
        }

        public Routine LinkedRoutine
        {
            get { return linkedRoutine; }
        }
    }
}
