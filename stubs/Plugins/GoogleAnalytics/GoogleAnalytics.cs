// Stand-in for the Google Analytics plug-in: keeps the logged screen names in a list; nothing leaves the machine.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalytics : MonoBehaviour
{
	public static GoogleAnalytics instance; // null while no GoogleAnalytics object is in the scene

	public List<string> screens = new List<string>();

	void Awake() { instance = this; }

	void OnDestroy() { if (instance == this) instance = null; }

	/// <summary>
	/// Recorded only; nothing is sent.
	/// </summary>
	public void LogScreen(string title) { screens.Add(title); }
}
