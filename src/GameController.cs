/*
 * Scene bootstrap and round state machine. Awake loads saved data, initializes the service
 * controllers, measures tile and coast size from sprite bounds, and starts with game time frozen.
 * A static coefficient scales Time.deltaTime into deltaTime, so setting it to zero stops
 * everything that moves by it. Events drive the round: start, revive and tutorial end unfreeze;
 * death and the tutorial's second part freeze; restart reloads MainScene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour
{
  /// <summary>
  /// 1 while running, 0 while frozen; static, so it survives a scene reload until the next Awake
  /// freezes it again.
  /// </summary>
  private static float timeCoeff = 1f;
  [SerializeField]
  private SpriteRenderer tileRenderer;
  [SerializeField]
  private SpriteRenderer coastRenderer;
  private static float _tileSize;
  private static float _coastSize;
  private List<Subscription> subscriptionList = new List<Subscription>();
  private GameTryData tryData = new GameTryData();

  public static float deltaTime
  {
    get
    {
      return Time.deltaTime * GameController.timeCoeff;
    }
  }

  public static float tileSize
  {
    get
    {
      return GameController._tileSize;
    }
  }

  public static float coastSize
  {
    get
    {
      return GameController._coastSize;
    }
  }

  public static int roundScore { get; private set; }

  public static bool isGameplaying { get; private set; }

  public static bool isTutorial { get; private set; }

  private void Awake()
  {
    Application.targetFrameRate = 60;
    // Loads data before the services start and before GetTutorialStatus is read below.
    DataController.RetrieveData();
    AdsController.Initialize();
    FirebaseController.Initialize();
    FacebookController.Initialize();
    this.tryData.Subscribe();
    // Tile width feeds movement speeds elsewhere; EnemyShipBehaviour multiplies its baseSpeed by
    // it.
    GameController._tileSize = this.tileRenderer.bounds.size.x;
    GameController._coastSize = this.coastRenderer.bounds.size.y;
    GameController.isGameplaying = false;
    GameController.isTutorial = !DataController.GetTutorialStatus();
    this.subscriptionList.Add(EventAggregator.PlayerHasDied.Subscribe(this.HandlePlayerDeath));
    this.subscriptionList.Add(EventAggregator.GameplayRequested.Subscribe(this.StartRound));
    this.subscriptionList.Add(EventAggregator.GameplayRestartRequested.Subscribe(this.RestartGamemplay));
    this.subscriptionList.Add(EventAggregator.ScoreUpdated.Subscribe(this.ScoreUpdated));
    this.subscriptionList.Add(EventAggregator.GamePauseRequested.Subscribe(this.HandlePauseRequest));
    this.subscriptionList.Add(EventAggregator.PlayerReviveRequested.Subscribe(this.HandlePlayerRevive));
    this.subscriptionList.Add(EventAggregator.TutorialFinished.Subscribe(this.TutorialFinished));
    this.subscriptionList.Add(EventAggregator.TutorialSecondPartStarted.Subscribe(this.FreezeTime));
    this.FreezeTime();
  }

  private void StartRound()
  {
    // During the tutorial isGameplaying stays false until TutorialFinished sets it, so the try
    // timer in Update does not run.
    if (DataController.GetTutorialStatus())
      GameController.isGameplaying = true;
    AdsController.isAdsReviveUsed = false;
    AnalyticsController.SessionPlayed();
    GameController.roundScore = 0;
    this.UnfreezeTime();
    AnalyticsController.CheckDaysInGame();
  }

  private void HandlePlayerDeath()
  {
    GameController.isGameplaying = false;
    // Saved only if the round score reaches the stored best.
    DataController.UpdateScore(GameController.roundScore);
    this.FreezeTime();
  }

  private void ScoreUpdated(int value)
  {
    GameController.roundScore = value;
  }

  private void FreezeTime()
  {
    GameController.timeCoeff = 0.0f;
  }

  private void UnfreezeTime()
  {
    GameController.timeCoeff = 1f;
  }

  private void HandlePauseRequest(bool pause)
  {
    if (pause)
      this.FreezeTime();
    else
      this.UnfreezeTime();
  }

  private void RestartGamemplay()
  {
    GameController.isGameplaying = false;
    AnalyticsController.SendFirebaseGameTryFinished(this.tryData);
    EventAggregator.LeaderboardScoreUpdated.Publish(GameController.roundScore);
    AdsController.ShowInterstetial();
    // Loading the scene destroys this object, whose OnDestroy removes its handlers; the new
    // instance builds a fresh GameTryData.
    SceneManager.LoadScene("MainScene");
  }

  private void Update()
  {
    if (GameController.isTutorial || !GameController.isGameplaying)
      return;
    // Counts game-scaled seconds, so frozen time adds nothing.
    this.tryData.TimerUpdate();
  }

  private void OnApplicationPause(bool pause)
  {
    // Only the app going to background mid-round publishes a pause; HandlePauseRequest then
    // freezes time.
    if (!GameController.isGameplaying || !pause)
      return;
    EventAggregator.GamePauseRequested.Publish(true);
  }

  private void HandlePlayerRevive()
  {
    GameController.isGameplaying = true;
    this.UnfreezeTime();
  }

  private void TutorialFinished()
  {
    GameController.isTutorial = false;
    GameController.isGameplaying = true;
    this.UnfreezeTime();
    DataController.SetTutorialStatus(true);
  }

  private void OnDestroy()
  {
    foreach (Subscription subscription in this.subscriptionList)
      subscription.Unsubscribe();
    this.tryData.Unsubscribe();
  }
}
