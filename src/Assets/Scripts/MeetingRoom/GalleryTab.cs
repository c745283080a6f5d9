/*
 * Shows saved screenshots as a paged grid of thumbnails and a full-size viewer. OnScrollEnabled
 * rebuilds the grid from the thumbnail files in the Screenshots folder under persistentDataPath
 * and pads it with blank slots, and each GalleryEntry calls back into ShowGalleryEntry or
 * DeleteGalleryEntry. The viewer loads the matching photo file through the LoadImage coroutine.
 * Previous and next step through galleryEntryList, so the grid must be built before they are used.
 * Facebook sharing first logs in with a publish permission and then uploads Utils.screenshot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Facebook.Unity;

public class GalleryTab : MonoBehaviour {

	public UIGrid photoGrid;
	public GameObject galleryEntryPrefab;

	public GameObject scroll;
	public GameObject maximized;
	public UITexture maximizedImage;

	public GameObject facebookButton;

	/// <summary>
	/// Holds only the entries backed by files, in grid order; blank padding slots are not in it.
	/// Initialize and UpdatePhotoNumber are given the list index.
	/// </summary>
	List<GalleryEntry> galleryEntryList;
	/// <summary>
	/// The entry shown in the maximized viewer; previous, next and delete act on it.
	/// </summary>
	GalleryEntry currentGalleryEntry;

	void OnEnable() {
		maximized.SetActive(false);
		scroll.SetActive(true);
		facebookButton.SetActive(false);
	}

	public void OnScrollEnabled () {
		ClearGrid();

		int screenshots = 0;
		// Load and list gallery photos
		if (Directory.Exists(Application.persistentDataPath + "/Screenshots")) {
			DirectoryInfo galleryFolder = new DirectoryInfo(Application.persistentDataPath + "/Screenshots");
			// The names use the two-digit form written with the "00" format elsewhere, e.g.
			// thumbnail_07.png. Ordinal sorting puts 02 before 10, so grid order follows the
			// number.
			FileInfo[] galleryPhotos = galleryFolder.GetFiles("thumbnail_??.png");
			System.Array.Sort(galleryPhotos, (a, b) => string.CompareOrdinal(a.Name, b.Name));
			screenshots = galleryPhotos.Length;
			
			for (int i = 0; i < galleryPhotos.Length; i++) {
				GalleryEntry galleryEntry = NGUITools.AddChild(photoGrid.gameObject, galleryEntryPrefab).GetComponent<GalleryEntry>();
				galleryEntry.Initialize(this, i, galleryPhotos[i].FullName);

				galleryEntryList.Add(galleryEntry);
			}
		}
		
		// Fill remaining empty photo slots
		int emptyCount = 18 - screenshots;
		// Pads the grid to 18 cells with prefab copies that are never initialized. With 18 or more
		// screenshots, emptyCount is zero or negative and no cells are added.
		for (int i = 0; i < emptyCount; i++) {
			NGUITools.AddChild(photoGrid.gameObject, galleryEntryPrefab);
		}
		
		// With hideInactive off, inactive children still take a grid cell; the paging scroll view
		// is refreshed after the layout change.
		photoGrid.hideInactive = false;
		photoGrid.Reposition();
		photoGrid.GetComponent<PageScrollView>().RefreshMe();
	}

	void ClearGrid() {
		if (galleryEntryList == null) {
			galleryEntryList = new List<GalleryEntry>();
		}
		galleryEntryList.Clear();
		
		// DestroyImmediate removes the child at once, so childCount drops on each pass. A deferred
		// Destroy would leave the count unchanged and the loop would not end.
		while (photoGrid.transform.childCount > 0) {
			DestroyImmediate(photoGrid.transform.GetChild(0).gameObject);
		}
		
		photoGrid.hideInactive = false;
		photoGrid.Reposition();
		photoGrid.GetComponent<PageScrollView>().RefreshMe();
	}

	public void DeleteGalleryEntry(GalleryEntry galleryEntry) {
		// Both files are named by the entry's number in two digits, e.g. 3 gives thumbnail_03.png
		// and photo_03.png.
		File.Delete(Application.persistentDataPath + "/Screenshots/thumbnail_" + galleryEntry.PhotoNumber.ToString("00") + ".png");
		File.Delete(Application.persistentDataPath + "/Screenshots/photo_" + galleryEntry.PhotoNumber.ToString("00") + ".png");
		
		galleryEntryList.Remove(galleryEntry);
		DestroyImmediate(galleryEntry.gameObject);
		
		// A blank slot replaces the removed entry, so the grid keeps its cell count.
		NGUITools.AddChild(photoGrid.gameObject, galleryEntryPrefab);
		
		// Renumbers the remaining entries to their new list positions: deleting index 1 of 0, 1, 2
		// turns the old 2 into 1.
		for (int i = 0; i < galleryEntryList.Count; i++) {
			galleryEntryList[i].UpdatePhotoNumber(i);
		}
		
		photoGrid.hideInactive = false;
		photoGrid.Reposition();
		photoGrid.GetComponent<PageScrollView>().RefreshMe();
	}

	public void ShowGalleryEntry(GalleryEntry galleryEntry) {
		// A null argument opens the last loaded entry, or does nothing when the list is empty.
		if (galleryEntry == null) {
			if (galleryEntryList.Count == 0) {
				return;
			} else {
				galleryEntry = galleryEntryList[galleryEntryList.Count - 1];
			}
		}
		scroll.SetActive(false);

		currentGalleryEntry = galleryEntry;
		
		// The image loads asynchronously; the viewer is shown at once and gets its texture when
		// the coroutine finishes.
		StartCoroutine(LoadImage( Application.persistentDataPath + "/Screenshots/" + "photo_" + currentGalleryEntry.PhotoNumber.ToString("00") + ".png" ));
		
		maximized.SetActive(true);
	}

	void OnBackPressed() {
		maximized.SetActive(false);
		// The texture made by the loader is destroyed when leaving the viewer and the reference is
		// cleared.
		Destroy(maximizedImage.mainTexture);
		maximizedImage.mainTexture = null;
		scroll.SetActive(true);
	}

	void OnPreviousPressed() {
		// From the first entry this wraps to the last. When the current entry is not in the list,
		// IndexOf gives -1, so it also lands on the last entry.
		int index = galleryEntryList.IndexOf(currentGalleryEntry) - 1;
		if (index < 0) {
			index = galleryEntryList.Count - 1;
		}
		currentGalleryEntry = galleryEntryList[index];

		StartCoroutine(LoadImage( Application.persistentDataPath + "/Screenshots/" + "photo_" + currentGalleryEntry.PhotoNumber.ToString("00") + ".png" ));
 	}

	void OnNextPressed() {
		// Past the last entry this wraps to the first. A current entry that is not in the list
		// (IndexOf -1) also lands on index 0.
		int index = galleryEntryList.IndexOf(currentGalleryEntry) + 1;
		if (index >= galleryEntryList.Count) {
			index = 0;
		}
		currentGalleryEntry = galleryEntryList[index];
	
		StartCoroutine(LoadImage( Application.persistentDataPath + "/Screenshots/" + "photo_" + currentGalleryEntry.PhotoNumber.ToString("00") + ".png" ));
	}

	void OnDeleteButtonPressed() {
		// The files and grid cell are removed first; the viewer is then closed and its texture
		// released, as in OnBackPressed.
		DeleteGalleryEntry(currentGalleryEntry);

		maximized.SetActive(false);
		Destroy(maximizedImage.mainTexture);
		maximizedImage.mainTexture = null;
		scroll.SetActive(true);
	}

	public void OnFacebookPressed() {
		// Nothing is shared while Utils.screenshot is null.
		if (Utils.screenshot == null) {
			return;
		}

		List<string> permissions = new List<string>();
		permissions.Add("publish_actions");

		// The upload happens only in AuthCallback, after the login completes.
		FB.LogInWithPublishPermissions(permissions, AuthCallback);
	}

	void AuthCallback(ILoginResult result)
	{
		Debug.Log(result);

		// A cancelled or failed login ends here without uploading.
		if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
		{
			return;
		}
			
		var form = new WWWForm();
		// Sends the bytes held in Utils.screenshot as the multipart field "image" to the logged-in
		// user's photos edge.
		form.AddBinaryData("image", Utils.screenshot, "screenshot.png");
		FB.API("me/photos", HttpMethod.POST, FacebookCallback, form);
	}

	void FacebookCallback(IGraphResult result)
	{
		// The upload result is only logged.
		Debug.Log(result);
	}

	IEnumerator LoadImage (string imagePath) 
	{
		WWW loader = new WWW("file://" + imagePath);
		yield return loader;
		Texture2D texture = loader.texture;
		loader.Dispose();
		// Releases the previously shown texture before the new one replaces it.
		Destroy(maximizedImage.mainTexture);
		maximizedImage.mainTexture = texture;
		// Width is fixed at 1440 and height keeps the aspect ratio, capped at 1040. A 1920x1080
		// photo gives 1440*1080/1920 = 810. A 1080x1920 photo would give 2560 and is clamped to
		// 1040.
		maximizedImage.height = Mathf.Min(Mathf.RoundToInt(1440f * texture.height / texture.width), 1040);
		maximizedImage.width = 1440;
		maximizedImage.depth = 53;
	} 
}
