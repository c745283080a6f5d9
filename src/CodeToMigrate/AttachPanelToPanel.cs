/*
 * Anchors a UI element under "Panel" to another panel's side through an NGUI UIAnchor added at
 * runtime.
 */
using UnityEngine;

public class AttachPanelToPanel : MonoBehaviour {

	public void Init(GameObject followedPanel, UIAnchor.Side anchorSide, Vector2 relativeOffset, Vector2 pixelOffset) {
		NGUITools.SetActive(this.gameObject, false);
		
		GameObject panel = GameObject.Find("Panel");
		transform.parent = panel.transform;	
		this.transform.localScale = new Vector3(1,1,1f);
		
		UIAnchor uiAnchor = this.gameObject.AddComponent<UIAnchor>();
		// With runOnlyOnce off, the anchor keeps recomputing so it tracks the followed panel.
		uiAnchor.runOnlyOnce = false;
		uiAnchor.container = followedPanel;
		uiAnchor.side = anchorSide;
		uiAnchor.relativeOffset = relativeOffset;
		uiAnchor.pixelOffset = pixelOffset;
		
		NGUITools.SetActive(this.gameObject, true);
	}
}
