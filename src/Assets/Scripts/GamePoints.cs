/*
 * Shows a floating score label over an object. Init anchors it and picks the success colour for a
 * positive value or the fail colour otherwise, zero included. It then plays a rise tween and a
 * fade-in tween from the start.
 */
using UnityEngine;

public class GamePoints : MonoBehaviour {

	public Color color_success;
	public Color color_fail;

	public UILabel value_label;
	public TweenPosition tp;
	public TweenColor tc;
	public AttachPanelToObject ao;

	// Use this for initialization
	void Start () {
	
	}
	

	public void Init(GameObject attachGO, int value)
	{

		ao.Init(attachGO.transform,AttachPanelToObject.AnchorPointOptions.top, Vector3.zero);

		tp.from = Vector3.zero;
		tp.to = new Vector3(0,100,0);
		tp.method = UITweener.Method.EaseOut;
		tp.duration = 1.2f;

		tc.method = UITweener.Method.EaseInOut;
		tc.duration = 1.0f;

		if(value > 0)
		{
			tc.from = color_success;
			// A starting alpha of zero makes the label fade in to the full colour.
			tc.from.a = 0;
			tc.to = color_success;
		}
		else
		{
			tc.from = color_fail;
			tc.from.a = 0;
			tc.to = color_fail;
		}

		value_label.text = value.ToString();

		tp.ResetToBeginning();
		tc.ResetToBeginning();
		tp.PlayForward();
		tc.PlayForward();

	}

	public void Finish()
	{
		Destroy(gameObject);
	}

}
