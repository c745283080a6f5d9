/*
 * Has the attached GalleryTab react each time this component becomes enabled.
 */
using UnityEngine;

public class GalleryTabScroll : MonoBehaviour {

	public GalleryTab galleryTab;

	void OnEnable() {
		galleryTab.OnScrollEnabled();
	}
}
