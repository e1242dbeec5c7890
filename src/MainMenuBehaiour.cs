/*
 * Main menu set up in Initialize: it wires the start, hearts, leaderboard and sound buttons and
 * routes two store buttons' purchase completions. Start publishes a gameplay request, the hearts
 * button shows the heart popup, and the sound button toggles audio through an event and refreshes
 * its icon.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class MainMenuBehaiour : MenuBehaviour
{
    #region Variables
    #region SerializeFields
    [SerializeField] private Button startBtn;
    [SerializeField] private Button heartsMenuBtn;
    [SerializeField] private MenuBehaviour heartMenuScript;
    [SerializeField] private GameObject restoreBtn;
    [SerializeField] private IAPButton noAdsBtn;
    [SerializeField] private Button soundBtn;
    [SerializeField] private Button restorePurchases;
    [SerializeField] private IAPButton purchaseBtn;
    [SerializeField] private Button leaderboardBtn;

    [Header("SoundIcons")]
    [SerializeField] private Image soundIcon;
    [SerializeField] private Sprite soundOnSprite;
    [SerializeField] private Sprite soundOffSprite;
    #endregion

    #endregion

    #region DefaultMethods
    public override void Initialize()
    {
        base.Initialize();

        startBtn.onClick.AddListener(StartBtnPressed);
        heartsMenuBtn.onClick.AddListener(HeartsMenuBtnPressed);
        leaderboardBtn.onClick.AddListener(LeaderboardBtnPressed);

        // Removing listeners first leaves exactly these two: AdsController records the purchase
        // and NoAdsPurchased hides the button.
        noAdsBtn.onPurchaseComplete.RemoveAllListeners();
        noAdsBtn.onPurchaseComplete.AddListener(AdsController.NoAdsPurchased);
        noAdsBtn.onPurchaseComplete.AddListener(NoAdsPurchased);
        // If ads are already off, the no-ads offer is hidden from the start.
        if (AdsController.isAdsDeactivated)
        {
            noAdsBtn.gameObject.SetActive(false);
        }

        restoreBtn.SetActive(false);

        soundBtn.onClick.AddListener(SoundBtnPressed);
        // Sets the icon to match the audio state at startup.
        SetUpSoundBtn();

        purchaseBtn.onPurchaseComplete.RemoveAllListeners();
        purchaseBtn.onPurchaseComplete.AddListener(DataController.HeartsPackSuccessfulPurchase);
    }
    #endregion
    #region EventHandling
    private void LeaderboardBtnPressed()
    {
        GameCenterController.instance.ShowLeadeBoards();
    }

    private void StartBtnPressed()
    {
        EventAggregator.GameplayRequested.Publish();
    }

    private void HeartsMenuBtnPressed()
    {
        heartMenuScript.Appear();
    }

    private void NoAdsPurchased(Product product)
    {
        noAdsBtn.gameObject.SetActive(false);
    }

    private void SoundBtnPressed()
    {
        // Publishes the opposite of the current state; the icon is then read back from
        // AudioController.isAudioEnabled, so it shows whatever that holds once the publish
        // returns.
        EventAggregator.SoundStatusChanged.Publish(!AudioController.isAudioEnabled);
        SetUpSoundBtn();
    }

    private void SetUpSoundBtn()
    {
        if (AudioController.isAudioEnabled)
        {
            soundIcon.sprite = soundOnSprite;
        }
        else
        {
            soundIcon.sprite = soundOffSprite;
        }
    }
    #endregion
}
