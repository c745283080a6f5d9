/*
 * Fills a fixed grid of slot entries with thumbnails from the Screenshots folder, and handles
 * opening and deleting them. Each refresh first marks every slot locked, unlocks the first
 * purchasedSlots, then loads each thumbnail in ordinal order into the slot at the same position.
 * The loading coroutine then switches that slot to picture and trash icons. A delete request
 * stores the path and asks through a popup. On yes it removes the thumbnail and its photo,
 * renumbers the rest to 00, 01 and so on, and shifts descriptions to match before refreshing.
 * Opening a slot hands its number to a new PhotoGalleryInfo and destroys the list.
 */
using System;
using System.IO;
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

public class PhotoGalleryList : MonoBehaviour
{
    public GameObject photoGalleryInfoPrefab;

    public PhotoGalleryListEntry[] photos;

    /// <summary>
    /// Holds the thumbnail path between DeletePhoto and the popup answer; onNo clears it.
    /// </summary>
    string pathToDelete;
    /// <summary>
    /// Must not exceed photos.Length, or the unlocking loop indexes past the array.
    /// </summary>
    public int purchasedSlots = 3;

    void Start()
    {
        UpdatePhotos();
    }

    void Update()
    {
    }

    void UpdatePhotos()
    {
        for (int i = 0; i < photos.Length; ++i)
        {
            NGUITools.SetActive(photos[i].background, true);
            NGUITools.SetActive(photos[i].photoIcon, false);
            NGUITools.SetActive(photos[i].lockIcon, true);
            NGUITools.SetActive(photos[i].unlockIcon, false);
            NGUITools.SetActive(photos[i].trashIcon, false);
        }

        // Slots beyond purchasedSlots stay locked unless a thumbnail is loaded into them.
        for (int i = 0; i < purchasedSlots; ++i)
        {
            NGUITools.SetActive(photos[i].background, true);
            NGUITools.SetActive(photos[i].photoIcon, false);
            NGUITools.SetActive(photos[i].lockIcon, false);
            NGUITools.SetActive(photos[i].unlockIcon, true);
            NGUITools.SetActive(photos[i].trashIcon, false);
        }

        if (Directory.Exists(Application.persistentDataPath + "/Screenshots"))
        {
            DirectoryInfo d = new DirectoryInfo(Application.persistentDataPath + "/Screenshots");
            // The ?? pattern matches only names with exactly two characters there, such as
            // thumbnail_07.png. The sort makes slot i show the i-th lowest name.
            FileInfo[] thumbnails = d.GetFiles("thumbnail_??.png");
            Array.Sort(thumbnails, (a, b) => string.CompareOrdinal(a.Name, b.Name));

            for (int i = 0; i < thumbnails.Length; i++)
            {
                // Thumbnails beyond the last slot are only logged.
                if (photos.Length > i)
                {
                    Debug.Log(thumbnails[i].Name);
                    Debug.Log(thumbnails[i].FullName);

                    // Each load runs as its own coroutine, so slots fill in as their files finish
                    // reading.
                    StartCoroutine(LoadImage(thumbnails[i].FullName, i));
                }
                else
                {
                    Debug.Log("Buy Memory Card");
                }
            }
        }
    }

    public IEnumerator LoadImage(string imagePath, int photoIndex)
    {
        WWW loader = new WWW("file://" + imagePath);

        yield return loader;

        Texture2D texture = loader.texture;

        // The slot switches from placeholder to picture and trash icons only once its image has
        // arrived.
        photos[photoIndex].photoIcon.GetComponent<UITexture>().mainTexture = texture;

        photos[photoIndex].Init(imagePath, this.gameObject);


        NGUITools.SetActive(photos[photoIndex].background, false);
        NGUITools.SetActive(photos[photoIndex].photoIcon, true);
        NGUITools.SetActive(photos[photoIndex].lockIcon, false);
        NGUITools.SetActive(photos[photoIndex].unlockIcon, false);
        NGUITools.SetActive(photos[photoIndex].trashIcon, true);
    }

    #region popup

