// Stand-ins for the outside services the menus call: I2 Localization's terms (English text), billing (IAP:
// answers unpaid unless a test's own call sets testPays), Play Games sign-in (never signed in here) and
// Google Analytics (each call writes one log line).
using System;
using UnityEngine;

namespace I2.Loc {
	public static class ScriptLocalization {
		public static string error = "Error";
		public static string ok = "OK";
		public static string yes = "Yes";
		public static string no = "No";
		public static string cancel = "Cancel";
		public static string buy = "Buy";
		public static string maxreached = "MAX REACHED";
		public static string notenoughcoinsforitem = "You don't have enough coins for this item.";
		public static string notenoughcoinsforupgrade = "You don't have enough coins for this upgrade.";
		public static string noticketsleft = "You have no tickets left.";
		public static string freecar = "FREE CAR";
		public static string freerim = "FREE RIM";
		public static string freecardescription = "Free test drive: %1 hours left";
		public static string featureCarShareTitle = "Share your car";
		public static string featureCarShareDescription = "Show your car to your friends.";
	}
}

public static class IAP {
	public static bool testPays;

	public static void purchaseConsumableProduct(string productId, Action<bool, string> completion) {
		completion(testPays, testPays ? "" : "Purchase failed: no store is available.");
	}
}

public static class PlayGameServices {
	public static bool isSignedIn() {
		return false;
	}

	public static void incrementEvent(string eventId, int steps) {
		Debug.Log("Play Games event " + eventId + " +" + steps);
	}
}

public class GoogleAnalyticsV3 {
	public void LogScreen(string title) {
		Debug.Log("Analytics screen: " + title);
	}

	public void LogEvent(string category, string action, string label, long value) {
		Debug.Log("Analytics event: " + category + " / " + action + " / " + label + " / " + value);
	}
}
