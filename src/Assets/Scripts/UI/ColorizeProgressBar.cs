/*
 * Recolors the progress bar's foreground sprite whenever the bar's value changes. It blends the
 * empty color into the medium color over 0 to 0.5, and the medium color into the filled color over
 * 0.5 to 1.
 */
using UnityEngine;

public class ColorizeProgressBar : MonoBehaviour {
	public Color emptyColor;
	public Color mediumColor;
	public Color filledColor;
	
	private UIProgressBar progressBar;
	/// <summary>
	/// Starts at -1 so that the first Update with a normal value from 0 to 1 applies a color.
	/// </summary>
	private float previousValue = -1;
	
	
	// Use this for initialization
	void Start () {
		progressBar = GetComponent<UIProgressBar>();
	}
	
	// Update is called once per frame
	void Update () {
		if (progressBar != null) {
			float v = progressBar.value;
			if (previousValue != v) {
				previousValue = v;
				
				UISprite s = progressBar.foregroundWidget as UISprite;
				Color c;
				if (v < 0.5f) {
					c = new Color(
						(1f - v * 2f) * emptyColor.r + v * 2f * mediumColor.r,
						(1f - v * 2f) * emptyColor.g + v * 2f * mediumColor.g,
						(1f - v * 2f) * emptyColor.b + v * 2f * mediumColor.b,
						(1f - v * 2f) * emptyColor.a + v * 2f * mediumColor.a);
				} else {
					// Shifts v into the 0 to 0.5 range so that v*2 is the blend weight. For
					// example, 0.75 becomes 0.25, which gives an even mix of medium and filled.
					v -= 0.5f;
					c = new Color(
						(1f - v * 2f) * mediumColor.r + v * 2f * filledColor.r,
						(1f - v * 2f) * mediumColor.g + v * 2f * filledColor.g,
						(1f - v * 2f) * mediumColor.b + v * 2f * filledColor.b,
						(1f - v * 2f) * mediumColor.a + v * 2f * filledColor.a);
				}
				s.color = c;
			}
		}
	}
}
