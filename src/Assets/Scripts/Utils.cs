/*
 * Static helpers shared by the UI and the isometric scenes. The overlay helpers keep at most one
 * loading overlay and one curtain in static fields, creating them on true and destroying them on
 * false; a popup is made on every call and only the newest is remembered. The grid helpers map
 * between iso cells and world points with the tile size and offset from Constants, WorldToISO
 * undoing IsoCellToWorld at floor 0. The rest are small text, collection and layer utilities.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

public static class Utils
{
	public enum PopUpAlign
	{
		CENTER,
		LEFT,
		RIGHT
	}

	private const string popupPrefabPath = "Prefabs/PopUp/PopUp";
	private const string loadingPrefabPath = "Prefabs/Loading/Loading";
	private const string curtainPrefabPath = "Prefabs/Curtain/Curtain";
	private const string curtainBookPrefabPath = "Prefabs/Curtain/CurtainBook";

	// The popup shown last (null once it is closed).
	public static GameObject popupInstance;
	// PNG of the last photo taken.
	public static byte[] screenshot;

	private static GameObject loadingInstance;
	private static GameObject curtainInstance;

	#region Overlays

	/// <summary>
	/// Repeated true calls never stack overlays, and false with none shown does nothing.
	/// </summary>
	public static void setLoading(bool state)
	{
		if (state)
		{
			if (loadingInstance == null) loadingInstance = InstantiateUnder(loadingPrefabPath, "Panel");
		}
		else if (loadingInstance != null)
		{
			UnityEngine.Object.Destroy(loadingInstance);
			loadingInstance = null;
		}
	}

	public static GameObject showPopUp(GameObject listener, string parentName, string token, string title, string message, bool showIcon, string iconSprite,
		bool showImage, string imagePath, bool showYes, bool showNo, string yesText, string noText, bool showClose, bool showBackground, PopUpAlign align)
	{
		// Every call makes a new popup and overwrites popupInstance, so DestroyPopUp closes only
		// the newest.
		popupInstance = InstantiateUnder(popupPrefabPath, parentName);
		popupInstance.GetComponent<PopUp>().Init(listener, token, title, message, showIcon, iconSprite, showImage, imagePath,
			showYes, showNo, yesText, noText, showClose, showBackground, align);
		return popupInstance;
	}

	public static GameObject showRewardPopUp(GameObject listener, string parentName, string token, string title, string message, string spritePath)
	{
		// A reward popup shows the image at spritePath, a single yes button and the background.
		return showPopUp(listener, parentName, token, title, message, false, string.Empty, true, spritePath, true, false, string.Empty, string.Empty, false, true, PopUpAlign.CENTER);
	}

	public static void ShowAchievementPopup(string titleKey, string subtitleKey, string iconSprite)
	{
		// With a null listener an answer only closes the popup; the icon shows only when a sprite
		// name is given.
		showPopUp(null, "Panel", "Achievement", Localization.instance.Get(titleKey), Localization.instance.Get(subtitleKey), !string.IsNullOrEmpty(iconSprite), iconSprite,
			false, string.Empty, true, false, string.Empty, string.Empty, false, true, PopUpAlign.CENTER);
	}

	public static void DestroyPopUp()
	{
		if (popupInstance != null) UnityEngine.Object.Destroy(popupInstance);
		popupInstance = null;
	}

	public static void setCurtain(bool state)
	{
		if (state)
		{
			// The curtain is instantiated at the root, not under a panel.
			if (curtainInstance == null) curtainInstance = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(curtainPrefabPath));
		}
		else if (curtainInstance != null)
		{
			UnityEngine.Object.Destroy(curtainInstance);
			curtainInstance = null;
		}
	}

	// The book curtain sends OnFinish to the listener when its tween ends.
	public static void setCurtainBook(GameObject listener, bool state)
	{
		// The book is looked up in the scene on every call, so one made by an earlier call is
		// reused.
		CurtainBook book = UnityEngine.Object.FindObjectOfType(typeof(CurtainBook)) as CurtainBook;
		if (state)
		{
			if (book == null) book = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load(curtainBookPrefabPath))).GetComponent<CurtainBook>();
			book.OnCurtain(listener);
		}
		else if (book != null)
		{
			book.OffCurtain(listener);
		}
		else if (listener != null)
		{
			// With no book to close, the listener gets OnFinish at once, so code waiting for it
			// still carries on.
			listener.SendMessage("OnFinish", SendMessageOptions.DontRequireReceiver);
		}
	}

	private static GameObject InstantiateUnder(string prefabPath, string parentName)
	{
		GameObject go = NGUITools.AddChild(GameObject.Find(parentName), (GameObject)Resources.Load(prefabPath));
		// The object is named after the last path segment: "Prefabs/PopUp/PopUp" becomes "PopUp".
		go.name = prefabPath.Substring(prefabPath.LastIndexOf('/') + 1);
		return go;
	}

	#endregion

	#region Isometric grid

	// Cell (x, y) of the iso grid: x = (cx + cy) * tileWidth / 2, y = (cx - cy) * tileHeight / 2, shifted by the scene's centering offset.
	public static Vector3 IsoCellToWorld(int[] cell)
	{
		return IsoCellToWorldZ(cell, 0);
	}

	// Same cell raised by its floor (height) level.
	public static Vector3 IsoCellToWorldZ(int[] cell, int floor)
	{
		// Cell (2, 1) on floor 0 gives x = 3 * tileWidth / 2 and y = tileHeight / 2, minus the
		// offset; each floor adds a full tileHeight.
		return new Vector3((cell[0] + cell[1]) * Constants.tileWidth / 2f,
			(cell[0] - cell[1]) * Constants.tileHeight / 2f + floor * Constants.tileHeight, 0f) - Constants.isoOffset;
	}

	// Continuous iso coordinates of a world point.
	public static Vector3 WorldToISO(Vector3 world)
	{
		Vector3 p = world + Constants.isoOffset;
		// Adding the offset back and taking sum and difference of the scaled coordinates recovers
		// cx and cy, undoing IsoCellToWorld at floor 0.
		return new Vector3(p.x / Constants.tileWidth + p.y / Constants.tileHeight, p.x / Constants.tileWidth - p.y / Constants.tileHeight, 0f);
	}

	public static int[] WorldToISOCell(Vector3 world)
	{
		Vector3 iso = WorldToISO(world);
		// Rounds to the nearest whole cell; PathFinder uses this as the start cell of its search.
		return new int[] { Mathf.RoundToInt(iso.x), Mathf.RoundToInt(iso.y) };
	}

	#endregion

	#region Text and collections

	// Replaces [avatar] with the player's name.
	public static string ParseTokenizedText(string text)
	{
		// The match ignores case, so "[Avatar]" is replaced too; the text is returned unchanged
		// when there is no player name.
		if (string.IsNullOrEmpty(text) || User.GetPlayerName() == null) return text;
		return Regex.Replace(text, "\\[avatar\\]", User.GetPlayerName(), RegexOptions.IgnoreCase);
	}

	public static void Shuffle<T>(IList<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			// Unity's int Range excludes its maximum, so j runs over 0..i and each element can
			// stay where it is.
			int j = UnityEngine.Random.Range(0, i + 1);
			T tmp = list[i];
			list[i] = list[j];
			list[j] = tmp;
		}
	}

	public static string Join<T>(string separator, T[] items, Func<T, string> toString)
	{
		string[] texts = new string[items.Length];
		for (int i = 0; i < items.Length; i++) texts[i] = toString(items[i]);
		return string.Join(separator, texts);
	}

	public static string GetDateFromStartToEnd(DateTime start, DateTime end)
	{
		CultureInfo c = CultureInfo.InvariantCulture;
		// The same calendar day gives the start date and time plus the end time only; otherwise
		// the two dates without times. The invariant culture keeps the "/" and ":" separators on
		// every device.
		if (start.Date == end.Date) return start.ToString("dd/MM/yyyy HH:mm", c) + " - " + end.ToString("HH:mm", c);
		return start.ToString("dd/MM/yyyy", c) + " - " + end.ToString("dd/MM/yyyy", c);
	}

	#endregion

	#region Layers

	public static GameObject[] GetObjectsByLayer(int layer)
	{
		List<GameObject> result = new List<GameObject>();
		// Scans every active GameObject in the loaded scenes, so the cost grows with scene size.
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
		{
			if (go.layer == layer) result.Add(go);
		}
		return result.ToArray();
	}

	public static void ChangeObjectLayer(GameObject go, string layerName)
	{
		SetLayer(go.transform, LayerMask.NameToLayer(layerName));
	}

	private static void SetLayer(Transform t, int layer)
	{
		t.gameObject.layer = layer;
		// Recurses through all descendants, so the whole hierarchy takes the layer.
		for (int i = 0; i < t.childCount; i++) SetLayer(t.GetChild(i), layer);
	}

	#endregion
}
