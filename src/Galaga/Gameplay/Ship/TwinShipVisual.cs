/*
 * Animates a pooled twin ship along one of two paths. After Escape, a captive twin detaches and
 * plays its release. It then jumps far behind the origin and slides onto the player over 0.4
 * seconds, joining the formation if the player is alive. FlyAwayFromPlayer instead plays a clip
 * and despawns when it ends. Stop ends both routines and the obtained music and despawns. Stop
 * also runs when the end-game transition starts; each spawn subscribes to that transition and each
 * despawn unsubscribes.
 */
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core;
using Pelsara.Framework.Routines;
using Pelsara.Framework.Time;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Pooling;
using Pelsara.Galaga.StateMachine.Game;
using System.Collections;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Ship
{
    public class TwinShipVisual : MonoBehaviour, IOnDespawn, IOnPool, IOnSpawn
    {
        [SerializeField] private PlayerShipConfig playerShipData;
        private ServiceReference<GameplayController> gameplayService = default(ServiceReference<GameplayController>);
        private ServiceReference<CameraController> cameraController = default(ServiceReference<CameraController>);
        private ServiceReference<GameStateMachine> gameStateMachine = default(ServiceReference<GameStateMachine>);

        private const float LERP_DURATION = 0.4f;
        private const string FLY_AWAY_FROM_PLAYER_CLIP = "FlyAwayFromPlayer";

        private Vector3 startPosition;
        private Routine connectRoutine;
        private Routine flyAwayRoutine;

        [SerializeField] private AudioContext flySound;
        [SerializeField] private AudioContext obtainedMusic;
        private AudioPlayer obtainedMusicPlayer;
        [SerializeField] private AudioContext attachToMainShipSound;

        private Animation anim;
        protected ServiceReference<IAudioService> audioService = default(ServiceReference<IAudioService>);

        public void OnPool()
        {
            // Cached once per pooled instance; the animation calls below depend on it.
            anim = GetComponentInChildren<Animation>();
        }

        public void SetInCaptivity()
        {
            anim.Play("StartIdle");
        }

        public void Escape()
        {
            transform.SetParent(null);
            // Entry point 200 units behind the world origin, used once the release animation is
            // over.
            startPosition = Vector3.back * 200;
            connectRoutine = Routine.Start(ConnectAnimation(), this);
            obtainedMusicPlayer = audioService.Reference.PlaySound(obtainedMusic);
        }

        private IEnumerator ConnectAnimation()
        {
            anim.Play("ReleasedAnimation");
            yield return new WaitForSeconds(2.2f);
            audioService.Reference.PlaySound(flySound);
            yield return new WaitForSeconds(.5f);

            // If the player died during the 2.7 seconds of release, the twin is dropped instead of
            // attaching.
            if (!gameplayService.Reference.Player.IsAlive)
            {
                Stop();
                yield break;
            }

            transform.position = startPosition;
            transform.rotation = Quaternion.identity;
            anim.Play("EndIdle");
            yield return new WaitForSeconds(.2f);
            var timer = Timer.StartTimer(LERP_DURATION);

            while (!timer.IsFinished)
            {
                // The player's position is read again each frame, so the twin lands where the ship
                // is now rather than where it was.
                transform.position = Vector3.Lerp(startPosition, gameplayService.Reference.Player.transform.position, timer.NormalizedTime);
                yield return null;
            }
            // Checked again because the player can die during the slide; the camera shakes either
            // way.
            if (gameplayService.Reference.Player.IsAlive)
            {
                gameplayService.Reference.Player.AddShip(playerShipData);
                audioService.Reference.PlaySound(attachToMainShipSound);
            }


            cameraController.Reference.Effects.Shake(0.3f, Vector3.one * 2, 15, 40);
            Stop();
        }

        public void Stop()
        {
            connectRoutine?.Stop();
            if (obtainedMusicPlayer != null)
            {
                obtainedMusicPlayer.Stop();
            }
            flyAwayRoutine?.Stop();
            SimplePool.Despawn(gameObject);
        }

        public void FlyAwayFromPlayer()
        {
            audioService.Reference.PlaySound(flySound);
            flyAwayRoutine?.Stop();
            flyAwayRoutine = Routine.Start(FlyAwayFromPlayerEnumerator(), this);
        }

        private IEnumerator FlyAwayFromPlayerEnumerator()
        {
            anim.Play(FLY_AWAY_FROM_PLAYER_CLIP);
            // Waits the clip's own length, so changing the animation changes the despawn time.
            yield return new WaitForSeconds(anim[FLY_AWAY_FROM_PLAYER_CLIP].length);

            SimplePool.Despawn(gameObject);
        }

        public void OnSpawn()
        {
            // Must stay paired with the removal in OnDespawn, or a reused instance would receive
            // the event more than once.
            gameStateMachine.Reference.GetTransition<EndGameTransition>().OnStartTransitionEvent += OnEndGameTransitionStart;
        }

        private void OnEndGameTransitionStart()
        {
            Stop();
        }

        public void OnDespawn()
        {
            gameStateMachine.Reference.GetTransition<EndGameTransition>().OnStartTransitionEvent -= OnEndGameTransitionStart;
        }
    }
}
