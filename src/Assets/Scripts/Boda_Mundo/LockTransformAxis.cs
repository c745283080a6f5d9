using UnityEngine;

/// <summary>
/// Keeps the chosen world rotation axes of this part fixed, so labels and shadows don't turn when the avatar flips.
/// </summary>
public class LockTransformAxis : MonoBehaviour
{
	public bool lockX = true;
	public bool lockY = true;
	public bool lockZ = true;

	private Vector3 lockedAngles;

	void Awake()
	{
		lockedAngles = transform.eulerAngles;
	}

	void LateUpdate()
	{
		Vector3 angles = transform.eulerAngles;
		transform.eulerAngles = new Vector3(lockX ? lockedAngles.x : angles.x, lockY ? lockedAngles.y : angles.y, lockZ ? lockedAngles.z : angles.z);
	}
}
