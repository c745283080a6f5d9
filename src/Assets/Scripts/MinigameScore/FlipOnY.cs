/*
 * Shows one of two face objects depending on the target's Y rotation. FlipNow starts a
 * TweenRotation toward a given Y angle, and Update swaps the faces as the angle changes, using
 * half the last flip amount as the threshold.
 */
using UnityEngine;

public class FlipOnY : MonoBehaviour {

	public Transform targetTransform;
	public GameObject positiveFace;
	public GameObject negativeFace;
	
	private float lastRotation = 0.0f;
	
	private float duration = 0.2f;
	private float amount =  180.0f;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
		float y = targetTransform.rotation.eulerAngles.y;
		while(y >= 360)
			y -= 360;

		if(lastRotation != y)
		{	
			Debug.Log("rotando");
			// With amount 180 the threshold is 90: y=120 shows the negative face, y=30 the
			// positive one, and exactly 90 hides both.
			if(y > amount/2)
			{
				negativeFace.SetActive(true);
				positiveFace.SetActive(false);
			}
			else if (y < amount/2)
			{
				positiveFace.SetActive(true);
				negativeFace.SetActive(false);
			}
			else
			{
				negativeFace.SetActive(false);
				positiveFace.SetActive(false);

			}
			lastRotation = y;


		}
	}
	

    public void FlipNow(float dur, float amnt)
    {

        if (targetTransform != null)
        {
            duration = dur;
            amount = amnt;

            TweenRotation tr = targetTransform.GetComponent<TweenRotation>();

            if (tr != null)
            {
                // Removes the old tween at once, so only the new one drives the rotation.
                DestroyImmediate(tr);
            }

            tr = targetTransform.gameObject.AddComponent<TweenRotation>();

            tr.duration = dur;
            // The tween starts from the current Y angle.
            tr.from = new Vector3(tr.from.x, targetTransform.rotation.eulerAngles.y, tr.from.z);
            tr.to = new Vector3(tr.to.x, amnt, tr.to.z);


        }

    }
		
}
