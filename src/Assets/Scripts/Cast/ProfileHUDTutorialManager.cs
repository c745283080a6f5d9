using UnityEngine;

public class ProfileHUDTutorialManager : MonoBehaviour {
	/// <summary>
	/// Must be assigned in the Inspector, or Start throws a NullReferenceException.
	/// </summary>
	public PortraitManager portrait;
	
	// Use this for initialization
	void Start () {
		portrait.SetAppareance(null, User.GetGender(),"HUD");	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
