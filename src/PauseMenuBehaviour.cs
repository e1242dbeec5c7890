/*
 * Pause menu wired in Initialize: home publishes a gameplay restart request, and continue
 * publishes a pause request with false to resume.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PauseMenuBehaviour : MenuBehaviour
{
    #region Variables
    #region SerializeFields
    [SerializeField] private Button homeBtn;
    [SerializeField] private Button continueBtn;
    #endregion
    #endregion

    #region BuiltInMethods
    public override void Initialize()
    {
        base.Initialize();

        homeBtn.onClick.AddListener(HomeBtnPressed);
        continueBtn.onClick.AddListener(ContinueBtnPressed);
    }
    #endregion

    #region EventHandling
    private void HomeBtnPressed()
    {
        // Home reuses the restart event, the same one the end-of-round restart button sends.
        EventAggregator.GameplayRestartRequested.Publish();
    }

    private void ContinueBtnPressed()
    {
        EventAggregator.GamePauseRequested.Publish(false);
    }
    #endregion
}
