/*
 * Persists in PlayerPrefs whether the player accepted the dialog; only the key's presence matters.
 */
using EvbeDex;
using UnityEngine;

public class GDPRDialogStatus {

	const string GDPR_PREFS_KEY = "GDPR_User_viewed";
	public static bool HasAccepted() {
		return PlayerPrefs.HasKey (GDPR_PREFS_KEY);
	}

	public static void OnPlayerAccepted() {
		PlayerPrefs.SetString (GDPR_PREFS_KEY, "accepted");
		PlayerPrefs.Save ();
	}
}
