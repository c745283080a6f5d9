/*
 * Captures the main camera view as a full-size photo and a thumbnail PNG in the persistent-data
 * Screenshots folder, shows a fading flash, and opens the album once both files are written and
 * the fade has ended. TakePhoto picks a free slot through ScreenShotName, which stores its index
 * in currentPhoto; the thumbnail name and the album page are then taken from that index. The two
 * capture coroutines and the tween callback each set one of three shared flags, and Update waits
 * for all three.
 */
using System.IO;
using System.Collections;
using UnityEngine;

public class CameraTab : MonoBehaviour {

    public MobileHUD mobileHUD;
	public UISprite Flash;

	/// <summary>
	/// Requested size of the full photo. SaveScreenShot clamps it to the screen, so on a 1024x768
	/// screen the photo is 1024x768.
	/// </summary>
	public int resWidthH = 1228;
	public int resHeightH = 838;

	/// <summary>
	/// Thumbnail size, which is not clamped. SaveScreenShot also compares against this width to
	/// tell a finished thumbnail from a finished full photo.
	/// </summary>
	public int resWidthL = 520;
	public int resHeightL = 392;
	/// <summary>
	/// Number of slots ScreenShotName scans. The default of 18 gives photo_00 to photo_17.
	/// </summary>
	public int PhotoLimit = 18;

	GameObject PopUp;
	int currentPhoto;
	/// <summary>
	/// Blocks a second capture while one is pending. It is cleared only in OnEnable or when no free
	/// slot is found.
	/// </summary>
	bool takingPhoto;

    bool[] thumbPhotoAndAnim = new bool[3]; //Condición de foto  [0]=fotominiatura hecha, [1]=foto original hecha, [2]=flash animacion hecho

    GameObject coinsCount;

	/// <summary>
	/// Clears the flags each time the tab opens, so Update waits for a fresh set of three
	/// completions. Also hides the coin counter if the scene has one.
	/// </summary>
	void OnEnable()
	{
		takingPhoto = false;
		coinsCount = GameObject.Find ("CoinsCount");
		if (coinsCount != null) coinsCount.GetComponent<ShowHideHUD> ().Hide ();
        thumbPhotoAndAnim[0] = false;
        thumbPhotoAndAnim[1] = false;
        thumbPhotoAndAnim[2] = false;

    }

    /// <summary>
    /// Passes the slot index plus one, so photo_04 opens album page 5. The flags stay set until the
    /// next OnEnable, so this call repeats every frame until then.
    /// </summary>
    void Update()
    {
        if(thumbPhotoAndAnim[0] && thumbPhotoAndAnim[1] && thumbPhotoAndAnim[2])
        {
            mobileHUD.ShowAlbum(currentPhoto + 1);
        }
    }

    void TakePhoto()
	{
		// The shutter sound plays even when a capture is already pending and the method returns
		// early.
		AudioManager.Instance.PlayFX ("fx_foto", 0.8f);
		if (!takingPhoto) {
			takingPhoto = true;
		} else
		{
			return;
		}

		// This must run before ScrenShotMiniatureName, because it sets currentPhoto. Null means
		// every slot up to PhotoLimit is taken.
		string name = ScreenShotName ();
		if (name == null) {					
			Debug.Log ("No se pueden hacer mas fotos");
			takingPhoto = false;
			Utils.showPopUp (this.gameObject, "Panel", string.Empty,
				Localization.instance.Get ("PhotoGallery_NoSpaceTitle"),
				Localization.instance.Get ("PhotoGallery_NoSpaceText"),
				true, string.Empty, true, string.Empty, true, false, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);
			return;
		}

		// The flash starts fully opaque and fades to zero over one second. The tween's finish
		// callback sets the third flag.
		Flash.alpha = 1;
		TweenAlpha tweenAlpha = TweenAlpha.Begin(Flash.gameObject, 1.0f, 0.0f);
		EventDelegate.Add(tweenAlpha.onFinished, OnFlashFinished);
        
		StartCoroutine (SaveScreenShot (name, resWidthH, resHeightH));
		StartCoroutine (SaveScreenShot (ScrenShotMiniatureName(), resWidthL, resHeightL, true));
		Debug.Log ("Dos capturas g y m");
		User.AddExperience(100,true);
	}

	/// <summary>
	/// After the frame ends, renders Camera.main into a temporary RenderTexture of the given size
	/// and reads it back as RGB24. It then encodes the pixels as PNG, writes the file, and keeps
	/// the bytes in Utils.screenshot, where the capture that finishes last wins.
	/// </summary>
	IEnumerator SaveScreenShot(string name, int width, int height, bool thumbail = false)
	{
		if (!thumbail) {
			if (width > Screen.width) {
				width = Screen.width;
			}
			if (height > Screen.height) {
				height = Screen.height;
			}
		}

		yield return new WaitForEndOfFrame ();

		RenderTexture rt = new RenderTexture(width, height, 24);
		Camera.main.targetTexture = rt;

		Texture2D screenShot = new Texture2D( width, height, TextureFormat.RGB24, false);
		Camera.main.Render ();
		RenderTexture.active = rt;
		screenShot.ReadPixels( new Rect(0, 0, width, height), 0, 0);
		screenShot.Apply();

		// The camera target and the active texture are released before rt is destroyed, so the
		// camera stops rendering into a freed texture.
		Camera.main.targetTexture = null;
		RenderTexture.active = null;
		Destroy (rt);

		byte[] bytes = screenShot.EncodeToPNG();
		Destroy (screenShot);
		Utils.screenshot = bytes;
		File.WriteAllBytes(name, bytes);

		if (width == resWidthL) {
			Debug.Log ("Thumb hecho");
            thumbPhotoAndAnim[0] = true;
        } else {
			Debug.Log ("Foto hecha");
            thumbPhotoAndAnim[1] = true;
        }
	}

	/// <summary>
	/// Returns the first missing photo_NN.png and creates the folder if needed. If photo_00 and
	/// photo_01 exist, it returns photo_02 even when higher slots are also free.
	/// </summary>
	string ScreenShotName()
	{
		if (!Directory.Exists (Application.persistentDataPath + "/Screenshots/")) {
			Directory.CreateDirectory (Application.persistentDataPath + "/Screenshots/");
			Debug.Log ("Creamos el directorio");
		}

		string path = Application.persistentDataPath + "/Screenshots/";

		for (int i = 0; i < PhotoLimit; i++) {
			if (!File.Exists (path + "photo_" + i.ToString ("00") + ".png")) {
				currentPhoto = i;
				return path + "photo_" + i.ToString ("00") + ".png";
			}
		}
		return null;
	}

	/// <summary>
	/// Pairs with the last photo name because it reads currentPhoto.
	/// </summary>
	string ScrenShotMiniatureName()
	{
		if (!Directory.Exists (Application.persistentDataPath + "/Screenshots/")) {
			Directory.CreateDirectory (Application.persistentDataPath + "/Screenshots/");
		}

		string path = Application.persistentDataPath + "/Screenshots/";

		return path + "thumbnail_" + currentPhoto.ToString ("00") + ".png";
	}

	public void OnFlashFinished()
	{		
		Debug.Log ("Flash terminado");
        thumbPhotoAndAnim[2] = true;
    }

    public void OnMenuPressed()
	{
        mobileHUD.CloseCameraTab();
    }
}
