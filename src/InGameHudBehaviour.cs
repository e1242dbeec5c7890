/*
 * Gameplay HUD driven by events: thirst values fill the thirst bar, score updates set the score
 * label, a new game resets the label to 0, and tutorial tip events show or hide the thirst tip.
 * Each frame the thirst icon shakes harder as the bar empties, and the pause button publishes a
 * pause request.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

public class InGameHudBehaviour : MenuBehaviour
{
    #region Variables
    #region SerializeFields
    [SerializeField] private Image thirstBar;
    [SerializeField] private RectTransform thirstIcon;
    [SerializeField] private TextMeshProUGUI scoreText;
    [SerializeField] private Button pauseBtn;
    [SerializeField] private GameObject tipObject;
    #endregion

    private Vector2 thirstIconInitialPosition;

    private const float SHAKE_COEFF = 10;
    private const float THIRST_START_SHAKE = 0.2f;
    private List<Subscription> subscriptionList = new List<Subscription>();
    #endregion

    #region BuiltInMethods
    void Awake()
    {
        subscriptionList.Add(EventAggregator.PlayerThirstChanged.Subscribe(ThirstChanged));
        subscriptionList.Add(EventAggregator.ScoreUpdated.Subscribe(ScoreUpdated));
        subscriptionList.Add(EventAggregator.GameplayRequested.Subscribe(() => ScoreUpdated(0)));
        subscriptionList.Add(EventAggregator.TutorialTipRequested.Subscribe(HandleTutorialTipRequest));
        subscriptionList.Add(EventAggregator.TutorialFinished.Subscribe(HandleTutorialFinish));

        pauseBtn.onClick.AddListener(PauseBtnPressed);

        // Captured once so each frame's shake offset is applied to the resting position rather
        // than added to the previous offset.
        thirstIconInitialPosition = thirstIcon.anchoredPosition;
    }

    private void Update()
    {
        ThirstShakeUpdate();
    }

    void OnDestroy()
    {
        foreach (var eventSubscription in subscriptionList)
        {
            eventSubscription.Unsubscribe();
        }
    }
    #endregion

    #region EventHandling
    private void ThirstChanged(float thirstValue)
    {
        thirstBar.fillAmount = thirstValue;
    }

    private void ThirstShakeUpdate()
    {
        // Shake strength is 0 while fill is at or above 0.2 and rises linearly to 1 at empty: fill
        // 0.1 gives (0.2 - 0.1) * 5 = 0.5, so the icon moves up to 5 units from rest.
        float thirstValue = Mathf.Max(0, THIRST_START_SHAKE - thirstBar.fillAmount) * 5;

        thirstIcon.anchoredPosition = thirstIconInitialPosition + Random.insideUnitCircle * SHAKE_COEFF * thirstValue;
    }

    private void ScoreUpdated(int value)
    {
        scoreText.text = value.ToString();
    }

    private void PauseBtnPressed()
    {
        EventAggregator.GamePauseRequested.Publish(true);
    }

    private void HandleTutorialTipRequest(TutorialTips tutorialTipType)
    {
        // Only the Thirst tip shows this object; any other tip type hides it.
        tipObject.SetActive(tutorialTipType == TutorialTips.Thirst);
    }

    private void HandleTutorialFinish()
    {
        tipObject.SetActive(false);
    }
    #endregion
}
