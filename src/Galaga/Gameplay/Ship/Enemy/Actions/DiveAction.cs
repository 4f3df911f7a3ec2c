/*
 * Follows a dive spline with the ship's dive sound. If the ship leaves the screen during the dive,
 * the spline is stopped, the ship runs away and the action completes.
 */
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Gameplay.Splines;

namespace Pelsara.Galaga.Gameplay.Ship.Enemy.Actions
{
    public class DiveAction : FollowSplineAction
    {
        private ServiceReference<IAudioService> audioService;

        public DiveAction(Spline targetSpline, float targetSpeed) : base(targetSpline, targetSpeed)
        {

        }

        public override void Execute()
        {
            // Hooked before base.Execute, so leaving the screen is caught from the start of the
            // dive.
            enemyShip.RendererVisibilityChecker.OnBecomeInvisibleEvent += OnBecomeInvisible;
            audioService.Reference.PlaySound(enemyShip.GetDiveSound());
            base.Execute();
        }

        private void OnBecomeInvisible()
        {
            // Stops following the spline first, then hands the ship to RunAway and completes the
            // action.
            Stop();
            enemyShip.RunAway();
            OnComplete();
        }

        /// <summary>
        /// A dive that ends on screen unsubscribes too, so a later exit does not end the ship's
        /// next action.
        /// </summary>
        protected override void OnComplete()
        {
            enemyShip.RendererVisibilityChecker.OnBecomeInvisibleEvent -= OnBecomeInvisible;
            base.OnComplete();
        }

        public override void Stop()
        {
            // Stop unhooks as well, so a dive cut short does not react to a later exit from the
            // screen.
            enemyShip.RendererVisibilityChecker.OnBecomeInvisibleEvent -= OnBecomeInvisible;
            base.Stop();
        }
    }

}
