/*
 * Counts down from the seconds passed to StartCounter, once per frame, and writes two-digit
 * minutes and seconds into two separate labels. When the count passes zero it is clamped, counting
 * stops, and the listener is sent TimeCounterFinished once.
 */
using UnityEngine;
using System;

public class TimeCounter : MonoBehaviour {
    public UILabel minutesLabel;
    public UILabel secondsLabel;

	private float remainingSeconds;
    private bool counting = false;

    private GameObject listener;

    public void StartCounter(double remainingseconds, GameObject listener)
    {
        this.listener = listener;
        remainingSeconds = (float)remainingseconds;
        counting = true;
    }


	// Update is called once per frame
	void Update () {
        if (counting)
        {
            remainingSeconds -= Time.deltaTime;

            // The clamp makes the last frame show 00 00, and clearing counting means the listener
            // is notified only once.
            if (remainingSeconds < 0)
            {
                remainingSeconds = 0;
                counting = false;
                if (listener != null)
                {
                    listener.SendMessage("TimeCounterFinished", SendMessageOptions.DontRequireReceiver);
                }
            }

            TimeSpan t = TimeSpan.FromSeconds(remainingSeconds);
            // e.g. 125.4 s gives Minutes 2 and Seconds 5, so "0205": characters 0 and 1 go to
            // minutesLabel and 2 and 3 to secondsLabel. Whole hours go into TimeSpan.Hours and are
            // not shown.
            string time = string.Format("{0:00}{1:00}", t.Minutes, t.Seconds);
            minutesLabel.text = string.Empty + time[0] + time[1];
            secondsLabel.text = string.Empty + time[2] + time[3];
        }
    }
}
