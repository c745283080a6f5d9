/*
 * Shows one saved screenshot at a time from the Screenshots folder under the persistent data path,
 * with a description for each photo kept in PlayerPrefs. Start scans the folder into
 * texturesPaths, which is 0-based and sorted by ordinal name, then opens the photo number given to
 * Init, clamped to the count. Photo numbers shown to the user and used in description keys are
 * 1-based. Next and Previous step that number within 1..total and refresh the title, the
 * description and the texture, and the image arrives later through a coroutine. Deleting renames
 * later photos and thumbnails down one place, shifts their descriptions to match, then rescans.
 */
using System;
using System.IO;
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

public class PhotoGalleryInfo : MonoBehaviour
{
    public UILabel photoTitle;

    public GameObject photoCameraPrefab;

    public GameObject photoGalleryListPrefab;

    public GameObject photoLogo;

    public UISprite noPhotoIcon;

    public UITexture photoTexture;

    public UIInput photoDescriptionInput;

    /// <summary>
    /// The 1-based photo to open first. Init must set it before Start runs, because GetPhotosList
    /// reads it there.
    /// </summary>
    int startingPhotoNumber = 1;
    int currentPhotoNumber = 1;
    int totalPhotoNumber = 3;

    /// <summary>
    /// Maps a 0-based position in the sorted file list to the file's full path. Only GetPhotosList
    /// fills it, after a Clear, so its keys run from 0 to count-1.
    /// </summary>
    Dictionary<int, string> texturesPaths = new Dictionary<int, string>();

    public void Init(int startingPhotoNumber)
    {
        this.startingPhotoNumber = startingPhotoNumber;
    }

    void Start()
    {
        // These are reset so that, when the Screenshots folder is missing, the title reads 0 / 0
        // and the navigation buttons return early.
        currentPhotoNumber = 0;
        totalPhotoNumber = 0;

        GetPhotosList();
    }

    void UpdatePhotoTitle()
    {
        // For photo 2 of 5 this gives the localized word followed by "2 / 5".
        photoTitle.text = Localization.instance.Get("PhotoGallery_Photo") + ' ' + currentPhotoNumber + ' ' + '/' + ' ' + totalPhotoNumber;
    }

    void UpdatePhotoLabel()
    {
        // Keys are 1-based, so photo 3 reads Photo_3_Description. A key never written yields the
        // localized placeholder text.
        string desc = PlayerPrefs.GetString("Photo_" + currentPhotoNumber + "_Description", Localization.instance.Get ("PhotoGallery_WriteText"));

        Debug.Log("label: " + desc);

        photoDescriptionInput.value = desc;
    }

    void UpdatePhoto()
    {
        // currentPhotoNumber is 1-based and the dictionary is 0-based, hence the -1. Callers must
        // keep the number within 1..totalPhotoNumber.
        StartCoroutine(LoadImage(texturesPaths[currentPhotoNumber - 1]));
    }

    void GetPhotosList()
    {
        texturesPaths.Clear();

        if (Directory.Exists(Application.persistentDataPath + "/Screenshots"))
        {
            DirectoryInfo d = new DirectoryInfo(Application.persistentDataPath + "/Screenshots");
            FileInfo[] Files = d.GetFiles("photo*.png");
            // Ordinal name order fixes the numbering: photo_00, photo_01 and photo_02 become
            // photos 1, 2 and 3.
            Array.Sort(Files, (a, b) => string.CompareOrdinal(a.Name, b.Name));

            totalPhotoNumber = Files.Length;

            for (int i = 0; i < totalPhotoNumber; i++)
            {
                Debug.Log("FOTOS: " + totalPhotoNumber);

                texturesPaths.Add(i, Files[i].FullName);
            }

            if (texturesPaths.Count > 0)
            {
                NGUITools.SetActive(photoTexture.gameObject, true);
                NGUITools.SetActive(photoLogo.gameObject, true);
                NGUITools.SetActive(photoDescriptionInput.gameObject.gameObject, true);
                NGUITools.SetActive(noPhotoIcon.gameObject, false);

                // Clamping keeps a stale start valid: 5 with only 3 files opens photo 3. After a
                // delete, the viewer reopens here at this start value, not at the deleted
                // position.
                if (startingPhotoNumber > totalPhotoNumber)
                {
                    startingPhotoNumber = totalPhotoNumber;
                }
                currentPhotoNumber = startingPhotoNumber;

                UpdatePhoto();
                UpdatePhotoLabel();
            }
            else
            {
                NGUITools.SetActive(photoTexture.gameObject, false);
                NGUITools.SetActive(photoLogo.gameObject, false);
                NGUITools.SetActive(photoDescriptionInput.gameObject.gameObject, false);
                NGUITools.SetActive(noPhotoIcon.gameObject, true);

                currentPhotoNumber = 0;
                totalPhotoNumber = 0;
            }
        }

        UpdatePhotoTitle();
    }

    public IEnumerator LoadImage(string imagePath)
    {
        WWW loader = new WWW("file://" + imagePath);

        yield return loader;

        Texture2D texture = loader.texture;

        photoTexture.mainTexture = texture;
    }

