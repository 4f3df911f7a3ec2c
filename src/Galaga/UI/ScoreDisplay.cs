/*
 * Presents score events. The on-screen total counts up with a tween, and ship, group, wave and
 * milestone awards appear as floating or banner messages with their sounds. It also announces a
 * new highscore at most once per game, comparing against the best score read from the save data in
 * Awake. The handlers are attached in Awake and detached in OnDestroy, and the start-of-game
 * transition re-arms the highscore check.
 */
using DG.Tweening;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Gameplay.PlayerData;
using Pelsara.Galaga.Gameplay.Score;
using Pelsara.Galaga.UI.Gameplay;
using Pelsara.Galaga.UI.InGame;
using UnityEngine;
using UnityEngine.UI;
using Pelsara.Galaga.Gameplay.Ship.Player;
using Pelsara.Galaga.StateMachine.Game;
using Pelsara.Galaga.StateMachine.Play;

namespace Pelsara.Galaga.UI
{
  public class ScoreDisplay : MonoBehaviour
  {
    private const int SCORE_SCALE_DELAY_MILLISECONDS = 1000;

    private const string ENEMY_GROUP_CLEARED_KEY = "EnemyGroupClearedText";
    private const string WAVE_CLEARED_KEY = "WaveClearedText";
    private const string NEW_HIGHSCORE_KEY = "NewHighscoreText";

    private const float ADDITIONAL_TIME_ON_SCREEN_NEW_HIGHSCORE = 1f;

    [SerializeField]
    private Text ScoreLabel;

    [SerializeField]
    private Text ScoreValueLabel;

    [SerializeField]
    private AnimationCurve scoreScaleCurve;

    [SerializeField]
    private PlayerAbilityHUD playerAbilityHUD;

    [SerializeField]
    private Color waveScoreAddedColor;

    [SerializeField]
    private AudioContext waveClearedSound;

    [SerializeField]
    private Color scoreMilestoneColor;

    [SerializeField]
    private AudioContext scoreMilestoneSound;

    [SerializeField]
    private AudioContext newHighscoreSound;

    private readonly ServiceReference<ScoreController> scoreService = new ServiceReference<ScoreController>();
    private readonly ServiceReference<MessageDisplayController> messageDisplayService = new ServiceReference<MessageDisplayController>();
    private readonly ServiceReference<ILocalizationService> localizationService = new ServiceReference<ILocalizationService>();
    private readonly ServiceReference<IAudioService> audioService = new ServiceReference<IAudioService>();
    private readonly ServiceReference<IPlayerSaveDataService> playerSaveDataService = new ServiceReference<IPlayerSaveDataService>();
    private readonly ServiceReference<GameStateMachine> gameStateMachineService = new ServiceReference<GameStateMachine>();

    private int currentScore;

    /// <summary>
    /// Read once in Awake. Its Score is the stored best used by the highscore check and is not
    /// reloaded while this object lives.
    /// </summary>
    private Implementation.Social.FacebookUser playerData;

    /// <summary>
    /// Set by the start-game transition and cleared after the first announcement, which limits the
    /// highscore banner to one per game.
    /// </summary>
    private bool canBeatHighscore;

    private void Awake()
    {
      playerData = playerSaveDataService.Reference.GetPlayerSaveData().PlayerUserData;

      currentScore = 0;

      scoreService.Reference.OnScoreChangedEvent += OnScoreChanged;
      scoreService.Reference.OnShipScoreAddedEvent += OnShipScoreAdded;
      scoreService.Reference.OnGroupScoreAddedEvent += OnGroupScoreAdded;
      scoreService.Reference.OnWaveScoreAddedEvent += OnWaveScoreAdded;
      scoreService.Reference.OnScoreMilestoneReachedEvent += OnScoreMilestoneReached;
      gameStateMachineService.Reference.GetTransition<StartGameTransition>().OnStartTransitionEvent += OnStartGamePlay;
    }

    private void OnStartGamePlay()
    {
      canBeatHighscore = true;
    }

