/*
 * Fills the end-of-round screen each time it is enabled: the current score, the best score, and
 * whether the revive-by-ad offer shows. The restart button starts hidden, and a coroutine reveals
 * it after a fixed real-time delay; pressing it publishes a gameplay restart request.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;

public class FinalMenuBehaviour : MenuBehaviour
{
    #region Variables
    #region SerializeFields
    [SerializeField] private Button restartBtn;
    [SerializeField] private TextMeshProUGUI scoreText;
    [SerializeField] private TextMeshProUGUI bestScoreText;
    [SerializeField] private GameObject adsForReviveObj;
    #endregion

    private IEnumerator restartRoutine;

    private const string SCORE_TEXT = "SCORE\n{0}";
    private const string BEST_SCORE_TEXT = "BEST\n{0}";
    private const float SECONDS_BEFORE_RESTART_APPEAR = 3;
    #endregion

    #region BuiltInMethods
    void Awake()
    {
        restartBtn.onClick.AddListener(RestartBtnPressed);
    }

    void OnEnable()
    {
        scoreText.text = string.Format(SCORE_TEXT, GameController.roundScore);
        // Taking the max shows this round's score as best even when the stored best is lower, e.g.
        // round 40 with stored 25 shows BEST 40.
        bestScoreText.text = string.Format(BEST_SCORE_TEXT, Mathf.Max(GameController.roundScore, DataController.GetBestScore()));

        adsForReviveObj.SetActive(!AdsController.isAdsReviveUsed && AdsController.isRewardedLoaded);

        restartBtn.gameObject.SetActive(false);

        // Stops a delay still pending from an earlier enable so only one reveal timer runs.
        if (restartRoutine != null)
        {
            StopCoroutine(restartRoutine);
            restartRoutine = null;
        }

        restartRoutine = RestartAppearRoutine();
        StartCoroutine(restartRoutine);
    }
    #endregion

    #region EventHandling
    private void RestartBtnPressed()
    {
        EventAggregator.GameplayRestartRequested.Publish();
    }

    private IEnumerator RestartAppearRoutine()
    {
        // Realtime wait, so the 3 seconds pass even when time scale is zero.
        yield return new WaitForSecondsRealtime(SECONDS_BEFORE_RESTART_APPEAR);
        restartBtn.gameObject.SetActive(true);
    }
    #endregion
}
