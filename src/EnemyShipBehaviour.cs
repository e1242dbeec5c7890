/*
 * Chaser that moves along its own up axis every frame while turning to face the hero, so it homes
 * in on the hero. Speed comes from config and is switched by tutorial events, and a revive request
 * puts it a fixed distance below the hero. It stops moving for good once Rock triggers use up its
 * health.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class EnemyShipBehaviour : MonoBehaviour
{
  [SerializeField]
  private Transform heroTransform;
  [SerializeField]
  private GameObject tutorialTip;
  /// <summary>
  /// Cached Transform assigned in Awake; it hides the inherited property.
  /// </summary>
  private Transform transform;
  private const float REVIVE_DISTANCE = 15f;
  public float baseSpeed = 1.6f;
  private bool isAlive = true;
  private int healthCount = 10;
  private List<Subscription> subscriptionList = new List<Subscription>();

  /// <summary>
  /// Scaled by tile width, so a baseSpeed of 1.6 means 1.6 tiles per second of game time.
  /// </summary>
  private float speed
  {
    get
    {
      return GameController.tileSize * this.baseSpeed;
    }
  }

  private void Awake()
  {
    this.transform = base.transform;
    this.LoadConfigValues();
    this.subscriptionList.Add(EventAggregator.TutorialFinished.Subscribe(this.TutorialFinished));
    this.subscriptionList.Add(EventAggregator.PlayerReviveRequested.Subscribe(this.HandleReviveRequest));
    this.subscriptionList.Add(EventAggregator.TutorialFirstPartFinished.Subscribe(this.HandleTutorialFirstPartFinish));
    this.subscriptionList.Add(EventAggregator.TutorialTipRequested.Subscribe(this.HandleTutorialTipRequest));
  }

  private void LoadConfigValues()
  {
    this.baseSpeed = DataController.GetFloatValue("EnemyShipSpeed");
    this.healthCount = DataController.GetIntValue("EnemyShipHP");
  }

  /// <summary>
  /// Runs after Awake's config load, so during the tutorial BoatSpeedBase replaces EnemyShipSpeed.
  /// </summary>
  private void Start()
  {
    if (!GameController.isTutorial)
      return;
    this.baseSpeed = DataController.GetFloatValue("BoatSpeedBase");
  }

  private void Update()
  {
    if (!this.isAlive)
      return;
    // GameController.deltaTime is zero while time is frozen, so the ship holds still then.
    this.transform.position += this.transform.up * this.speed * GameController.deltaTime;
    // Minus 90 turns the sprite's up axis, not its right axis, toward the hero.
    float angle = Mathf.Atan2(this.heroTransform.position.y - this.transform.position.y, this.heroTransform.position.x - this.transform.position.x) * Mathf.Rad2Deg - 90f;
    // With the hero straight to the right, Atan2 gives 0 and the angle is -90, which turns up
    // toward +x.
    this.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
  }

  private void TutorialFinished()
  {
    this.baseSpeed = DataController.GetFloatValue("EnemyShipSpeed");
  }

  private void HandleTutorialFirstPartFinish()
  {
    this.baseSpeed = DataController.GetFloatValue("BoatSpeedDoubleTap");
    this.tutorialTip.SetActive(false);
  }

  private void HandleTutorialTipRequest(TutorialTips tutorialTipType)
  {
    this.tutorialTip.SetActive(tutorialTipType == TutorialTips.EnemyShip);
  }

  private void OnTriggerEnter2D(Collider2D collision)
  {
    if (!collision.CompareTag("Rock"))
      return;
    --this.healthCount;
    // With 10 health the tenth Rock hit stops it; a config value of 0 stops it on the first hit.
    if (this.healthCount > 0)
      return;
    this.isAlive = false;
  }

  private void HandleReviveRequest()
  {
    // Moves it 15 units below the hero on y; health and isAlive are left as they are.
    this.transform.position = this.heroTransform.position - new Vector3(0.0f, EnemyShipBehaviour.REVIVE_DISTANCE, 0.0f);
  }

  private void OnDestroy()
  {
    foreach (Subscription subscription in this.subscriptionList)
      subscription.Unsubscribe();
  }
}
