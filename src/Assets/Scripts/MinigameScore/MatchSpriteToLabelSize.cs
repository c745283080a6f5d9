/*
 * Every frame, resizes a sprite to its label's size plus padding, writing only when the label's
 * width or height has changed since the last check.
 */
using UnityEngine;

public class MatchSpriteToLabelSize : MonoBehaviour {

	public UILabel Label;
	public UISprite Sprite;
	public float paddingX;
	public float paddingY;

	private Vector3 lastLabelSize;

	// Use this for initialization
   	void Start () {

		   lastLabelSize = new Vector3(0,0,0);

	}
	
	// Update is called once per frame
	void Update () {
     
     RefreshNow();

	}
	
	public void RefreshNow()
	{

		Vector3 currentLabelSize = new Vector3(Label.width,Label.height,1);
	
		if(lastLabelSize != currentLabelSize)
		{
		lastLabelSize = currentLabelSize;

		currentLabelSize.x += paddingX;
		currentLabelSize.y += paddingY;

		// Padding is added as floats and then truncated, so 0.5 padding on a label 40 wide still
		// gives 40.
		Sprite.width = (int)currentLabelSize.x;
		Sprite.height = (int) currentLabelSize.y;

		}

	
	}
}
