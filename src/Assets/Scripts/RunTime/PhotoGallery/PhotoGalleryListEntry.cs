/*
 * One gallery row: Init stores the photo path and listener and points the photo icon's button at
 * the listener's OpenPhoto; DeletePhoto plays a click sound, then hands the path to the listener's
 * PhotoGalleryList.
 */
using UnityEngine;
using DG.Tweening;

public class PhotoGalleryListEntry : MonoBehaviour
{
    public GameObject background;
    public GameObject photoIcon;
    public GameObject lockIcon;
    public GameObject unlockIcon;
    public GameObject trashIcon;

    string photoPath;
    GameObject listener;

    public void Init(string photoPath, GameObject listener)
    {
        this.photoPath = photoPath;
        this.listener = listener;

        UIButtonMessage uiButton = photoIcon.GetComponent<UIButtonMessage>();
        uiButton.target = listener;
        uiButton.functionName = "OpenPhoto";
    }

    public void DeletePhoto()
    {
        AudioManager.Instance.PlayFX("fx_button", 0.8f);

        // Init must run first, or listener is null here.
        listener.GetComponent<PhotoGalleryList>().DeletePhoto(photoPath);
    }
}