    public void onYes(string token)
    {
        if (token == "DeletePhoto")
        {
            // The matching full-size photo path is found by swapping the prefix.
            string photoPathToDelete = pathToDelete.Replace("thumbnail_", "photo_");

            // The files are deleted only when both exist. Otherwise nothing is removed, but
            // renumbering still runs.
            if (File.Exists(pathToDelete) && File.Exists(photoPathToDelete))
            {
                File.Delete(pathToDelete);
                File.Delete(photoPathToDelete);
            }
            else
            {
                Debug.Log("ERROR");
            }

            DirectoryInfo d = new DirectoryInfo(Application.persistentDataPath + "/Screenshots");
            FileInfo[] thumbnails = d.GetFiles("thumbnail_??.png");
            FileInfo[] photos = d.GetFiles("photo_??.png");
            Array.Sort(thumbnails, (a, b) => string.CompareOrdinal(a.Name, b.Name));
            Array.Sort(photos, (a, b) => string.CompareOrdinal(a.Name, b.Name));

            // Renaming pairs the two sorted lists one to one. When their counts differ, nothing is
            // renamed.
            if (thumbnails.Length == photos.Length)
            {
                for (int i = 0; i < thumbnails.Length; i++)
                {
                    // The number between '_' and '.' must match within each pair before both files
                    // are renamed to position i. After deleting 01 from 00, 01 and 02, the
                    // remaining 00 and 02 become 00 and 01.
                    if (Convert.ToInt32(thumbnails[i].Name.Split(new[] { '_', '.' })[1]) == Convert.ToInt32(photos[i].Name.Split(new[] { '_', '.' })[1]))
                    {
                        File.Move(thumbnails[i].FullName, thumbnails[i].DirectoryName + "/thumbnail_" + i.ToString("00") + ".png");
                        File.Move(photos[i].FullName, photos[i].DirectoryName + "/photo_" + i.ToString("00") + ".png");
                    }
                    else
                    {
                        Debug.Log("ERROR");
                    }
                }
            }
            else
            {
                Debug.Log("ERROR");
            }

            // the viewer keys a description by the photo's place (number + 1): the later ones move down with their photos
            for (int i = Convert.ToInt32(Path.GetFileName(pathToDelete).Split(new[] { '_', '.' })[1]) + 1; i <= thumbnails.Length; i++)
            {
                // The loop starts one past the deleted file's number. Deleting 01 when three
                // existed gives i from 2 to 2, so Photo_2 takes Photo_3's text. Photo_3 is then
                // removed, being the new count plus one.
                PlayerPrefs.SetString("Photo_" + i + "_Description", PlayerPrefs.GetString("Photo_" + (i + 1) + "_Description", Localization.instance.Get("PhotoGallery_WriteText")));
            }
            PlayerPrefs.DeleteKey("Photo_" + (thumbnails.Length + 1) + "_Description");

            UpdatePhotos();
        }
    }

    public void onNo(string token)
    {
        if (token == "DeletePhoto")
        {
            pathToDelete = null;
        }
    }

    public void DeletePhoto(string path)
    {
        AudioManager.Instance.PlayFX("fx_papelera", 0.8f);

        pathToDelete = path;

        Utils.showPopUp(gameObject, "Panel", "DeletePhoto", "Delete Photo", "Do you want DELETE this photo?", false, string.Empty, false, string.Empty, true, true, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);
    }

    #endregion


    public void OpenPhoto(GameObject source)
    {
        AudioManager.Instance.PlayFX("fx_button", 0.8f);

        string photoButtonName = source.transform.parent.name;
        // Takes the text after the last '_' in the parent object's name and passes it to Init as
        // the starting photo number. A name that doesn't end in digits makes Convert.ToInt32
        // throw.
        string startingPhotoIndex = photoButtonName.Substring(photoButtonName.LastIndexOf("_")+1);

        GameObject photoGalleryInfo = HUDManager.Instance.InstantiateHUDPrefab(photoGalleryInfoPrefab, "photoInfo");
        // Init runs here, before the new viewer's Start, so the viewer opens on this photo.
        photoGalleryInfo.GetComponent<PhotoGalleryInfo>().Init(Convert.ToInt32(startingPhotoIndex));

        DestroyImmediate(this.gameObject);
    }

    public void Back()
    {
        AudioManager.Instance.PlayFX("fx_button", 0.8f);
        HUDManager.Instance.ShowMobilePanel();
        
        DestroyImmediate(this.gameObject);
    }

    public void Close()
    {
        AudioManager.Instance.PlayFX("fx_button", 0.8f);
        HUDManager.Instance.ShowManagedHUDElements(true);

        DestroyImmediate(this.gameObject);
    }
}
