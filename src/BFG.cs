/*
 * Static facade that forwards game events and requests to the GameObject in BFGInternal through
 * Unity's SendMessage. The requests cover rating, newsletter, ads, branding, support pages and
 * purchases, and each method names the receiver method after itself. Every forwarding method first
 * asks Validation, which returns false, so as written no message leaves this class and these calls
 * do nothing. OnRating and OnNewsletterSent let game code subscribe to outcomes, and
 * OnRatingCallback raises the first of them. InternalGeneration separately caches Android JNI
 * handles in the shared static fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BFG
{
	/// <summary>
	/// Subscribers for rating completion; they are invoked only through OnRatingCallback, which
	/// checks for null first.
	/// </summary>
	public static OnRatingDelegate OnRating;

	public static Action OnNewsletterSent;

	public delegate void OnRatingDelegate();

	/// <summary>
	/// Target of every SendMessage call in this class; it stays null until something else assigns
	/// it, and InternalGeneration does nothing while it is null.
	/// </summary>
	public static GameObject BFGInternal = null;

	public static AndroidJavaClass unityPlayer;

	/// <summary>
	/// Holds the value of UnityPlayer's currentActivity static field, which is the running Android
	/// activity, not a separate manager object.
	/// </summary>
	public static AndroidJavaObject bfgManager;

	/// <summary>
	/// Fills the two JNI handles on demand. It returns early without a target object, and it only
	/// builds the handles when either one is missing, so repeated calls reuse the cached pair.
	/// </summary>
	private static void InternalGeneration()
	{
		// The second test relies on Unity's overloaded equality, which also reports a destroyed
		// object as null.
		if (BFGInternal == null || BFGInternal.gameObject == null)
		{
			return;
		}
		if (unityPlayer == null || bfgManager == null)
		{
			// JNI bridge to Unity's Java player class; its static currentActivity field is read on
			// the next line.
			unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			bfgManager = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		}
	}

	/// <summary>
	/// Gate checked by every forwarding method below; because it returns false, none of their
	/// SendMessage branches execute.
	/// </summary>
	private static bool Validation()
	{
		return false;
	}

	public static void StartAds()
	{
		if (Validation())
		{
			// DontRequireReceiver stops Unity from logging an error when no component on the
			// target has a method with this name.
			BFGInternal.SendMessage("StartAds", SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void StopAds()
	{
		if (Validation())
		{
			BFGInternal.SendMessage("StopAds", SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void PromptRating()
	{
		if (Validation())
		{
			BFGInternal.SendMessage("PromptRating", SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void ImmediateRating()
	{
		if (Validation())
		{
			BFGInternal.SendMessage("ImmediateRating", SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void DisplayNewsletter()
	{
		if (Validation())
		{
			BFGInternal.SendMessage("DisplayNewsletter", SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void ResetRating()
	{
		if (Validation())
		{
			BFGInternal.SendMessage("ResetRating", SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void StartBranding()
	{
		if (Validation())
		{
			BFGInternal.SendMessage("StartBranding", SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void StopBranding()
	{
		if (Validation())
		{
			BFGInternal.SendMessage("StopBranding", SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void ShowMoreGames()
	{
		if (Validation())
		{
			BFGInternal.SendMessage("ShowMoreGames", SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void ShowSupport()
	{
		if (Validation())
		{
			BFGInternal.SendMessage("ShowSupport", SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void ShowPrivacy()
	{
		if (Validation())
		{
			BFGInternal.SendMessage("ShowPrivacy", SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void ShowTerms()
	{
		if (Validation())
		{
			BFGInternal.SendMessage("ShowTerms", SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void LogMainMenuShown()
	{
		if (Validation())
		{
			BFGInternal.SendMessage("LogMainMenuShown", SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void LogRateMainMenuCanceled()
	{
		if (Validation())
		{
			BFGInternal.SendMessage("LogRateMainMenuCanceled", SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void LogOptionsShown()
	{
		if (Validation())
		{
			BFGInternal.SendMessage("LogOptionsShown", SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void LogPurchaseSuccessful()
	{
		if (Validation())
		{
			BFGInternal.SendMessage("LogPurchaseSuccessful", SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void LogPurchaseSuccessful(string purchaseID)
	{
		if (Validation())
		{
			// Uses the same receiver name as the parameterless overload; SendMessage passes the ID
			// as its single argument.
			BFGInternal.SendMessage("LogPurchaseSuccessful", purchaseID, SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void LogPurchaseMainMenuShown()
	{
		if (Validation())
		{
			BFGInternal.SendMessage("LogPurchaseMainMenuShown", SendMessageOptions.DontRequireReceiver);
		}
		// Runs whether or not the branch above did, but it is gated by the same Validation check
		// internally.
		logPurchasedMainShownCount();
	}

	public static void LogPurchasePayWallShown(string paywallID)
	{
		if (Validation())
		{
			BFGInternal.SendMessage("LogPurchasePayWallShown", paywallID, SendMessageOptions.DontRequireReceiver);
		}
		// Passes the same paywall ID on to the ID log, which is gated by Validation in the same
		// way.
		logPaywallsShownIDs(paywallID);
	}

	public static void LogLevelStart(string levelID)
	{
		if (Validation())
		{
			BFGInternal.SendMessage("LogLevelStart", levelID, SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void LogLevelFinished(string levelID)
	{
		if (Validation())
		{
			BFGInternal.SendMessage("LogLevelFinished", levelID, SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void LogMiniGameStart(string miniGameID)
	{
		if (Validation())
		{
			BFGInternal.SendMessage("LogMiniGameStart", miniGameID, SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void LogMiniGameSkipped(string miniGameID)
	{
		if (Validation())
		{
			BFGInternal.SendMessage("LogMiniGameSkipped", miniGameID, SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void LogMiniGameFinished(string miniGameID)
	{
		if (Validation())
		{
			BFGInternal.SendMessage("LogMiniGameFinished", miniGameID, SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void LogAchievementEarned(string achievementID)
	{
		if (Validation())
		{
			BFGInternal.SendMessage("LogAchievementEarned", achievementID, SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void LogTellAFriendTapped()
	{
		if (Validation())
		{
			BFGInternal.SendMessage("LogTellAFriendTapped", SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void LogMainMenuShown(int purchaseButton)
	{
		if (Validation())
		{
			// The int is boxed into SendMessage's object argument, and the receiver name is shared
			// with the parameterless overload.
			BFGInternal.SendMessage("LogMainMenuShown", purchaseButton, SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void LogGameCompleted()
	{
		if (Validation())
		{
			BFGInternal.SendMessage("LogGameCompleted", SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void LogEvent(string val)
	{
		if (Validation())
		{
			BFGInternal.SendMessage("LogEvent", val, SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void LogEventParameter(string eventName, Dictionary<string, string> parameters)
	{
		// SendMessage accepts only one argument, so the event name and the parameter map are
		// packed into a two-element array, and the receiver has to unpack them in that order.
		object[] messageOptions = new object[2] { eventName, parameters };
		if (Validation())
		{
			BFGInternal.SendMessage("LogEventParameter", messageOptions, SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void LogIAPButtonTapped(int button)
	{
		if (Validation())
		{
			BFGInternal.SendMessage("LogIAPButtonTapped", button, SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void LogData(int eventData, string val)
	{
	}

	public static void LogDataAppend(int eventData, string val)
	{
	}

	public static void LogDataIncrement(int eventData)
	{
	}

	public static void logRateMainmenuCancelCount()
	{
		if (Validation())
		{
			BFGInternal.SendMessage("logRateMainmenuCancelCount", SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void logOptionsShownCount()
	{
		if (Validation())
		{
			BFGInternal.SendMessage("logOptionsShownCount", SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void logPurchasedMainShownCount()
	{
		if (Validation())
		{
			BFGInternal.SendMessage("logPurchasedMainShownCount", SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void logPaywallsShownIDs(string ids)
	{
		if (Validation())
		{
			BFGInternal.SendMessage("logPaywallsShownIDs", ids, SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void beginPurchase(string productID)
	{
		if (Validation())
		{
			// Unlike the logging calls, the purchase messages use the default options, so Unity
			// reports an error if the target has no matching method.
			BFGInternal.SendMessage("beginPurchase", productID);
		}
	}

	public static void isPurchased(string productID)
	{
		if (Validation())
		{
			// SendMessage returns no value, so this method cannot tell its caller whether the
			// product was purchased.
			BFGInternal.SendMessage("isPurchased", productID);
		}
	}

	public static void restorePurchase(string productID)
	{
		if (Validation())
		{
			BFGInternal.SendMessage("restorePurchase", productID);
		}
	}

	/// <summary>
	/// Fires a fixed sequence of logging calls with sample IDs, including three paywall IDs.
	/// Through LogPurchaseMainMenuShown and LogPurchasePayWallShown it also triggers their
	/// follow-up count and ID messages.
	/// </summary>
	public static void TestAllTheFunctions()
	{
		LogMainMenuShown();
		LogRateMainMenuCanceled();
		LogOptionsShown();
		LogPurchaseSuccessful();
		LogPurchaseMainMenuShown();
		LogPurchasePayWallShown("MainMenu");
		LogPurchasePayWallShown("Mini");
		LogPurchasePayWallShown("Final");
		LogLevelStart("L22_Hub");
		LogLevelFinished("L22_Hub");
		LogMiniGameStart("MiniGameTest");
		LogMiniGameSkipped("MiniGameTest");
		LogMiniGameFinished("MiniGameTest");
		LogAchievementEarned("1");
		LogTellAFriendTapped();
		LogGameCompleted();
	}

	public static void OnRatingCallback()
	{
		// The null check avoids a NullReferenceException when nobody has subscribed.
		if (OnRating != null)
		{
			OnRating();
		}
	}
}
