/*
 * Shows a popup whose title and message pass through Utils.ParseTokenizedText. StartAction gives
 * the popup the "finish" token, and onYes and onNo both call OnFinish when they receive that
 * token.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class MissionActionPopUp : MissionAction {
	
	private string title;
	private string message;
	private string icon;
	private int align;
	
	public void Set(IList data) {
		
		title = Utils.ParseTokenizedText((string)data [0]);
		message = Utils.ParseTokenizedText((string)data [1]);
		icon = (string)data [2];
		// The alignment is optional; when it is missing or an empty string, align stays 0 and is
		// cast to Utils.PopUpAlign.
		if (data.Count >= 4 && !string.Empty.Equals(data[3]))
		{
			align = Convert.ToInt32 (data[3]);
		}
	}
	
	/// <summary>
	/// Inicia la accion y la marca como finalizada al terminar.
	/// </summary>
	public void StartAction() {

		GameObject panelPopUp = Utils.showPopUp(gameObject, "Panel", "finish", title, message, false, string.Empty, 
			false, string.Empty, true, false, string.Empty, string.Empty, false, true, (Utils.PopUpAlign) align);

	}

	/// <summary>
	/// Both answers end the action in the same way, so the choice made in the popup does not change
	/// the outcome here.
	/// </summary>
	public void onYes(string token) {

		if (token == "finish") {
			OnFinish ();
		}
	}
	
	public void onNo(string token) {

		if (token == "finish") {
			OnFinish ();
		}
	}
}
