/*
 * Builds a static, non-networked copy of the player avatar under this object to serve as a HUD
 * portrait, and keeps a name label in step with it. SetAppareance loads the boy or girl avatar
 * prefab and strips or disables its networking, path-finding, animation and sorting components
 * through SetCharacterToPortrait. It also hides effect and body parts, moves the avatar to the
 * given layer and applies an appearance. Awake subscribes to the static EventSystem feed and
 * OnDestroy unsubscribes; in between, a "loading" event hides this object and a "loaded" event
 * shows it again. Setting PlayerName refreshes the label at once, and Start applies it once on
 * startup.
 */
using UnityEngine;
using System.Collections.Generic;

public class PortraitManager : MonoBehaviour {
	/// <summary>
	/// Written as local values right after parenting, so both are relative to this object's
	/// transform.
	/// </summary>
	public Vector3 DefaultPosition = new Vector3 (-12.7f, -10f,0);
	public Vector3 DefaultScale = new Vector3 (80,80,0.38f);
	public UILabel playerNameLabel;
	
	
	/// <summary>
	/// Holds the avatar spawned by the latest SetAppareance call and is overwritten on each call.
	/// </summary>
	private GameObject CharacterSelected;
	private string playerName;
    public string PlayerName
    {
        get { return playerName; }
        // The setter pushes the new name to the label immediately, so no separate refresh call is
        // needed.
        set { playerName = value; SetNameLabel(); }
    }

    public void SetAppareance(List<int> appareanceSet, Gender gen, string layer = "HUD")
    {
		if (gen == Gender.MALE){
			CharacterSelected= (GameObject)Instantiate (Resources.Load("Prefabs/Avatar/CharacterBoy"));
		}else{
			CharacterSelected= (GameObject)Instantiate (Resources.Load("Prefabs/Avatar/CharacterGirl"));
		}
        	
		// IsPortrait is set before the component is removed. Unity's Destroy only takes effect at
		// the end of the frame, so these components still exist for the rest of this method and
		// SetCharacterToPortrait also finds and disables them.
		CharacterSelected.GetComponent<PUNAvatar>().IsPortrait=true;
        
        Destroy(CharacterSelected.GetComponent<PUNAvatar>());
        Destroy(CharacterSelected.GetComponent<PhotonView>());
        Destroy(CharacterSelected.GetComponent<PathFinder>());
				
		// Assigning parent keeps the world transform, so local position and scale are written
		// straight after to place the avatar relative to this object.
		CharacterSelected.transform.parent=transform;
		CharacterSelected.transform.localPosition=DefaultPosition;
		CharacterSelected.transform.localScale=DefaultScale;
        SetCharacterToPortrait(CharacterSelected);
        Utils.ChangeObjectLayer(CharacterSelected, layer);
        // Inactive children are searched too. Only the first CharacterAppareance is used, and the
        // prefab must contain at least one because index 0 is read here without the length check
        // that SetCharacterToPortrait makes.
        CharacterAppareance[] charAppareance = CharacterSelected.GetComponentsInChildren<CharacterAppareance>(true);
		if (appareanceSet == null)
		{
            charAppareance[0].SetPlayerAppareance();
        }
		else
		{
			charAppareance[0].SetPlayerAppareance(appareanceSet);
        }
        // Tints are refreshed after the appearance set has been applied, for both the null and the
        // explicit branch.
        charAppareance[0].UpdateTints();
	}

    void Awake(){
        EventSystem.launchedEvent += OnEventLaunched;
    }
	
