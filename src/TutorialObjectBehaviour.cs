/*
 * Shows its tip object only while the tutorial's requested tip matches its own serialized type,
 * and hides it when the tutorial finishes; the event subscriptions made in Awake are removed in
 * OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialObjectBehaviour : MonoBehaviour
{
    #region Variables
    #region SerializeFields
    [SerializeField] private TutorialTips type;
    [SerializeField] private GameObject tipObject;
    #endregion

    private List<Subscription> subscriptionList = new List<Subscription>();
    #endregion

    #region BuiltInMethods
    void Awake()
    {
        subscriptionList.Add(EventAggregator.TutorialTipRequested.Subscribe(HandleTutorialTipRequest));
        subscriptionList.Add(EventAggregator.TutorialFinished.Subscribe(HandleTutorialFinished));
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
    private void HandleTutorialTipRequest(TutorialTips tutorialTipType)
    {
        // Any other tip value, including a later one, hides this tip.
        tipObject.SetActive(tutorialTipType == type);
    }

    private void HandleTutorialFinished()
    {
        tipObject.SetActive(false);
    }
    #endregion
}
