// Stand-in for the native dialogs plugin (alert prompt with a text field, mail composer): prints what is shown.
using UnityEngine;

public static class EtceteraWrapper
{
	public static event System.Action<string> alertPromptAnswered;

	public static void ShowAlertPrompt(string title, string message, string placeholder1, string placeholder2, string okButton, string cancelButton, string defaultText)
	{
		Debug.Log("[prompt] " + title + " (" + defaultText + ")");
	}

	public static void ShowMailComposer(string toAddress, string subject, string body, bool isHTML)
	{
		Debug.Log("[mail] to '" + toAddress + "': " + subject);
	}

	public static void AnswerPrompt(string text)
	{
		if (alertPromptAnswered != null)
			alertPromptAnswered(text);
	}
}
