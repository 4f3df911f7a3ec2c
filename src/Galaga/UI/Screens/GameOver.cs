/*
 * Runs the game-over presentation as chained coroutines. Show caches the save data, subscribes to
 * score submission and starts the score animation. That animation counts the score up in unscaled
 * time and then branches either to a one-time continue offer or to the end-of-game sequence. In
 * the continue offer the player can pay coins or watch a rewarded video, and either choice removes
 * the offer's listeners and runs a 3-2-1 countdown before the continue transition. Ending the
 * game, by button or back key, starts the menu sequence, which banks the round's coins and warp
 * capsules, saves them and then enables the menu, highscore and share buttons. Hide unsubscribes
 * and removes every button listener.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Pelsara.Galaga.Extensions;
using DG.Tweening;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Routines;
using Pelsara.Framework.Time;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.Effect;
using Pelsara.Galaga.Gameplay.PlayerData;
using Pelsara.Galaga.Gameplay.Score;
using Pelsara.Galaga.Metagame.Currency;
using Pelsara.Galaga.StateMachine.Game;
using Pelsara.Galaga.UI.Screens.Highscore;
using Pelsara.Galaga.UI.Screens.Missions;
using UnityEngine;
using UnityEngine.UI;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Implementation.Ads;
using Pelsara.Implementation.Achievements;
using Pelsara.Implementation.GameActivities;
using Pelsara.Implementation.GameAnalytic;
using Pelsara.SharePlugin;
using UnityEngine.SocialPlatforms;

namespace Pelsara.Galaga.UI.Screens
{
    public class GameOver : UIBaseScreen
    {
        /// <summary>
        /// UnityEngine.Random.Range with int arguments excludes the upper bound, so these two
        /// values give a count of 3 or 4 plays.
        /// </summary>
        private const int MINIMUM_REWARD_VIDEO_CHANCE = 3;
        private const int MAXIMUM_REWARD_VIDEO_CHANCE = 5;

        /// <summary>
        /// PlayerPrefs key under which the plays-until-video count persists between sessions.
        /// </summary>
        const string CONTINUE_REWARD_VIDEO_COUNT = "CONTINUE_REWARD_VIDEO_COUNT";

        #region Constants
        /// <summary>
        /// Both durations are in real seconds, because the tweens and waits ignore Time.timeScale.
        /// </summary>
        const float SCORE_COUNT_DURATION = 0.5f;
        const float SCORE_EFFECT_DURATION = 0.5f;

        /// <summary>
        /// Clip names passed to animation.Play, and each step waits for its clip to finish before
        /// the next one starts.
        /// </summary>
        const string YOUR_SCORE_ANIMATION = "GameOverYourScore";
        const string PERSONAL_BEST_ANIMATION = "GameOverPersonalBest";
        const string MENU_BUTTONS_ANIMATION = "GameOverMenuButtons";
        const string ENDGAME_BUTTON_ANIMATION = "GameOverEndGameButton";
        const string CONTINUE_BUTTONS_ANIMATION = "GameOverContinueButtons";
        const string COINS_COLLECTED_ANIMATION = "GameOverCoinsCollected";
        const string NEW_HIGHSCORE_ANIMATION = "GameOverNewHighscore";
        const string CONTINUE_COUNTDOWN_ANIMATION = "GameOverContinueCountdown";
        const string CONTINUE_DAILYMISSION_ANIMATION = "GameOverContinueDailyMission";
        #endregion

        #region Fields
        [SerializeField] Button menuButton;
        [SerializeField] Button highscoresButton;
        [SerializeField] Button shareButton;
        [SerializeField] Button endGameButton;
        [SerializeField] Button continueCoinsButton;
        [SerializeField] Button continueVideoButton;
        
        [SerializeField] Text coinsText;
        [SerializeField] Text scoreText;
        [SerializeField] Text personalBestText;
        [SerializeField] Text countdownText;
        
        [SerializeField] MenuCurrencyDisplay menuCoinDisplay;
        [SerializeField] Animation animation;

        [SerializeField] ParticleController scoreEffectController;
        [SerializeField] ParticleController coinEffectController;

        [SerializeField] AudioContext[] swooshSounds;
        [SerializeField] AudioContext scoreCountSound;
        [SerializeField] AudioContext scoreCountSoundFinal;
        [SerializeField] AudioContext coinCountSound;
        [SerializeField] AudioContext coinCountSoundFinal;
        [SerializeField] AudioContext continueSound;
        [SerializeField] AudioContext gameOverSound;
        [SerializeField] AudioContext newHighscoreSound;
        [SerializeField] Text continueCoinsCostText;
        [SerializeField] ExtraOptionsGameOver extraOptionsGameOver;

        /// <summary>
        /// Per-round currency totals that the menu sequence adds to the saved wallet.
        /// </summary>
        ServiceReference<InGameCoinsController> coinController;
        ServiceReference<InGameWarpCapsulesController> warpCapsulesController;
        
        ServiceReference<IPlayerSaveDataService> playerDataService;
        ServiceReference<RewardedVideoAdProvider> supersonicService;
        ServiceReference<GameStateMachine> gameStateMachine;
        ServiceReference<GameplayController> gameplayController;
        ServiceReference<UIManager> uiManagerService;
        ServiceReference<ITimeScaleController> timeScaleService;
        ServiceReference<ScoreController> scoreController;
        ServiceReference<ISharePlugin> shareService;
        /// <summary>
        /// Both this reference and configurationService are read for ContinueCost: this one for the
        /// label and the other for the balance check and the charge.
        /// </summary>
        ServiceReference<ConfigService> configService;
        ServiceReference<GalagaDeltaDnaGameAnalytic> gameAnalyticsService;
        ServiceReference<AchievementsController> achievementsService;
        ServiceReference<ConfigService> configurationService;
        ServiceReference<InterstitialAdProvider> interstitialAdProvider;

        /// <summary>
        /// Cached in Show and used by the continue and menu sequences to read and change the
        /// wallet.
        /// </summary>
        PlayerSaveData playerSavedData;

        [SerializeField] Pelsara.Galaga.UI.Screens.Missions.MissionProgressDisplay missionProgressDisplay;

        Routine nativeShareRoutine;
        Routine showScoreAnimationRoutine;
        /// <summary>
        /// Kept so they can be stopped before a sequence is started again.
        /// </summary>
        Routine ShowContinueButtonsRoutine;
        Routine ShowMenuButtonsRoutine;
        Routine showContinueCountdownRoutine;

        /// <summary>
        /// Tween targets that UpdateScore and UpdateCoins copy into the labels on each tween
        /// update.
        /// </summary>
        int currentScore;
        int currentCoins;

        int continueRewardVideoCount
        {
            // While the key is missing, each read returns a new random 3 or 4, and the value only
            // persists once the setter runs.
            get { return PlayerPrefs.GetInt(CONTINUE_REWARD_VIDEO_COUNT, GetNewPlaysUntilVideoIsAvailable()); }
            set { PlayerPrefs.SetInt(CONTINUE_REWARD_VIDEO_COUNT, value); }
        }

        private int GetNewPlaysUntilVideoIsAvailable()
        {
            return UnityEngine.Random.Range(MINIMUM_REWARD_VIDEO_CHANCE, MAXIMUM_REWARD_VIDEO_CHANCE);
        }

        #endregion

        #region Public
        /// <summary>
        /// Stops the score, continue and menu sequences so reopening the screen does not run two at
        /// once, and it leaves the countdown running.
        /// </summary>
        void ResetAnimationRoutines()
        {
            if (showScoreAnimationRoutine != null) showScoreAnimationRoutine.Stop();
            if (ShowContinueButtonsRoutine != null) ShowContinueButtonsRoutine.Stop();
            if (ShowMenuButtonsRoutine != null) ShowMenuButtonsRoutine.Stop();
        }

        public override void Show()
        {
            base.Show();
            missionProgressDisplay.ShowMissionProgress();
            playerSavedData = playerDataService.Reference.GetPlayerSaveData();

            // Subscribed on every Show and removed in Hide, and this pairing keeps the handler
            // from being attached twice.
            scoreController.Reference.OnScoreSubmittedEvent += OnSubmittedScore;
            ResetAnimationRoutines();
            showScoreAnimationRoutine = Routine.Start(ShowScoreAnimationEnumerator());
            PlayRandomSwooshSound();
        }

        IEnumerator ShowScoreAnimationEnumerator()
        {
            scoreEffectController.Stop();
            currentScore = 0;
            scoreText.text = "0";
            personalBestText.text = scoreController.Reference.GetPersonalBest().ToString();

            menuCoinDisplay.ChangeVisibility(MenuCurrencyDisplay.VisibilityType.Hidden);
            
            audioService.Reference.PlaySound(scoreCountSound);
            yield return StartCoroutine(animation.Play(YOUR_SCORE_ANIMATION, false, null));
            
            // Tweens currentScore from 0 to the final score over 0.5 s, and SetUpdate(true) makes
            // it run on unscaled time, like the WaitForRealSeconds waits.
            DOTween.To(() => { return currentScore; }, x => { currentScore = x; }, scoreController.Reference.Score,
                       SCORE_COUNT_DURATION).OnUpdate(UpdateScore).SetUpdate(true);
            // Waiting for the same duration lets the final sound and particles start as the count
            // reaches its end.
            yield return new WaitForRealSeconds(SCORE_COUNT_DURATION);
            audioService.Reference.PlaySound(scoreCountSoundFinal);
            scoreEffectController.PlayUnscaled();
            
            yield return new WaitForRealSeconds(SCORE_EFFECT_DURATION);
            PlayRandomSwooshSound();
            yield return StartCoroutine(animation.Play(PERSONAL_BEST_ANIMATION, false, null));

            if (scoreController.Reference.GotHighscore())
            {
                audioService.Reference.PlaySound(newHighscoreSound);
                yield return StartCoroutine(animation.Play(NEW_HIGHSCORE_ANIMATION, false, null));
            }
            
            if (this.gameplayController.Reference.CanRevive)
            {
                // Clearing CanRevive before the offer appears means the next game over, unless
                // CanRevive is set again, goes straight to the menu sequence.
                this.gameplayController.Reference.CanRevive = false;
                ShowContinueButtonsRoutine = Routine.Start(ShowContinueButtonsEnumerator());
            }
            else
            {
                ShowMenuButtonsRoutine = Routine.Start(ShowMenuButtonsEnumerator());
            }
        }

        IEnumerator ShowContinueButtonsEnumerator()
        {
            PlayRandomSwooshSound();
            yield return StartCoroutine(animation.Play(CONTINUE_DAILYMISSION_ANIMATION, false, null));
            
            PlayRandomSwooshSound();
            continueCoinsCostText.text = configService.Reference.Config.ContinueCost.ToString();
            yield return StartCoroutine(animation.Play(ENDGAME_BUTTON_ANIMATION, false, null));
            // This call also decrements the persistent counter, so each shown continue offer
            // counts as one play toward the video.
            continueVideoButton.gameObject.SetActive(IsContinueRewardVideoAvailable());
            
            // The pay button is interactable only if the balance covers the cost when the offer
            // appears.
            if (playerSavedData.Coins.HasAmount(configurationService.Reference.Config.ContinueCost))
            {
                continueCoinsButton.SetInteractableIncludingChildren(true);
            }
            else
            {
                continueCoinsButton.SetInteractableIncludingChildren(false);
            }
            
            PlayRandomSwooshSound();
            yield return StartCoroutine(animation.Play(CONTINUE_BUTTONS_ANIMATION, false, null));
            
            menuCoinDisplay.ChangeVisibility(MenuCurrencyDisplay.VisibilityType.VisibleNoCoinButton);
            
            // Listeners are added only after the animations finish, so the buttons cannot be
            // pressed mid-animation; the first choice taken, or Hide, removes them.
            endGameButton.onClick.AddListener(OnClickEndGameButton);
            continueCoinsButton.onClick.AddListener(OnClickContinue);
            continueVideoButton.onClick.AddListener(OnClickContinueVideoButton);
            
            // With the stack cleared and back allowed, the back key acts as the end-game button.
            uiManagerService.Reference.ClearScreenStack();
            uiManagerService.Reference.AllowBackButton();
            uiManagerService.Reference.SetOnBackButtonPressed(OnClickEndGameButton);
            audioService.Reference.PlaySound(continueSound);
        }

        IEnumerator ShowMenuButtonsEnumerator()
        {
            // Runs the end-game transition first, then adds the round's coins and warp capsules to
            // the save and writes it before any animation, so the totals are stored even if this
            // routine is stopped later.
            gameStateMachine.Reference.DoTransition<EndGameTransition>();

            currentCoins = 0;
            coinsText.text = "0";
            coinEffectController.Stop();

            playerSavedData.Coins.AddAmount(coinController.Reference.Currency.Amount);
            playerSavedData.WarpCapsules.AddAmount(warpCapsulesController.Reference.Currency.Amount);
            playerDataService.Reference.Save();
           PlayRandomSwooshSound();
            audioService.Reference.PlaySound(coinCountSound);
            yield return StartCoroutine(animation.Play(COINS_COLLECTED_ANIMATION, false, null));

            // The counter shows only the coins collected this round, not the new wallet total.
            DOTween.To(() => { return currentCoins; }, x => { currentCoins = x; }, coinController.Reference.Currency.Amount,
                        SCORE_COUNT_DURATION).OnUpdate(UpdateCoins).SetUpdate(true);
            
            yield return new WaitForRealSeconds(SCORE_COUNT_DURATION);
            
            audioService.Reference.PlaySound(coinCountSoundFinal);
            coinEffectController.PlayUnscaled();
            PlayRandomSwooshSound();
            yield return StartCoroutine(animation.Play(MENU_BUTTONS_ANIMATION, false, null));
            PlayRandomSwooshSound();
            extraOptionsGameOver.Show();
            // As in the continue offer, listeners are attached only after the button animation has
            // finished.
            menuButton.onClick.AddListener(OnClickMenu);
            highscoresButton.onClick.AddListener(OnClickHighscores);
            shareButton.onClick.AddListener(OnClickNativeShare);
            uiManagerService.Reference.SetOnBackButtonPressed(OnClickMenu);
            uiManagerService.Reference.AllowBackButton();
            audioService.Reference.PlaySound(gameOverSound);
        }

        bool IsContinueRewardVideoAvailable()
        {
            // The decrement reads and writes PlayerPrefs, so on the first run the random default
            // minus one is stored.
            continueRewardVideoCount--;
            
            // With counter 3, the calls give 2, 1 and then 0, and at that third offer a video
            // shows if an ad is ready, after which the counter resets to 3 or 4. If no ad is
            // ready, the counter keeps going below zero and the video appears at the next offer
            // that has one ready.
            if (continueRewardVideoCount <= 0 && supersonicService.Reference.CanDisplayRewardedVideo())
            {
                continueRewardVideoCount = GetNewPlaysUntilVideoIsAvailable();
                achievementsService.Reference.VideoToRespawnOptionDisplayed();
                return true;
            }
            return false;
        }

        void UpdateScore()
        {
            // OnUpdate callback that copies the tweened value into the label on every tween step.
            scoreText.text = string.Format("{0}", currentScore);
        }

        void UpdateCoins()
        {
            coinsText.text = string.Format("{0}", currentCoins);
        }

        /// <summary>
        /// Shared by the end-game button and the back button; it ends the continue offer, restarts
        /// the menu sequence and blocks back until that sequence allows it again.
        /// </summary>
        void OnClickEndGameButton()
        {
            gameplayController.Reference.CanRevive = false;
            if (ShowMenuButtonsRoutine != null) ShowMenuButtonsRoutine.Stop();
            EndContinueOffer();
            uiManagerService.Reference.ClearOnBackButtonPressedEvent();
            uiManagerService.Reference.BlockBackButton();
            ShowMenuButtonsRoutine = Routine.Start(ShowMenuButtonsEnumerator());
        }

        /// <summary>
        /// The first choice taken, ending the game or continuing it, takes the three buttons'
        /// listeners away, so no second press pays or ends the game again.
        /// </summary>
        void EndContinueOffer()
        {
            endGameButton.onClick.RemoveAllListeners();
            continueCoinsButton.onClick.RemoveAllListeners();
            continueVideoButton.onClick.RemoveAllListeners();
        }

        void OnClickNativeShare()
        {
            string screenshotPath = Path.Combine (Application.streamingAssetsPath,"GalagaWarsShare.jpg");
            string subject = localizationService.Reference.GetString("ShareSubjectTitle");
            
            string message = localizationService.Reference.GetString("ShareMessage");
            // The localized message is a format string, and currentScore, the tweened value that
            // ends at the final score, fills its first slot.
            message = string.Format(message, currentScore);

            shareService.Reference.Share(message, subject, screenshotPath);
            achievementsService.Reference.OnNativeScoreShared();
        }

        void OnClickContinueVideoButton()
        {
            // Back stays blocked while the video is open, and the close callback allows it again
            // whatever the outcome.
            uiManagerService.Reference.BlockBackButton();
            supersonicService.Reference.ShowRewardedVideo(OnCloseRewardedVideo);
        }

        void OnCloseRewardedVideo(bool earnedReward)
        {
            uiManagerService.Reference.AllowBackButton();
            // Without a reward, the offer stays on screen with its listeners still attached, so
            // the player can still pay or end the game.
            if (earnedReward)
            {
                achievementsService.Reference.WatchedAdToRespawn();
                ContinueGame();
            }
        }

        void OnClickContinue()
        {
            // The coins are removed and the save is written before continuing, and it relies on
            // the balance check made when the offer appeared.
            playerSavedData.Coins.RemoveAmount(configurationService.Reference.Config.ContinueCost);
            achievementsService.Reference.PaidToRespawn();
            playerDataService.Reference.Save();
            ContinueGame();
        } 

        /// <summary>
        /// Ends the continue offer, and any running countdown is stopped first so a double trigger
        /// cannot start two continue transitions.
        /// </summary>
        void ContinueGame()
        {
            EndContinueOffer();
            if (showContinueCountdownRoutine != null)
            {
                showContinueCountdownRoutine.Stop();
            }
            showContinueCountdownRoutine = Routine.Start(ContinueCountdownEnumerator());
        }

        IEnumerator ContinueCountdownEnumerator()
        {
            uiManagerService.Reference.ClearOnBackButtonPressedEvent();
            uiManagerService.Reference.BlockBackButton();
            // The back key and the coin display are taken away before the countdown so nothing can
            // interrupt the continue.
            uiManagerService.Reference.HideScreen(menuCoinDisplay);

            // The same clip plays three times, once each for "3", "2" and "1", and then the screen
            // is hidden by name and the continue transition runs.
            countdownText.text = "3";
            PlayRandomSwooshSound();
            yield return StartCoroutine(animation.Play(CONTINUE_COUNTDOWN_ANIMATION, false, null));
            
            countdownText.text = "2";
            PlayRandomSwooshSound();
            yield return StartCoroutine(animation.Play(CONTINUE_COUNTDOWN_ANIMATION, false, null));

            countdownText.text = "1";
            PlayRandomSwooshSound();
            yield return StartCoroutine(animation.Play(CONTINUE_COUNTDOWN_ANIMATION, false, null));

            uiManagerService.Reference.HideScreen("GameOverScreen");
            gameStateMachine.Reference.DoTransition<ContinueGameTransition>();
        }

        private void OnSubmittedScore(bool success)
        {
            // A failed submission is only logged and does not change the screen flow.
            if (!success) Debug.LogWarning("Did not submit score succesfully");
        }

        #endregion

        #region MonoBehaviours
        public override void Hide(bool dispatchEvents = true)
        {
            base.Hide(dispatchEvents);
            // Removes every listener, including the continue-offer listeners, so a hidden screen
            // reacts to no press.
            scoreController.Reference.OnScoreSubmittedEvent -= OnSubmittedScore;
            //remove listeners
            menuButton.onClick.RemoveAllListeners();
            highscoresButton.onClick.RemoveAllListeners();
            shareButton.onClick.RemoveAllListeners();
            endGameButton.onClick.RemoveAllListeners();
            continueCoinsButton.onClick.RemoveAllListeners();
            continueVideoButton.onClick.RemoveAllListeners();
        }

        void OnClickHighscores()
        {
            // OnCloseHighscores is passed as the close callback, and the stack is reset to Menu so
            // leaving the highscores screen goes to the menu.
            HighscoresScreen.Show(OnCloseHighscores);
            uiManagerService.Reference.ChangeScreenTo("Highscores");
            uiManagerService.Reference.ClearScreenStack();
            uiManagerService.Reference.AddScreenToStack("Menu");
            uiManagerService.Reference.ClearOnBackButtonPressedEvent();
            gameAnalyticsService.Reference.RecordUIEvent("scoreScreenJighscore", "click", "button");
        }

        void OnCloseHighscores()
        {
            // Closing highscores resets the game and resumes the time scale, as TransitionTo does
            // for the menu.
            gameStateMachine.Reference.DoTransition<ResetGameTransition>();
            timeScaleService.Reference.ResumeGame();
        }

        public void OnClickMenu()
        {
            gameAnalyticsService.Reference.RecordUIEvent("scoreScreenHome", "button", "button");
            TransitionTo("Menu");
        }

        public void TransitionTo(string targetScreen)
        {
            uiManagerService.Reference.ClearOnBackButtonPressedEvent();
            // A new highscore calls ResetAdShowTime before the interstitial check runs.
            if (scoreController.Reference.GotHighscore())
            {
                interstitialAdProvider.Reference.ResetAdShowTime();
            }

            if (interstitialAdProvider.Reference.CanDisplayInterstitial())
            {
                interstitialAdProvider.Reference.ShowInterstitial();
            }
            // The time scale is resumed and the game reset before the screen changes.
            timeScaleService.Reference.ResumeGame();
            gameStateMachine.Reference.DoTransition<ResetGameTransition>();
            uiManagerService.Reference.ChangeScreenTo(targetScreen);
        }
        #endregion MonoBehaviours

        void PlayRandomSwooshSound()
        {
            // Range with int arguments excludes the upper bound, so any index from 0 to Length-1
            // can be picked, and the array needs at least one entry.
            audioService.Reference.PlaySound(swooshSounds[UnityEngine.Random.Range(0, swooshSounds.Length)]);
        }
    }
}
