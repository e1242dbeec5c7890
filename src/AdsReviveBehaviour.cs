/*
 * Drives the revive panel's five-second countdown. Each time the panel is enabled, the timer image
 * drains, and when time runs out the watch-ad button is disabled. Pressing the button shows a
 * rewarded ad, marks the revive as used and freezes the timer. A granted reward then publishes
 * PlayerReviveRequested.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdsReviveBehaviour : MonoBehaviour
{
	[SerializeField]
	private Image timerImage;
	[SerializeField]
	private Button watchAdsBtn;

	const float TIME_TO_REVIVE = 5f;

	bool isBtnPressed;

	float currentTimeToRevive = TIME_TO_REVIVE;

	void Awake()
	{
		watchAdsBtn.onClick.AddListener(() => WatchAdsBtnPressed());
	}

	/// <summary>
	/// isBtnPressed is reset here too, so a later showing runs its own countdown.
	/// </summary>
	void OnEnable()
	{
		isBtnPressed = false;
		currentTimeToRevive = TIME_TO_REVIVE;
		watchAdsBtn.interactable = true;
	}

	void Update()
	{
		if (isBtnPressed)
		{
			return;
		}

		if (currentTimeToRevive > 0)
		{
			currentTimeToRevive -= Time.deltaTime;
			// The fill drains from 1 to 0. For example, 2.5 seconds left gives 2.5 / 5 = 0.5.
			timerImage.fillAmount = currentTimeToRevive / TIME_TO_REVIVE;

			if(currentTimeToRevive <= 0)
			{
				watchAdsBtn.interactable = false;
			}
		}
	}

	void WatchAdsBtnPressed()
	{
		AnalyticsController.RewardedAdsLoaded();
		AdsController.ShowRewarded(AdsWatchedSuccessful);

		AdsController.isAdsReviveUsed = true;
		// This makes Update return early, so the countdown stops changing the image.
		isBtnPressed = true;
		watchAdsBtn.interactable = false;
		currentTimeToRevive = 0;
		timerImage.fillAmount = 0;
	}

	void AdsWatchedSuccessful()
	{
		EventAggregator.PlayerReviveRequested.Publish();
		AdsController.isAdsReviveUsed = true;
	}
}
