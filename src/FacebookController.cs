/*
 * Logs app events to the Facebook SDK and initializes it lazily on the first send while the local
 * flag is false.
 */
using System.Collections.Generic;

using UnityEngine;

using Facebook.Unity;

public class FacebookController : MonoBehaviour
{
	private static bool isInitialized = false;

	public static void Initialize()
	{
		if (!FB.IsInitialized)
		{
			// The flag is set only when the SDK reports that it is not yet initialized.
			isInitialized = true;
			FB.Init();
		}
	}

	public static void SendEvent(string eventName, string parameterName, int value)
	{
		if (!isInitialized)
		{
			Initialize();
		}

		var eventParameters = new Dictionary<string, object>();
		// Each event carries a single named integer parameter.
		eventParameters[parameterName] = value;

		FB.LogAppEvent(eventName, parameters: eventParameters);
	}

	public static void SendEvent(string eventName)
	{
		if (!isInitialized)
		{
			Initialize();
		}

		FB.LogAppEvent(eventName);
	}
}