	/// <summary>
	/// Freezes the avatar for display: it stops the animator, initialises the first appearance
	/// component, clears the tag, hides named parts and disables the behaviour scripts.
	/// </summary>
	void SetCharacterToPortrait(GameObject CharacterObject){
		//Animators
		Animator animator = CharacterObject.GetComponentInChildren<Animator>();
		
		if (animator != null){
			animator.enabled = false;
		}
		CharacterAppareance[] appareance = CharacterObject.GetComponentsInChildren<CharacterAppareance>(true);
		if (appareance.Length > 0) appareance[0].Init();
		//Tag
		CharacterObject.tag = "Untagged";
		//Destroy Special effects
			Transform root = CharacterObject.transform.GetChild(0);
			// Paths are relative to the avatar's first child and must match the prefab hierarchy;
			// Find returns null for a missing path and the .gameObject access then throws. Parts
			// are deactivated, not destroyed.
			root.transform.Find("root/Fx_01").gameObject.SetActive(false);
			root.transform.Find("root/Fx_02").gameObject.SetActive(false);
			
			//Destroy unneeded skins
			root.transform.Find("root/shadow").gameObject.SetActive(false);
			root.transform.Find("root/shadow2").gameObject.SetActive(false);
			root.transform.Find("root/Body/hipL").gameObject.SetActive(false);
			root.transform.Find("root/Body/hipR").gameObject.SetActive(false);
			root.transform.Find("root/Body/pelvisB").gameObject.SetActive(false);
			root.transform.Find("root/Body/pelvisF").gameObject.SetActive(false);
			root.transform.Find("root/Body/torso/shoulderL/elbowL").gameObject.SetActive(false);
			root.transform.Find("root/Body/torso/shoulderR/elbowR").gameObject.SetActive(false);
			root.transform.Find("root/Body/torso/CONF_Torso_Complement").gameObject.SetActive(false);
		
		//Scripts
		MonoBehaviour script = CharacterObject.GetComponentInChildren<PathFinder>();
		// Each lookup searches the whole hierarchy, disables only the first match of that type and
		// skips types that are absent.
		if (script != null){
			script.enabled = false;
		}
		
		script = CharacterObject.GetComponentInChildren<CharacterAnimatorMecanim>();
		if (script != null){
			script.enabled = false;
		}
		
		script = CharacterObject.GetComponentInChildren<PhotonView>();
		if (script != null){
			script.enabled = false;
		}
		
		script = CharacterObject.GetComponentInChildren<PUNAvatar>();
		if (script != null){
			script.enabled = false;
		}
		
		script = CharacterObject.GetComponentInChildren<SpriteInfo>();
		if (script != null){
			script.enabled = false;
		}
			
		script = CharacterObject.GetComponentInChildren<SetSpriteSorting>();
		if (script != null){
			script.enabled = false;
		}
		
		script = CharacterObject.GetComponentInChildren<IsoActor>();
		if (script != null){
			script.enabled = false;
		}
		
		// Unlike the single lookups above, every LockTransformAxis is disabled, including those on
		// inactive children.
		LockTransformAxis[] lockTransform = CharacterObject.GetComponentsInChildren<LockTransformAxis>(true);
		foreach (LockTransformAxis comp in lockTransform){
			comp.enabled = false;
		}
		
	}
	
	void Start(){
		SetNameLabel();
		
	}
	
	private void SetNameLabel(){
        // The else binds to the inner if. With no label nothing happens; a null or empty name
        // shows the localized "Profile_Me" text.
        if(playerNameLabel != null)
            if (playerName != null && playerName.Length > 0)
            {
                playerNameLabel.text = playerName;
            }
            else
            {
                playerNameLabel.text = Localization.instance.Get("Profile_Me");
            }
	}
	
    void OnDestroy(){
        base.gameObject.SetActive(false);
        // Pairs with the subscription in Awake so the static event no longer calls into a
        // destroyed portrait.
        EventSystem.launchedEvent -= OnEventLaunched;
    }

    void OnEventLaunched(string type, string parameters)
    {
        // The type is lowercased before comparing, so "Loading" and "LOADING" also match; any
        // other type is ignored.
        if (type.ToLower() == "loading")
        {
            Debug.Log("ESCONDIENDO");

            base.gameObject.SetActive(false);
        }

        else if (type.ToLower() == "loaded")
        {
            Debug.Log("MOSTRANDO");

            base.gameObject.SetActive(true);   
        }
    }
}