    private void OnDestroy()
    {
      scoreService.Reference.OnScoreChangedEvent -= OnScoreChanged;
      scoreService.Reference.OnShipScoreAddedEvent -= OnShipScoreAdded;
      scoreService.Reference.OnGroupScoreAddedEvent -= OnGroupScoreAdded;
      scoreService.Reference.OnWaveScoreAddedEvent -= OnWaveScoreAdded;
      scoreService.Reference.OnScoreMilestoneReachedEvent -= OnScoreMilestoneReached;
      gameStateMachineService.Reference.GetTransition<StartGameTransition>().OnStartTransitionEvent -= OnStartGamePlay;
    }

    private void OnGroupScoreAdded(int score, Vector3 position)
    {
      // After a 0.2 s delay, a two-line banner with the localized title and the points appears,
      // placed 20 units along forward from the group's position.
      Routine.WaitForSeconds(0.2f, () =>
      {
        messageDisplayService.Reference.Show(position + (Vector3.forward * 20), Vector3.one * 1.25f, MessageType.DoubleLine, 0, localizationService.Reference.GetString(ENEMY_GROUP_CLEARED_KEY), score.ToString());
      });
    }

    private void OnWaveScoreAdded(int score, Vector3 position)
    {
      audioService.Reference.PlaySound(waveClearedSound, 0);
      Routine.WaitForSeconds(0.2f, () =>
      {
        var message = messageDisplayService.Reference.Show(position + (Vector3.forward * 20), Vector3.one * 1.25f, MessageType.DoubleLine, 0, localizationService.Reference.GetString(WAVE_CLEARED_KEY), score.ToString());
        // The title line takes the wave color while the points line stays white.
        message.ChangeColor(waveScoreAddedColor);
        message.ChangeColorSecondLine(Color.white);
      });
    }

    private void OnScoreMilestoneReached(Data.ScoreMilestoneConfigEntry entry)
    {
      audioService.Reference.PlaySound(scoreMilestoneSound, 0);

      string reachedNumberMessage = localizationService.Reference.GetString("ScoreMilestoneReached");
      // The localized text is expected to contain a {0} placeholder, which receives the
      // milestone's shownAtScore.
      reachedNumberMessage = string.Format(reachedNumberMessage, entry.shownAtScore.ToString());

      var message = messageDisplayService.Reference.Show(Vector3.zero, Vector3.one, MessageType.BigDoubleLineMessage, 1, reachedNumberMessage, localizationService.Reference.GetString(entry.localizedKey));
      message.ChangeColor(scoreMilestoneColor);
      message.ChangeColorSecondLine(Color.white);
    }

    private void OnShipScoreAdded(int score, Vector3 position)
    {
      messageDisplayService.Reference.Show(position, Vector3.one, MessageType.Points, 0, score.ToString());
    }

    private void OnScoreChanged(int score)
    {
      // Killing the running tween first makes the count restart from the value currently shown. If
      // the label reads 120 mid-count and the score becomes 300, it counts from 120 to 300 over
      // 0.5 s.
      DOTween.Kill(this);
      DOTween.Kill(ScoreValueLabel.transform);

      DOTween.To(() => currentScore, x => currentScore = x, score, 0.5f)
        .SetTarget(this).OnUpdate(UpdateScore);

      // A stored best of zero never triggers the banner, and the new score must strictly exceed
      // the best. With a best of 5000, a score of 5000 does nothing and 5010 announces.
      if (canBeatHighscore && playerData.Score > 0 &&  score > playerData.Score)
      {
        canBeatHighscore = false;
        messageDisplayService.Reference.Show(MessageType.StraightMessage, ADDITIONAL_TIME_ON_SCREEN_NEW_HIGHSCORE, localizationService.Reference.GetString(NEW_HIGHSCORE_KEY));
        audioService.Reference.PlaySound(newHighscoreSound, 0);
      }
    }

    private void UpdateScore()
    {
      ScoreValueLabel.text = string.Format("{0}", currentScore);
    }
  }
}
