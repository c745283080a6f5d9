/*
 * Puts a character skeleton into one fixed default look by assigning an attachment name to each
 * named slot. SetDefaultAppareance fetches the SkeletonAnimation from the same GameObject itself,
 * so it does not depend on Start having run. Start and Update are empty.
 */
using UnityEngine;

public class CharacterConfiguration : MonoBehaviour 
{
	/// <summary>
	/// Assigned only by SetDefaultAppareance, so it stays null until that method runs.
	/// </summary>
	private SkeletonAnimation Avatar; 
	
	public void SetDefaultAppareance()
	{
		// Needs a SkeletonAnimation on this same GameObject, because every call below dereferences
		// it directly.
		Avatar = gameObject.GetComponent<SkeletonAnimation>();
		Avatar.skeleton.SetAttachment("shoulderR_clothes", "boy/camisetagris_shoulderR");
		Avatar.skeleton.SetAttachment("shoulderR", "boy/shoulderR_base");
		// Passing null leaves a slot with no attachment, so in each pair either the clothing slot
		// or the base body slot is shown. For example, the elbows show the base body while the
		// knees show trousers.
		Avatar.skeleton.SetAttachment("elbowR_clothes", null);
		Avatar.skeleton.SetAttachment("elbowR", "boy/elbowR_base");
		Avatar.skeleton.SetAttachment("hair_front", "boy/hairFront_base");
		Avatar.skeleton.SetAttachment("pelvis_front", null);
		Avatar.skeleton.SetAttachment("hipR_clothes", "boy/pantalonazul_hipR");
		Avatar.skeleton.SetAttachment("hipR", null);
		Avatar.skeleton.SetAttachment("kneeR_foot", "boy/deportivanegra_kneeR_foot");
		Avatar.skeleton.SetAttachment("footR_shoe", "boy/deportivanegra_footR");
		Avatar.skeleton.SetAttachment("kneeR_clothes", "boy/pantalonazul_kneeR");
		Avatar.skeleton.SetAttachment("kneeR", null);
		Avatar.skeleton.SetAttachment("footR", null);
		Avatar.skeleton.SetAttachment("pelvis_back", "boy/pantalonazul_pelvis");
		Avatar.skeleton.SetAttachment("torso_clothes", "boy/camisetagris_torso");
		Avatar.skeleton.SetAttachment("torso", "boy/torso_base");
		Avatar.skeleton.SetAttachment("hipL", null);
		Avatar.skeleton.SetAttachment("hipL_clothes", "boy/pantalonazul_hipL");
		Avatar.skeleton.SetAttachment("kneeL_foot", "boy/deportivanegra_kneeL_foot");
		Avatar.skeleton.SetAttachment("footL_shoe", "boy/deportivanegra_footL");
		Avatar.skeleton.SetAttachment("kneeL_clothes", "boy/pantalonazul_kneeL");
		Avatar.skeleton.SetAttachment("kneeL", null);
		Avatar.skeleton.SetAttachment("footL", null);
		Avatar.skeleton.SetAttachment("shoulderL_clothes", "boy/camisetagris_shoulderL");
		Avatar.skeleton.SetAttachment("shoulderL", "boy/shoulderL_base");
		Avatar.skeleton.SetAttachment("elbowL_clothes", null);
		Avatar.skeleton.SetAttachment("elbowL", "boy/elbowL_base");
	}
	
	void Start() 
	{
	
	}
	
	void Update () 
	{
		
	}
}
