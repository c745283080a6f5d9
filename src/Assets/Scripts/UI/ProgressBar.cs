// A progress bar (level, experience): NGUI's UIProgressBar set from a 0..1 fraction.
public class ProgressBar : UIProgressBar
{
	public void SetPercentage(float percentage)
	{
		// Takes a 0..1 fraction despite its name, so 45% is 0.45. NGUI clamps the value to 0..1.
		value = percentage;
	}
}
