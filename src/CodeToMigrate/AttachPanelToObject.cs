/*
 * Keeps a UI element placed over a world object on screen. Init parents it under the scene's
 * "Panel" object and stores the followed transform, the anchor side and an extra offset.
 * UpdatePosition turns an anchor point on the followed object into main-camera viewport
 * coordinates, then into UI-camera world space. Update repeats this only when the followed
 * position, the main camera's zoom or the main camera's position changed since the last placement.
 */
using UnityEngine;

public class AttachPanelToObject : MonoBehaviour {
	
	public enum AnchorPointOptions{top = 0,bottom = 1,left = 2,right = 3,center = 4}
	
	private Transform FollowedTransform;
	private AnchorPointOptions AnchorPoint;
	private Vector3 ExtraOffset = Vector3.zero;
	
	private SpriteRenderer sRender;
	
	/// <summary>
	/// Inputs recorded by the last UpdatePosition; Update compares against them so it can skip
	/// recomputing when nothing has moved.
	/// </summary>
	private Vector3 lastPosition = Vector3.zero;
	private float lastZoom = 1;
	private Vector3 lastPan = Vector3.zero;
	
	private Vector3 offset = Vector3.zero;
	
	/// <summary>
	/// Forces one placement on the first Update that finds a target and both cameras, which covers
	/// an Init made before the cameras existed.
	/// </summary>
	private bool firstTime = true;
	
	void Start () {

	}
	
	public void Init(Transform followedTransform, AnchorPointOptions anchorPoint, Vector3 extraOffset) {
		// The element stays hidden while it is reparented and positioned, and is shown again at
		// the end of Init.
		NGUITools.SetActive(this.gameObject, false);
		
		FollowedTransform = followedTransform;
		AnchorPoint = anchorPoint;
		ExtraOffset = extraOffset;
		
		GameObject panel = GameObject.Find("Panel");
		transform.parent = panel.transform;	
		this.transform.localScale = new Vector3(1,1,1f);
		
		sRender = FollowedTransform.GetComponent<SpriteRenderer>();
		
		if (FollowedTransform != null && Camera.main != null && UICamera.currentCamera != null) {
			UpdatePosition();
		}
		
		NGUITools.SetActive(this.gameObject, true);
	}
	
	void Update() {
		if (FollowedTransform == null || Camera.main == null || UICamera.currentCamera == null) {
			return;
		}
		
		if (firstTime) {
			UpdatePosition();
			firstTime = false;
		}
		
		if (lastZoom != Camera.main.orthographicSize || lastPosition != FollowedTransform.position || lastPan != Camera.main.transform.position) {
			UpdatePosition ();
		}
	}
	
	/// <summary>
	/// The anchor offset comes from the sprite bounds, in sprite-local units without the
	/// transform's scale. For example, bounds (-1,-0.5) to (1,0.5) with top give (0,0.5); a target
	/// at (3,2) with extra offset (0,0.2) then yields (3,2.7,0).
	/// </summary>
	public void UpdatePosition() {
		if (sRender != null) {
			if (AnchorPoint == AnchorPointOptions.top) {
				offset = new Vector3((sRender.sprite.bounds.min.x+sRender.sprite.bounds.max.x)/2f,sRender.sprite.bounds.max.y,0f);
			}
			else if (AnchorPoint == AnchorPointOptions.right) {
				offset = new Vector3(sRender.sprite.bounds.max.x,(sRender.sprite.bounds.min.y+sRender.sprite.bounds.max.y)/2f,0f);
			}
			else if (AnchorPoint == AnchorPointOptions.bottom) {
				offset = new Vector3((sRender.sprite.bounds.min.x+sRender.sprite.bounds.max.x)/2f,sRender.sprite.bounds.min.y,0f);
			}
			else if (AnchorPoint == AnchorPointOptions.left) {
				offset = new Vector3(sRender.sprite.bounds.min.x,(sRender.sprite.bounds.min.y+sRender.sprite.bounds.max.y)/2f,0f);
			}
			else if (AnchorPoint == AnchorPointOptions.center) {
				offset = new Vector3((sRender.sprite.bounds.min.x+sRender.sprite.bounds.max.x)/2f,(sRender.sprite.bounds.min.y+sRender.sprite.bounds.max.y)/2f,0f);
			}
		}
		else {
			// Without a sprite renderer, fixed offsets are used: top lifts the point by 2 units,
			// center by 1, and the other sides add nothing.
			if (AnchorPoint == AnchorPointOptions.top) {
				offset = new Vector3(0,2f,0f);
			}
			else if (AnchorPoint == AnchorPointOptions.right) {
				offset = new Vector3(0,0,0f);
			}
			else if (AnchorPoint == AnchorPointOptions.bottom) {
				offset = new Vector3(0,0,0f);
			}
			else if (AnchorPoint == AnchorPointOptions.left) {
				offset = new Vector3(0,0,0f);
			}
			else if (AnchorPoint == AnchorPointOptions.center) {
				offset = new Vector3(0,1,0f);
			}
		}
		
		Vector3 coordinates = new Vector3(FollowedTransform.position.x + offset.x + ExtraOffset.x, FollowedTransform.position.y + offset.y + ExtraOffset.y,0f);
		// Using the same viewport fraction on both cameras keeps the element over the object on
		// screen, and z is zeroed to keep it on the UI plane.
		coordinates = Camera.main.WorldToViewportPoint(coordinates);
		coordinates = UICamera.currentCamera.ViewportToWorldPoint(coordinates);
		coordinates.z = 0;

		transform.position = coordinates;
		
		lastPosition = FollowedTransform.position;
		lastZoom = Camera.main.orthographicSize;
		lastPan = Camera.main.transform.position;
	}
}
