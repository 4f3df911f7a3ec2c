/*
 * Switches between menu and game music, and plays a stage-transition sound, in response to game
 * and play state machine transitions and to player death and revival events. Handlers are
 * subscribed in Awake and removed in OnDestroy. Each music start stops both tracked players before
 * keeping the player that PlaySound returns, so menu and game music are not left playing together
 * through these paths.
 */
using DG.Tweening;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.Ship.Player;
using Pelsara.Galaga.StateMachine.Game;
using Pelsara.Galaga.StateMachine.Play;
using UnityEngine;
using UnityEngine.Audio;

namespace Pelsara.Galaga.Audio
{
    public class StageAudio : MonoBehaviour
    {
        #region Constant
        /// <summary>
        /// Delay given to PlaySound when menu music starts after a reset; game music starts with a
        /// delay of 0.
        /// </summary>
        private const double MENU_MUSIC_DELAY = 1.5;
        #endregion


        #region Serialized Fields
        [SerializeField]
        private AudioContext stageTransitionAudio;
        [SerializeField]
        private AudioContext gameMusic;
        [SerializeField]
        private AudioContext menuMusic;
        [SerializeField]
        private AudioMixer masterMixer;
        #endregion
        #region Fields
        private AudioPlayer gameMusicPlayer;
        private AudioPlayer menuMusicPlayer;
        private ServiceReference<GameStateMachine> gameStateMachine;
        private ServiceReference<GameplayController> gameplayController;
        private ServiceReference<IAudioService> audioService;
        #endregion
        #region Methods
        #region UnityMethods
        /// <summary>
        /// Game music starts when a game starts and when the player revives, and it stops on death.
        /// Menu music starts when a reset finishes.
        /// </summary>
        private void Awake()
        {
            gameplayController.Reference.PlayStateMachine.GetTransition<ToHyperspacePlayTransition>().OnStartTransitionEvent += ToHyperspaceTransition;

            gameStateMachine.Reference.GetTransition<ResetGameTransition>().OnEndTransitionEvent += PlayMenuMusic;
            gameStateMachine.Reference.GetTransition<StartGameTransition>().OnStartTransitionEvent += PlayGameMusic;

            gameplayController.Reference.Player.OnPlayerRevivedEvent += PlayGameMusic;
            gameplayController.Reference.Player.OnPlayerDiedEvent += StopGameMusic;
        }
        #endregion
        /// <summary>
        /// Removes exactly the handlers added in Awake, so the transitions and player events stop
        /// calling into a destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            gameplayController.Reference.PlayStateMachine.GetTransition<ToHyperspacePlayTransition>().OnStartTransitionEvent -= ToHyperspaceTransition;

            gameStateMachine.Reference.GetTransition<ResetGameTransition>().OnEndTransitionEvent -= PlayMenuMusic;
            gameStateMachine.Reference.GetTransition<StartGameTransition>().OnStartTransitionEvent -= PlayGameMusic;

            gameplayController.Reference.Player.OnPlayerRevivedEvent -= PlayGameMusic;
            gameplayController.Reference.Player.OnPlayerDiedEvent -= StopGameMusic;
        }
        public void PlayMenuMusic()
        {
            // Also stopping game music means a reset that ends mid-game leaves only menu music
            // playing.
            StopGameMusic();
            StopMenuMusic();
            menuMusicPlayer = audioService.Reference.PlaySound(menuMusic, MENU_MUSIC_DELAY);
        }

        /// <summary>
        /// Handles both game start and player revival, so a revive stops the old player and starts
        /// a new PlaySound.
        /// </summary>
        private void PlayGameMusic()
        {
            StopGameMusic();
            StopMenuMusic();
            gameMusicPlayer = audioService.Reference.PlaySound(gameMusic, 0d);
        }

        private void StopGameMusic()
        {
            // The null check covers a death or reset that comes before any game music has played.
            if (gameMusicPlayer != null)
            {
                gameMusicPlayer.Stop();
            }
        }

        private void StopMenuMusic()
        {
            if (menuMusicPlayer != null)
            {
                menuMusicPlayer.Stop();
            }
        }

        private void ToHyperspaceTransition()
        {
            // The returned player is not kept, so neither music stop method can stop this sound.
            audioService.Reference.PlaySound(stageTransitionAudio, 0d);
        }

        #endregion
    }
}
