/*
 * A singleton kept across scene loads that plays sound effects and one looping sound in response
 * to EventAggregator events. A SoundType value is used directly as an index into clipsList and a
 * parallel list of timers. After a clip plays, the same sound is blocked for a quarter of its
 * length, and Update counts that block down. Whether audio is enabled is stored in DataController.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioController : MonoBehaviour
{
    public static bool isAudioEnabled
    {
        get { return DataController.isAudioEnabled; }
    }

	private static AudioController _instance;

	[SerializeField] private List<AudioClip> clipsList;
	[SerializeField] private AudioSource audioSource;
	[SerializeField] private AudioSource audioLoopSource;

	private List<AudioTimer> timersList;
	private const float MIN_TIME_BETWEEN_SOUNDS = 0.05f;
	private List<Subscription> subscriptionList = new List<Subscription>();

	private void Awake()
	{
		// A later duplicate destroys itself, so only the first instance holds subscriptions and
		// answers events.
		if (_instance != null && _instance != this)
		{
			Destroy(gameObject);
		}
		else
		{
            // Loads stored data before anything reads the audio-enabled flag through
            // DataController.
            DataController.RetrieveData();

			_instance = this;
			DontDestroyOnLoad(gameObject);

			CreateTimerList();

			subscriptionList.Add(EventAggregator.SoundRequested.Subscribe(Play));
			subscriptionList.Add(EventAggregator.SoundStatusChanged.Subscribe(ChangeSoundStatus));
			subscriptionList.Add(EventAggregator.SoundLoopRequested.Subscribe(PlayLoopSound));
		}
	}

	private void CreateTimerList()
	{
		timersList = new List<AudioTimer>();
		// One timer per clip, so timer and clip share the same index.
		for (int i = 0; i < clipsList.Count; i++)
			timersList.Add(new AudioTimer());
	}

	private void Play(SoundType soundType)
	{
		if (!isAudioEnabled)
			return;

		int soundIndex = (int)soundType;

		if (timersList[soundIndex].canPlay)
		{
			audioSource.PlayOneShot(clipsList[soundIndex]);
			// A 0.8 s clip blocks further plays of that sound for 0.2 s; other sounds are
			// unaffected.
			timersList[soundIndex].timeToPlay = clipsList[soundIndex].length / 4.0f;
		}
	}

	private void PlayLoopSound(SoundType soundType, bool enabled)
	{
        // Stopping is still allowed while audio is disabled, so a running loop can always be
        // switched off.
        if (!isAudioEnabled && enabled)
            return;

        if (enabled)
		{
			int index = (int)soundType;
			audioLoopSource.clip = clipsList[index];
			audioLoopSource.Play();
		}
		else
		{
			audioLoopSource.Stop();
		}
	}

	void Update()
	{
		for(int i=0; i < timersList.Count; i++)
		{
			// Timers tick only while blocking, so an idle timer does not keep drifting further
			// below zero.
			if (!timersList[i].canPlay)
				timersList[i].timeToPlay -= Time.deltaTime;
		}
	}

    private void ChangeSoundStatus(bool status)
    {
        DataController.isAudioEnabled = status;
    }

    private void OnDestroy()
	{
		foreach (var sub in subscriptionList)
			sub.Unsubscribe();
	}

	private class AudioTimer
	{
		public float timeToPlay { get; set; }
		public bool canPlay
		{
			get
			{
				return timeToPlay <= 0.0f;
			}
		}
	}
}
