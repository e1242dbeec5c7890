/*
 * Offers a timed gift of hearts. Once Initialize has run, CheckAvailability compares the claim
 * time saved in PlayerPrefs with the clock and shows the menu when a gift is due; claiming adds
 * hearts, publishes HeartsPurchased and saves the new claim time.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class GiftMenuBehaviour : MenuBehaviour
{
    #region Variables
    #region SerializeFields
    [SerializeField] private Button claimBtn;
    #endregion

    private bool isInitialized;

    public const int GIFT_LIFES_AMOUNT = 3;
    private const string GIFT_DATE_SAVE = "giftDateSave";
    public const int HOUR_FOR_GIFT = 20;
    #endregion

    #region EventHandling
    public override void Initialize()
    {
        base.Initialize();

        claimBtn.onClick.AddListener(ClaimBtnPressed);

        isInitialized = true;

        CheckAvailability();
    }
    #endregion

    #region DefaultMethods
    private bool IsGiftAvailable()
    {
        // With no saved time, the current time is stored and no gift is given, so the first gift
        // can only come on a later check.
        if (!PlayerPrefs.HasKey(GIFT_DATE_SAVE))
        {
            PlayerPrefs.SetString(GIFT_DATE_SAVE, DateTime.Now.ToString());
            return false;
        }

        var lastSavedTime = DateTime.Parse(PlayerPrefs.GetString(GIFT_DATE_SAVE));
        if ((DateTime.Now - lastSavedTime).TotalDays > 1)
        {
            return true;
        }

        // Under a day since the save, a gift is due once the clock reaches hour 20 if the save was
        // before hour 20: saved 10:00 and checked 21:00 the same day gives true; saved 21:00 and
        // checked 20:30 the next day gives false.
        if (lastSavedTime.Hour < HOUR_FOR_GIFT)
        {
            if (DateTime.Now.Hour >= HOUR_FOR_GIFT)
            {
                return true;
            }
        }

        return false;
    }

    public void CheckAvailability()
    {
        if (!isInitialized)
        {
            return;
        }

        if (IsGiftAvailable())
        {
            Appear();
        }
    }

    private void OnEnable()
    {
        claimBtn.interactable = true;
    }

    private void ClaimBtnPressed()
    {
        // Disabled so extra taps do nothing; OnEnable makes it interactable again the next time
        // the menu shows.
        claimBtn.interactable = false;

        DataController.heartsAmount += GIFT_LIFES_AMOUNT;
        EventAggregator.HeartsPurchased.Publish();

        PlayerPrefs.SetString(GIFT_DATE_SAVE, DateTime.Now.ToString());

        Disappear();
    }
    #endregion
}
