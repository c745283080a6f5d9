/*
 * Menu panel whose buttons play a click sound, then open the gallery list or camera HUD prefab, or
 * restore the managed HUD elements. Each button then removes the panel.
 */
using UnityEngine;

public class MobilePanel : MonoBehaviour 
{

	public GameObject GalleryListPrefab;
	public GameObject GalleryCameraPrefab;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	public void ShowGallery()
	{
		AudioManager.Instance.PlayFX ("fx_button", 0.8f);

		HUDManager.Instance.InstantiateHUDPrefab (GalleryListPrefab, "GalleryList");
		
		// DestroyImmediate removes the panel within this same call instead of at the end of the
		// frame.
		DestroyImmediate (gameObject);
	}

	public void ShowCamera()
	{
		AudioManager.Instance.PlayFX("fx_button", 0.8f);

		HUDManager.Instance.InstantiateHUDPrefab (GalleryCameraPrefab, "GalleryCamera");
		
		DestroyImmediate (gameObject);
	}
	
	public void Close()
	{
		AudioManager.Instance.PlayFX("fx_button", 0.8f);

		HUDManager.Instance.ShowManagedHUDElements(true);

		DestroyImmediate (gameObject);
	}

}
