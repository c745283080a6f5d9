/*
 * Represents one gallery cell. It loads a saved image file into its texture at a fixed width of
 * 400 and passes view and delete presses to its GalleryTab. photoNumber ties the cell to a
 * photo_NN and thumbnail_NN file pair, and UpdatePhotoNumber renames both files on disk.
 */
using System.IO;
using System.Collections;
using UnityEngine;

public class GalleryEntry : MonoBehaviour {

    public UITexture photoImage;
	public UIButtonColor backgroundButtonColor;
	public GameObject deleteButton;

    GalleryTab galleryTab;
	int photoNumber;

	public int PhotoNumber{
		get{ return photoNumber; }
	}

	public void Initialize(GalleryTab galleryTab, int imageIndex, string path)
	{
		// When path is null, no image is loaded, but the delete button and button colour are still
		// enabled.
		if (path != null) {
			
			ShowPhoto ();
			StartCoroutine (LoadImage (path));
		}
		backgroundButtonColor.enabled = true;
		deleteButton.SetActive (true);
        this.galleryTab = galleryTab;
		photoNumber = imageIndex;
    }

	public void HidePhoto()
	{
        photoImage.gameObject.SetActive(false);
	}

	public void ShowPhoto()
	{
        photoImage.gameObject.SetActive(true);
	}

    public void OnShowImage()
    {
        // galleryTab stays null until Initialize runs, so a press before then does nothing.
        if (galleryTab != null)
        {
            galleryTab.ShowGalleryEntry(this);
        }
    }

	public void DeleteButtonPressed()
	{
		galleryTab.DeleteGalleryEntry (this);
	}

	IEnumerator LoadImage(string imagePath)
	{
		WWW loader = new WWW ("file://" + imagePath);
		yield return loader;
        
		Texture2D texture = loader.texture;
		loader.Dispose();
    	photoImage.mainTexture = texture;
        photoImage.height = Mathf.RoundToInt(400f*texture.height/texture.width);
        photoImage.width = 400;
        photoImage.depth = 5;
	}


	public void UpdatePhotoNumber(int newNumber)
	{
		// File.Move throws if a source file is missing or a target already exists. In that case
		// photoNumber is not updated.
		File.Move (Application.persistentDataPath + "/Screenshots/" + "thumbnail_" + photoNumber.ToString ("00") + ".png",
					Application.persistentDataPath + "/Screenshots/" + "thumbnail_" + newNumber.ToString ("00") + ".png");
		
		File.Move (Application.persistentDataPath + "/Screenshots/" + "photo_" + photoNumber.ToString ("00") + ".png",
					Application.persistentDataPath + "/Screenshots/" + "photo_" + newNumber.ToString ("00") + ".png");

		photoNumber = newNumber;
	}


}
