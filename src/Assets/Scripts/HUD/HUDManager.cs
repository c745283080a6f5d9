/*
 * Central HUD service reached through a lazily resolved singleton. It opens HUD panels by name:
 * when an active object with that name exists it is returned; otherwise a prefab from a Resources
 * path field or an inspector reference is instantiated under the scene object named "Panel" and
 * its local transform is reset. It also plays NGUI slide transitions built from scale and position
 * tweens. It keeps a registry of ShowHideHUD elements that can be shown or hidden together, and
 * caches the CoinsCount component. Awake, OnEnable and OnDestroy keep the static instance pointing
 * at one live manager.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUDManager : MonoBehaviour
{
	//enum for the transition types
	public enum HUDTransitionType{
		toTop,
		fromTop,
		toBottom,
		fromBottom,
		fromLeft,
		toLeft,
		fromRight,
		toRight
	}
	//Singleton instance
	static private HUDManager mInstance;
	/// <summary>
	/// Resolves in order: the cached instance, then any HUDManager in the scene, then a new
	/// GameObject carrying a fresh one. AddComponent runs Awake immediately on the new active
	/// object, so Awake has already claimed the slot when the assignment happens.
	/// </summary>
	static public HUDManager Instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = FindObjectOfType(typeof (HUDManager)) as HUDManager;
				
				if (mInstance == null)
				{
					GameObject g = new GameObject("HUDManager");
					mInstance = g.AddComponent<HUDManager>();
				}
			}
			return mInstance;
		}
	}
	
	//CoinsCount (related to CurrencyHUD)
	private CoinsCount coinsCount;
	
	//List of managed HUD elements
	private List<ShowHideHUD> ManagedHUDElements = new List<ShowHideHUD>();
	
	//HUD Prefab Paths
	public string MissionDiaryPrefabPath = "Prefabs/MissionDiary/MissionDiary";
	/// <summary>
	/// This field and the other path fields are passed to Resources.Load, so they are relative to a
	/// Resources folder and written without a file extension.
	/// </summary>
	public string DictionaryPrefabPath = "Prefabs/Dictionary/Dictionary";
	public string GlossaryPrefabPath = "Glossary/Glossary";
	/// <summary>
	/// Instantiated directly by ShowFoodShop instead of being loaded by path, so it must be
	/// assigned.
	/// </summary>
	public GameObject foodShopGO;          // Drag in the Inspector
	public string mobilePanelPath = "Prefabs/MobilePanel/MobileHUD";
	public string optionsPanelPath = "Prefabs/Options/OptionsHUD";
	public string foodPanelPath = "Food/FoodMenu";
	public string mapPath = "Prefabs/Map/Map";
	
	
	/// <summary>
	/// The first manager claims the slot. Any later one destroys its whole GameObject immediately,
	/// taking every other component on that object with it.
	/// </summary>
	void Awake()
	{
		if(mInstance == null)
			mInstance = this;
		else
			DestroyImmediate(gameObject);
	}
	
	void OnEnable()
	{
		// Re-claims the slot if it was cleared while this manager was disabled.
		if (mInstance == null)
			mInstance = this;
	}
	
	void OnDestroy()
	{
		// The slot is cleared only when it holds this manager, so destroying a duplicate leaves
		// the live one registered.
		if (mInstance == this)
			mInstance = null;
	}
	
	/// <summary>
	/// rootPosition is the element's resting local position. The tweens are added as components on
	/// the element and all started together at the end.
	/// </summary>
	public void PlayHUDTransition (GameObject HUDElement, HUDTransitionType transitionType, Vector3 rootPosition){
		
		// DestroyImmediate is used instead of Destroy so the old tweens stop driving the transform
		// this frame rather than running alongside the new ones.
		UITweener[] previousTweens = HUDElement.GetComponents<UITweener>();
		foreach(UITweener previousTween in previousTweens){
			DestroyImmediate(previousTween);
		}
		
		
		List<UITweener> tweens = new List<UITweener>();
		// Read after the old tweens are removed. If an earlier transition was cut short, its
		// partial scale becomes the base for the new tweens.
		Vector3 originalScale = HUDElement.transform.localScale;
		
		switch(transitionType){
			// Example with original y scale 1, widget bounds height 100 and rootPosition.y 0: y
			// scale goes from 1 to 1.2 in 0.1s, then from 1.2 back to 1 over 0.25s starting at
			// 0.1s, while y moves from 0 to 110 over the same 0.25s, for 0.35s in all.
			case HUDTransitionType.toTop:
				
				TweenScale scaleIn1 = HUDElement.AddComponent<TweenScale>();
				scaleIn1.duration = 0.1f;
				scaleIn1.delay = 0f;
				scaleIn1.from.x = originalScale.x; scaleIn1.to.x = originalScale.x;
				scaleIn1.from.y = originalScale.y; scaleIn1.to.y = originalScale.y*1.2f;
				scaleIn1.tweenGroup = 1;
				scaleIn1.ignoreTimeScale = true;
				tweens.Add(scaleIn1);
				
				TweenScale scaleIn2 = HUDElement.AddComponent<TweenScale>();
				scaleIn2.duration = 0.25f;
				scaleIn2.delay = 0.1f;
				scaleIn2.from.x = originalScale.x; scaleIn2.to.x = originalScale.x;
				scaleIn2.from.y = originalScale.y*1.2f; scaleIn2.to.y = originalScale.y;
				scaleIn2.tweenGroup = 1;
				scaleIn2.ignoreTimeScale = true;
				tweens.Add(scaleIn2);
				
				TweenPosition positionIn1 = HUDElement.AddComponent<TweenPosition>();
				positionIn1.duration = 0.25f;
				positionIn1.delay = 0.1f;
				positionIn1.from.x = rootPosition.x; positionIn1.to.x = rootPosition.x;
				// The offset is 1.1 times the height of the element's widget bounds measured in
				// its own space, so the element travels its full height plus 10%.
				positionIn1.from.y = rootPosition.y; positionIn1.to.y = rootPosition.y + (NGUIMath.CalculateRelativeWidgetBounds(HUDElement.transform).size.y*1.1f);
				positionIn1.tweenGroup = 1;
				positionIn1.ignoreTimeScale = true;
				tweens.Add(positionIn1);
				
			break;
			
			// Mirrors toTop in position: with the same numbers, y moves from 110 to 0 over 0.25s
			// from the start, y scale rises from 1.1 to 1.2 meanwhile, then drops from 1.2 to 1 in
			// 0.1s once the move ends.
			case HUDTransitionType.fromTop:
			
				TweenScale scaleOut1 = HUDElement.AddComponent<TweenScale>();
				scaleOut1.duration = 0.25f;
				scaleOut1.delay = 0f;
				scaleOut1.from.x = originalScale.x; scaleOut1.to.x = originalScale.x;
				scaleOut1.from.y = originalScale.y*1.1f; scaleOut1.to.y = originalScale.y*1.2f;
				// Group numbers used here: toTop 1, fromTop 2, toBottom 3, fromBottom 4, toLeft
				// and toRight 5, fromLeft and fromRight 6.
				scaleOut1.tweenGroup = 2;
				scaleOut1.ignoreTimeScale = true;
				tweens.Add(scaleOut1);
				
				TweenScale scaleOut2 = HUDElement.AddComponent<TweenScale>();
				scaleOut2.duration = 0.1f;
				scaleOut2.delay = 0.25f;
				scaleOut2.from.x = originalScale.x; scaleOut2.to.x = originalScale.x;
				scaleOut2.from.y = originalScale.y*1.2f; scaleOut2.to.y = originalScale.y;
				scaleOut2.tweenGroup = 2;
				scaleOut2.ignoreTimeScale = true;
				tweens.Add(scaleOut2);
				
				TweenPosition positionOut1 = HUDElement.AddComponent<TweenPosition>();
				positionOut1.duration = 0.25f;
				positionOut1.delay = 0f;
				positionOut1.from.x = rootPosition.x; positionOut1.to.x = rootPosition.x;
				positionOut1.from.y = rootPosition.y + (NGUIMath.CalculateRelativeWidgetBounds(HUDElement.transform).size.y*1.1f); positionOut1.to.y = rootPosition.y;
				positionOut1.tweenGroup = 2;
				positionOut1.ignoreTimeScale = true;
				tweens.Add(positionOut1);
				
			break;
			
			// Same timing as toTop, but the offset is subtracted, so the element moves down by 1.1
			// times its height.
			case HUDTransitionType.toBottom:
				
				TweenScale scaleIn3 = HUDElement.AddComponent<TweenScale>();
				scaleIn3.duration = 0.1f;
				scaleIn3.delay = 0f;
				scaleIn3.from.x = originalScale.x; scaleIn3.to.x = originalScale.x;
				scaleIn3.from.y = originalScale.y; scaleIn3.to.y = originalScale.y*1.2f;
				scaleIn3.tweenGroup = 3;
				scaleIn3.ignoreTimeScale = true;
				tweens.Add(scaleIn3);
				
				TweenScale scaleIn4 = HUDElement.AddComponent<TweenScale>();
				scaleIn4.duration = 0.25f;
				scaleIn4.delay = 0.1f;
				scaleIn4.from.x = originalScale.x; scaleIn4.to.x = originalScale.x;
				scaleIn4.from.y = originalScale.y*1.2f; scaleIn4.to.y = originalScale.y;
				scaleIn4.tweenGroup = 3;
				scaleIn4.ignoreTimeScale = true;
				tweens.Add(scaleIn4);
				
				TweenPosition positionIn2 = HUDElement.AddComponent<TweenPosition>();
				positionIn2.duration = 0.25f;
				positionIn2.delay = 0.1f;
				positionIn2.from.x = rootPosition.x; positionIn2.to.x = rootPosition.x;
				positionIn2.from.y = rootPosition.y; positionIn2.to.y = rootPosition.y - (NGUIMath.CalculateRelativeWidgetBounds(HUDElement.transform).size.y*1.1f);
				positionIn2.tweenGroup = 3;
				positionIn2.ignoreTimeScale = true;
				tweens.Add(positionIn2);
				
			break;
			
			// Same timing as fromTop, starting 1.1 times the height below rootPosition and ending
			// on it.
			case HUDTransitionType.fromBottom:
				
				TweenScale scaleOut3 = HUDElement.AddComponent<TweenScale>();
				scaleOut3.duration = 0.25f;
				scaleOut3.delay = 0f;
				scaleOut3.from.x = originalScale.x; scaleOut3.to.x = originalScale.x;
				scaleOut3.from.y = originalScale.y*1.1f; scaleOut3.to.y = originalScale.y*1.2f;
				scaleOut3.tweenGroup = 4;
				scaleOut3.ignoreTimeScale = true;
				tweens.Add(scaleOut3);
				
				TweenScale scaleOut4 = HUDElement.AddComponent<TweenScale>();
				scaleOut4.duration = 0.1f;
				scaleOut4.delay = 0.25f;
				scaleOut4.from.x = originalScale.x; scaleOut4.to.x = originalScale.x;
				scaleOut4.from.y = originalScale.y*1.2f; scaleOut4.to.y = originalScale.y;
				scaleOut4.tweenGroup = 4;
				scaleOut4.ignoreTimeScale = true;
				tweens.Add(scaleOut4);
				
				TweenPosition positionOut2 = HUDElement.AddComponent<TweenPosition>();
				positionOut2.duration = 0.25f;
				positionOut2.delay = 0f;
				positionOut2.from.x = rootPosition.x; positionOut2.to.x = rootPosition.x;
				positionOut2.from.y = rootPosition.y - (NGUIMath.CalculateRelativeWidgetBounds(HUDElement.transform).size.y*1.1f); positionOut2.to.y = rootPosition.y;
				positionOut2.tweenGroup = 4;
				positionOut2.ignoreTimeScale = true;
				tweens.Add(positionOut2);
				
			break;
			
			// Horizontal version of toTop that stretches x instead of y. With widget width 200 and
			// rootPosition.x 50, x moves from 50 to 50 - 220 = -170.
			case HUDTransitionType.toLeft:
				
				TweenScale scaleOut5 = HUDElement.AddComponent<TweenScale>();
				scaleOut5.duration = 0.1f;
				scaleOut5.delay = 0f;
				scaleOut5.from.x = originalScale.x; scaleOut5.to.x = originalScale.x*1.2f;
				scaleOut5.from.y = originalScale.y; scaleOut5.to.y = originalScale.y;
				scaleOut5.tweenGroup = 5;
				scaleOut5.ignoreTimeScale = true;
				tweens.Add(scaleOut5);
				
				TweenScale scaleOut6 = HUDElement.AddComponent<TweenScale>();
				scaleOut6.duration = 0.25f;
				scaleOut6.delay = 0.1f;
				scaleOut6.from.x = originalScale.x*1.2f; scaleOut6.to.x = originalScale.x;
				scaleOut6.from.y = originalScale.y; scaleOut6.to.y = originalScale.y;
				scaleOut6.tweenGroup = 5;
				scaleOut6.ignoreTimeScale = true;
				tweens.Add(scaleOut6);
				
				TweenPosition positionIn3 = HUDElement.AddComponent<TweenPosition>();
				positionIn3.duration = 0.25f;
				positionIn3.delay = 0.1f;
				positionIn3.from.x = rootPosition.x; positionIn3.to.x = rootPosition.x - (NGUIMath.CalculateRelativeWidgetBounds(HUDElement.transform).size.x*1.1f);
				positionIn3.from.y = rootPosition.y; positionIn3.to.y = rootPosition.y;
				positionIn3.tweenGroup = 5;
				positionIn3.ignoreTimeScale = true;
				tweens.Add(positionIn3);
				
			break;
			
			// Starts at rootPosition.x minus 1.1 times the width and slides right onto
			// rootPosition while x scale rises from 1.1 to 1.2, then drops back to 1 after 0.25s.
			case HUDTransitionType.fromLeft:
				
				TweenScale scaleIn5 = HUDElement.AddComponent<TweenScale>();
				scaleIn5.duration = 0.25f;
				scaleIn5.delay = 0f;
				scaleIn5.from.x = originalScale.x*1.1f; scaleIn5.to.x = originalScale.x*1.2f;
				scaleIn5.from.y = originalScale.y; scaleIn5.to.y = originalScale.y;
				scaleIn5.tweenGroup = 6;
				scaleIn5.ignoreTimeScale = true;
				tweens.Add(scaleIn5);
				
				TweenScale scaleIn6 = HUDElement.AddComponent<TweenScale>();
				scaleIn6.duration = 0.1f;
				scaleIn6.delay = 0.25f;
				scaleIn6.from.x = originalScale.x*1.2f; scaleIn6.to.x = originalScale.x;
				scaleIn6.from.y = originalScale.y; scaleIn6.to.y = originalScale.y;
				scaleIn6.tweenGroup = 6;
				scaleIn6.ignoreTimeScale = true;
				tweens.Add(scaleIn6);
				
				TweenPosition positionIn4 = HUDElement.AddComponent<TweenPosition>();
				positionIn4.duration = 0.25f;
				positionIn4.delay = 0f;
				positionIn4.from.x = rootPosition.x - (NGUIMath.CalculateRelativeWidgetBounds(HUDElement.transform).size.x*1.1f); positionIn4.to.x = rootPosition.x;
				positionIn4.from.y = rootPosition.y; positionIn4.to.y = rootPosition.y;
				positionIn4.tweenGroup = 6;
				positionIn4.ignoreTimeScale = true;
				tweens.Add(positionIn4);
			
			break;
			
			// Mirrors toLeft with the offset added, and shares tween group 5 with it.
			case HUDTransitionType.toRight:
				
				TweenScale scaleOut7 = HUDElement.AddComponent<TweenScale>();
				scaleOut7.duration = 0.1f;
				scaleOut7.delay = 0f;
				scaleOut7.from.x = originalScale.x; scaleOut7.to.x = originalScale.x*1.2f;
				scaleOut7.from.y = originalScale.y; scaleOut7.to.y = originalScale.y;
				scaleOut7.tweenGroup = 5;
				scaleOut7.ignoreTimeScale = true;
				tweens.Add(scaleOut7);
				
				TweenScale scaleOut8 = HUDElement.AddComponent<TweenScale>();
				scaleOut8.duration = 0.25f;
				scaleOut8.delay = 0.1f;
				scaleOut8.from.x = originalScale.x*1.2f; scaleOut8.to.x = originalScale.x;
				scaleOut8.from.y = originalScale.y; scaleOut8.to.y = originalScale.y;
				scaleOut8.tweenGroup = 5;
				scaleOut8.ignoreTimeScale = true;
				tweens.Add(scaleOut8);
				
				TweenPosition positionIn5 = HUDElement.AddComponent<TweenPosition>();
				positionIn5.duration = 0.25f;
				positionIn5.delay = 0.1f;
				positionIn5.from.x = rootPosition.x; positionIn5.to.x = rootPosition.x + (NGUIMath.CalculateRelativeWidgetBounds(HUDElement.transform).size.x*1.1f);
				positionIn5.from.y = rootPosition.y; positionIn5.to.y = rootPosition.y;
				positionIn5.tweenGroup = 5;
				positionIn5.ignoreTimeScale = true;
				tweens.Add(positionIn5);

			break;
			
			// Mirrors fromLeft, starting 1.1 times the width to the right, and shares tween group
			// 6 with it.
			case HUDTransitionType.fromRight:
				
				TweenScale scaleIn7 = HUDElement.AddComponent<TweenScale>();
				scaleIn7.duration = 0.25f;
				scaleIn7.delay = 0f;
				scaleIn7.from.x = originalScale.x*1.1f; scaleIn7.to.x = originalScale.x*1.2f;
				scaleIn7.from.y = originalScale.y; scaleIn7.to.y = originalScale.y;
				scaleIn7.tweenGroup = 6;
				scaleIn7.ignoreTimeScale = true;
				tweens.Add(scaleIn7);
				
				TweenScale scaleIn8 = HUDElement.AddComponent<TweenScale>();
				scaleIn8.duration = 0.1f;
				scaleIn8.delay = 0.25f;
				scaleIn8.from.x = originalScale.x*1.2f; scaleIn8.to.x = originalScale.x;
				scaleIn8.from.y = originalScale.y; scaleIn8.to.y = originalScale.y;
				scaleIn8.tweenGroup = 6;
				scaleIn8.ignoreTimeScale = true;
				tweens.Add(scaleIn8);
				
				TweenPosition positionIn6 = HUDElement.AddComponent<TweenPosition>();
				positionIn6.duration = 0.25f;
				positionIn6.delay = 0f;
				positionIn6.from.x = rootPosition.x + (NGUIMath.CalculateRelativeWidgetBounds(HUDElement.transform).size.x*1.1f); positionIn6.to.x = rootPosition.x;
				positionIn6.from.y = rootPosition.y; positionIn6.to.y = rootPosition.y;
				positionIn6.tweenGroup = 6;
				positionIn6.ignoreTimeScale = true;
				tweens.Add(positionIn6);
				
			break;
				
			// No tweens are added. The old tweens have already been removed, so the element stays
			// wherever it currently is.
			default:
			break;
			
		}
		
		// All tweens start at once; their delay values produce the stretch-then-settle order.
		foreach(UITweener tween in tweens){
			tween.PlayForward();
		}
		
	}
	
	public void AddManagedHUDElement(ShowHideHUD elem)
	{
		// Null elements and duplicates are ignored, so each element is stored at most once.
		if (elem != null && !ManagedHUDElements.Contains(elem))
			ManagedHUDElements.Add(elem);
	}
	
	/// <summary>
	/// elem must not be null; value true calls Show and false calls Hide.
	/// </summary>
	public void ShowManagedHUDElement(ShowHideHUD elem, bool value)
	{
		if (value)
		{
			elem.Show();
		}
		else
		{
			elem.Hide();
		}
	}
	
	public void ShowManagedHUDElements(bool value)
	{
		foreach (ShowHideHUD elem in ManagedHUDElements)
		{
			ShowManagedHUDElement(elem, value);
		}
	}
	
	/// <summary>
	/// Elements listed in exceptions keep their current state. The list must not be null.
	/// </summary>
	public void ShowManagedHUDElements(bool value, List<ShowHideHUD> exceptions )
	{
		foreach (ShowHideHUD elem in ManagedHUDElements)
		{
			if (!exceptions.Contains (elem)) 
			{
				ShowManagedHUDElement(elem, value);
			}
		}
	}
	
	/// <summary>
	/// The result is cached only once the component is found. A missing object logs a warning and
	/// returns null, and both this case and an object without the component are looked up again on
	/// the next call.
	/// </summary>
	public CoinsCount GetCoinsCount()
	{
		if(coinsCount == null){
			GameObject go = GameObject.Find("CoinsCount");
			if(go == null){
				Debug.LogWarning("CoinsCount does not exist!")	;
				return null;
			}
			coinsCount = go.GetComponent<CoinsCount>();
		}
		
		return coinsCount;
	}
	
	public GameObject ShowMissionDiary(){
		// GameObject.Find only returns active objects, so an existing but inactive diary is not
		// found and a second one is created.
		GameObject go = GameObject.Find("MissionDiary");
		
		// HUD already instantiated
		if (go != null) return go;
		
		GameObject parentPanel = GameObject.Find("Panel");
		if (parentPanel == null)
		{
			Debug.LogError ("Parent Panel not found!!! ");
			return null;
		}
			
		go = Instantiate(Resources.Load(MissionDiaryPrefabPath)) as GameObject;
		// Instantiate appends "(Clone)" to the name, so renaming here lets the Find at the top of
		// this method locate the instance on later calls.
		go.name = "MissionDiary";
		// Assigning parent keeps the world transform, so local scale and position are reset
		// afterwards to fit the panel.
		go.transform.parent = parentPanel.transform;
		
		// normalize children scale
		go.transform.localScale = new Vector3(1f, 1f, 1f);
		go.transform.localPosition = Vector3.zero;
		
		return go;
	}
	
	/// <summary>
	/// Same find-or-create steps as ShowMissionDiary, using DictionaryPrefabPath.
	/// </summary>
	public GameObject ShowDictionary(){
		GameObject go = GameObject.Find("Dictionary");
		
		// HUD already instantiated
		if (go != null) return go;
		
		GameObject parentPanel = GameObject.Find("Panel");
		if (parentPanel == null)
		{
			Debug.LogError ("Parent Panel not found!!! ");
			return null;
		}
			
		go = Instantiate(Resources.Load(DictionaryPrefabPath)) as GameObject;
		go.name = "Dictionary";
		go.transform.parent = parentPanel.transform;
		
		// normalize children scale
		go.transform.localScale = new Vector3(1f, 1f, 1f);
		go.transform.localPosition = Vector3.zero;
		
		return go;
	}
	
	/// <summary>
	/// Same find-or-create steps, using GlossaryPrefabPath and the object name "Glossary".
	/// </summary>
	public GameObject ShowGlossary()
	{
		GameObject go = GameObject.Find("Glossary");
		
		// HUD already instantiated
		if (go != null) return go;
		
		GameObject parentPanel = GameObject.Find("Panel");
		if (parentPanel == null)
		{
			Debug.LogError ("Parent Panel not found!!! ");
			return null;
		}
			
		go = Instantiate(Resources.Load(GlossaryPrefabPath)) as GameObject;
		go.name = "Glossary";
		go.transform.parent = parentPanel.transform;
		
		// normalize children scale
		go.transform.localScale = new Vector3(1f, 1f, 1f);
		go.transform.localPosition = Vector3.zero;
		
		return go;
	}
	
	public GameObject ShowGlossaryOpened(int filterBy, string page, string word)
	{
		GameObject go = ShowGlossary();
		// When a glossary is returned, it must carry a Glossary component, which is opened at the
		// given filter, page and word.
		if (go != null) go.GetComponent<Glossary>().OpenByThisWord(filterBy, page, word);
		return go;
	}

	/// <summary>
	/// Uses the inspector prefab foodShopGO and, unlike the diary, dictionary and glossary, raises
	/// the new hierarchy's NGUI depth by 50.
	/// </summary>
	public GameObject ShowFoodShop(){
		GameObject go = GameObject.Find("FoodShopHUD");
		
		// HUD already instantiated
		if (go != null) return go;
		
		GameObject parentPanel = GameObject.Find("Panel");
		if (parentPanel == null)
		{
			Debug.LogError ("Parent Panel not found!!! ");
			return null;
		}
			
		go = Instantiate(foodShopGO)as GameObject;
		go.name = "FoodShopHUD";
		go.transform.parent = parentPanel.transform;
		
		// normalize children scale
		go.transform.localScale = new Vector3(1f, 1f, 1f);
		go.transform.localPosition = Vector3.zero;
		NGUITools.AdjustDepth(go, 50);
		
		return go;
	}
	
	/// <summary>
	/// Returns exactly what ShowFoodShop returns, with no extra setup.
	/// </summary>
	public GameObject ShowFoodShopFridge(){
		
		GameObject go = ShowFoodShop();
		
		return go;
	}
	
	/// <summary>
	/// Same steps as ShowFoodShop, but loads from mobilePanelPath and also raises the depth by 50.
	/// </summary>
	public GameObject ShowMobilePanel()
	{
		
		GameObject go = GameObject.Find("MobilePanel");
		
		// HUD already instantiated
		if (go != null) return go;
		
		GameObject parentPanel = GameObject.Find("Panel");
		if (parentPanel == null)
		{
			Debug.LogError ("Parent Panel not found!!! ");
			return null;
		}
			
		go = Instantiate(Resources.Load(mobilePanelPath)) as GameObject;
		go.name = "MobilePanel";
		go.transform.parent = parentPanel.transform;
		
		// normalize children scale
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		NGUITools.AdjustDepth(go, 50);
		
		return go;
	}
	
	/// <summary>
	/// Loads from optionsPanelPath, names the object "OptionsPanel" and raises its depth by 50.
	/// </summary>
	public GameObject ShowOptionsPanel(){
		
		GameObject go = GameObject.Find("OptionsPanel");
		
		// HUD already instantiated
		if (go != null) return go;
		
		GameObject parentPanel = GameObject.Find("Panel");
		if (parentPanel == null)
		{
			Debug.LogError ("Parent Panel not found!!! ");
			return null;
		}
			
		go = Instantiate(Resources.Load(optionsPanelPath)) as GameObject;
		go.name = "OptionsPanel";
		go.transform.parent = parentPanel.transform;
		
		// normalize children scale
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		NGUITools.AdjustDepth(go, 50);
		
		return go;
	}
	
	/// <summary>
	/// Loads from foodPanelPath with no depth adjustment.
	/// </summary>
	public GameObject ShowFoodPanel(){
		GameObject go = GameObject.Find("FoodPanel");
		
		// HUD already instantiated
		if (go != null) return go;
		
		GameObject parentPanel = GameObject.Find("Panel");
		if (parentPanel == null)
		{
			Debug.LogError ("Parent Panel not found!!! ");
			return null;
		}
			
		go = Instantiate(Resources.Load(foodPanelPath)) as GameObject;
		go.name = "FoodPanel";
		go.transform.parent = parentPanel.transform;
		
		// normalize children scale
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		
		return go;
	}
	
	/// <summary>
	/// Loads from mapPath with no depth adjustment.
	/// </summary>
	public GameObject ShowMap() {
		GameObject go = GameObject.Find("Map");
		
		// HUD already instantiated
		if (go != null) return go;
		
		GameObject parentPanel = GameObject.Find("Panel");
		if (parentPanel == null)
		{
			Debug.LogError ("Parent Panel not found!!! ");
			return null;
		}
			
		go = Instantiate(Resources.Load(mapPath)) as GameObject;
		go.name = "Map";
		go.transform.parent = parentPanel.transform;
		
		// normalize children scale
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		
		return go;
	}
	
	/// <summary>
	/// General form of the Show methods for any prefab and name, without the depth adjustment.
	/// prefab must not be null for Instantiate to succeed.
	/// </summary>
	public GameObject InstantiateHUDPrefab (GameObject prefab, string name)
	{
		GameObject go = GameObject.Find(name);
		
		// HUD already instantiated
	    if (go != null) return go;
			
	    GameObject parentPanel = GameObject.Find("Panel");
	    if (parentPanel == null)
	    {
	        Debug.LogError ("Parent Panel not found!!! ");
	        return null;
	    }
	        
	    go = Instantiate(prefab) as GameObject;
	    go.name = name;
	    go.transform.parent = parentPanel.transform;
	
	    // normalize children scale
	    go.transform.localScale = Vector3.one;
	    go.transform.localPosition = Vector3.zero;
	
	    return go;
	}
	
	/// <summary>
	/// Same as InstantiateHUDPrefab, except the prefab is loaded from a Resources path.
	/// </summary>
	public GameObject InstantiateHUDWithPath (string hudPath, string hudName)
	{
		GameObject go = GameObject.Find(hudName);
		
		// HUD already instantiated
	    if (go != null) return go;
			
	    GameObject parentPanel = GameObject.Find("Panel");
	    if (parentPanel == null)
	    {
	        Debug.LogError ("Parent Panel not found!!! ");
	        return null;
	    }
	        
	    go = Instantiate(Resources.Load(hudPath)) as GameObject;
	    go.name = hudName;
	    go.transform.parent = parentPanel.transform;
	
	    // normalize children scale
	    go.transform.localScale = Vector3.one;
	    go.transform.localPosition = Vector3.zero;
	
	    return go;
	}
	
	
}
