/*
 * Static events that let components publish and react to game, sound, tutorial and score events
 * without holding references to each other. The generic arguments are the payload types passed to
 * subscribers. Being static fields, the events outlive scene loads, and the components shown pair
 * each Subscribe with an Unsubscribe in OnDestroy.
 */
using UnityEngine;

public class EventAggregator
{
	public static BaseEvent AshCloudCreated = new BaseEvent();

	public static BaseEvent<SoundType> SoundRequested = new BaseEvent<SoundType>();
	/// <summary>
	/// AudioController plays the given clip on its loop source when the flag is true and stops the
	/// loop when it is false.
	/// </summary>
	public static BaseEvent<SoundType, bool> SoundLoopRequested = new BaseEvent<SoundType, bool>();
	/// <summary>
	/// The flag becomes DataController's audio-enabled setting.
	/// </summary>
	public static BaseEvent<bool> SoundStatusChanged = new BaseEvent<bool>();

	public static BaseEvent GameplayRequested = new BaseEvent();
	public static BaseEvent GameplayRestartRequested = new BaseEvent();
	public static BaseEvent<bool> GamePauseRequested = new BaseEvent<bool>();
	/// <summary>
	/// Each active dart returns itself to the pool when this fires.
	/// </summary>
	public static BaseEvent PlayerReviveRequested = new BaseEvent();
	public static BaseEvent TutorialFirstPartFinished = new BaseEvent();
	public static BaseEvent TutorialFinished = new BaseEvent();
	public static BaseEvent TutorialSecondPartStarted = new BaseEvent();
	public static BaseEvent<TutorialTips> TutorialTipRequested = new BaseEvent<TutorialTips>();

	public static BaseEvent HeartsPurchased = new BaseEvent();
	public static BaseEvent<int> LeaderboardScoreUpdated = new BaseEvent<int>();
	public static BaseEvent PlayerHasDied = new BaseEvent();
	public static BaseEvent BottlePickedUp = new BaseEvent();
	public static BaseEvent<int> ScoreUpdated = new BaseEvent<int>();
	public static BaseEvent<ControlType> ControlInput = new BaseEvent<ControlType>();
	public static BaseEvent<float> PlayerThirstChanged = new BaseEvent<float>();
}