    public void NextPhoto()
    {
        AudioManager.Instance.PlayFX("fx_button", 0.8f);

        // With no photos the click sound still plays, but nothing else happens. Stepping clamps
        // instead of wrapping, so at the last photo the same image is reloaded.
        if (totalPhotoNumber == 0) return;

        currentPhotoNumber++;

        if (currentPhotoNumber > totalPhotoNumber)
        {
            currentPhotoNumber = totalPhotoNumber;
        }

        UpdatePhotoTitle();

        UpdatePhotoLabel();

        UpdatePhoto();
    }

    public void PreviousPhoto()
    {
        AudioManager.Instance.PlayFX("fx_button", 0.8f);

        if (totalPhotoNumber == 0) return;

        currentPhotoNumber--;

        if (currentPhotoNumber < 1)
        {
            currentPhotoNumber = 1;
        }

        UpdatePhotoTitle();

        UpdatePhotoLabel();

        UpdatePhoto();
    }

    public void TakePhoto()
    {
        AudioManager.Instance.PlayFX("fx_button", 0.8f);

        GameObject canvas = GameObject.Find("Panel");
        if (canvas == null)
        {
            Debug.LogError("Parent Panel not found!!! ");
            return;
        }

        GameObject photoCameraHUD = Instantiate(photoCameraPrefab) as GameObject;
        // Scale and position are reset after parenting so the HUD sits at the panel's origin at
        // its own size. This viewer is then destroyed, handing the screen over.
        photoCameraHUD.transform.parent = canvas.transform;
        photoCameraHUD.transform.localScale = Vector3.one;
        photoCameraHUD.transform.localPosition = Vector3.zero;

        DestroyImmediate(this.gameObject);
    }

    public void OnSubmitPhotoDescription()
    {
        // Trailing '|' characters are stripped before the check. Text equal to the placeholder is
        // not stored, so an untouched field leaves no key.
        string desc = photoDescriptionInput.value.TrimEnd('|');

        if(desc != Localization.instance.Get ("PhotoGallery_WriteText")) {
            Debug.Log("desc for " + currentPhotoNumber + ": " + desc);

            PlayerPrefs.SetString("Photo_" + currentPhotoNumber + "_Description", desc);
        }
    }

    public void Back()
    {
        AudioManager.Instance.PlayFX("fx_button", 0.8f);

        HUDManager.Instance.InstantiateHUDPrefab(photoGalleryListPrefab, "PhotoGalleryList");

        DestroyImmediate(this.gameObject);
    }

    public void Close()
    {
        AudioManager.Instance.PlayFX("fx_button", 0.8f);

        HUDManager.Instance.ShowManagedHUDElements(true);

        DestroyImmediate(this.gameObject);
    }

    #region popup

    public void onYes(string token)
    {
        if (token == "DeletePhoto")
        {
            // Worked example with three photos and photo 2 shown: path index 1 and its thumbnail
            // are deleted. Files then holds 2 entries, so the loop moves path 2 onto path 1.
            string photoPath = texturesPaths[currentPhotoNumber - 1];
            File.Delete(photoPath);

            string thumbnailPath = photoPath.Replace("photo_", "thumbnail_");
            File.Delete(thumbnailPath);

            DirectoryInfo d = new DirectoryInfo(Application.persistentDataPath + "/Screenshots");
            FileInfo[] Files = d.GetFiles("photo*.png");

            // Each later file is moved into the path of the one before it, with photo and
            // thumbnail moved together, so the names stay contiguous. Files.Length is the count
            // after the deletion, so i + 1 reaches the last key of texturesPaths.
            for (int i = currentPhotoNumber-1; i < Files.Length; i++)
            {
                string f1 = texturesPaths[i + 1];
                string f2 = texturesPaths[i];

                File.Move(f1, f2);
                File.Move(f1.Replace("photo_", "thumbnail_"), f2.Replace("photo_", "thumbnail_"));
            }

            // Descriptions follow their files down one place. In the example, Photo_2 takes
            // Photo_3's text, and Photo_3 takes the unset Photo_4, which gives the placeholder.
            // Then key 3, the old last place, is removed.
            for (int i = currentPhotoNumber; i <= texturesPaths.Count; i++)
            {
                string desc = PlayerPrefs.GetString("Photo_" + (i + 1) + "_Description", Localization.instance.Get("PhotoGallery_WriteText"));
                PlayerPrefs.SetString("Photo_" + i + "_Description", desc);
            }

            PlayerPrefs.DeleteKey("Photo_" + texturesPaths.Count + "_Description");

            // The rescan rebuilds texturesPaths, the counts, the title and the displayed photo.
            GetPhotosList();
        }
    }

    public void onNo(string token)
    {
        if (token == "DeletePhoto")
        {

        }
    }

    public void DeletePhoto()
    {
        // The popup is shown only when there is something to delete. Its token "DeletePhoto" is
        // the one that onYes and onNo check.
        if (totalPhotoNumber < 1) return;

        Utils.showPopUp(gameObject, "Panel", "DeletePhoto", "Delete Photo", "Do you want DELETE this photo?", false, string.Empty, false, string.Empty, true, true, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);
    }

    #endregion
}
