namespace Pelsara.Galaga.StateMachine.Game
{
    /// <summary>
    /// Base type; one shared instance is created per subclass.
    /// </summary>
    public class GameTransition : Transition
    {
        public GameTransition()
        {
        }
    }

    /// <summary>
    /// Takes the end state back to play.
    /// </summary>
    public class ContinueGameTransition : GameTransition
    {
        public ContinueGameTransition()
        {
        }
    }
}
