/*
 * Runs an isometric tile-map editor: it builds a grid of floor tiles, lets the user pick a prefab
 * from a palette, previews it under the mouse and places it on click, and saves, loads or enlarges
 * the map through the Server events. Tiles move as rows of ints: palette index plus one,
 * orientation, floor level, cell X, cell Y and an optional walkable flag. SaveTileList writes
 * these rows, onSizeSubmit and onResizeSubmit generate them, and SetTileMap and PaintLayer read
 * them back through AddTileToLayer, which instantiates each prefab under SceneRoot/<layer>. Width,
 * height, Constants.isoCellsX/Y, Constants.isoOffset and the bounds fields are shared state, and
 * they are reset before each repaint so the root can be recentred. Awake hides the editing UI,
 * which only appears after a map is created or loaded, and SaveSceneData must run before
 * OverwriteSceneData so the save lists and the scene name are filled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using MiniJSON;
using System.Linq;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Single editor controller. Its public On* methods are wired to UI buttons, and its private
/// On*House* handlers are subscribed to Server events while the component is enabled.
/// </summary>
public class SceneEditorManager : MonoBehaviour
{

	/// <summary>
	/// Names of the child objects under the scene root that hold each layer. They are also compared
	/// against the layer names passed around by the toggle and button handlers.
	/// </summary>
	public string floorLayerName = "Floor";
	public string furnitureLayerName = "Furniture";
	public string wallBackLayerName = "WallBack";
	public string wallFrontLayerName = "WallFront";
	public Object AvatarPrefab;

	/// <summary>
	/// Maps the palette keys "floor", "furniture", "wall" and "character" to the prefab arrays. It
	/// is filled only in Awake by the first instance, and any other key throws on lookup.
	/// </summary>
	private Dictionary<string, Object[]> tilesDictionary = new Dictionary<string, Object[]>();
	private static SceneEditorManager mInstance = null;
	/// <summary>
	/// Every layer object is a child of the root with this name. Saving, resizing and
	/// AddTileToLayer all look it up with GameObject.Find, so only one root may exist at a time.
	/// </summary>
	private string sceneRootName = "SceneRoot";

	// Prefabs
	public Object[] floorTiles;
	public Object[] furnitureTiles;
	public Object[] wallTiles;
	public Object[] characterTiles;
	/// <summary>
	/// Largest world X reached by the map, used to centre the root horizontally. It is reset to 0
	/// before each full repaint and raised by PaintLayer.
	/// </summary>
	private float rightMostTileX = 0;
	
	//GUI
	public InputField width;
	public InputField height;
	public InputField resizeWidth;
	public InputField resizeHeight;
	public Sprite buttonsSprite;
	public GameObject scrollContent;
	public GameObject togglesObject;
	public GameObject prefabsObject;
	public GameObject sizeObject;
	public GameObject newsceneObject;
	public GameObject savesceneObject;
	public GameObject resizeSceneObject;
	public GameObject loadsceneObject;
	public GameObject savePopUpObject;
	public GameObject loadPopUpObject;
	public GameObject overwritePopUpObject;
	public GameObject tileFloorObject;
	public GameObject resizePopUpObject;
	public GameObject foodShop;

	private int sortDepth;
	private bool sorting;
	private float nextSorting;
	private List<GameObject> sceneTiles = new List<GameObject>();
	private List<GameObject> movingObjects = new List<GameObject>();
	private float sortingRate = 0.05f;
	/// <summary>
	/// Sized from the loaded map's width and height in SetTileMap.
	/// </summary>
	private bool[,] walkableTiles;

	/// <summary>
	/// The selected* fields describe the current brush: the target layer name, the palette key used
	/// for tilesDictionary, the prefab index, the orientation (0 to 3) and the floor level used for
	/// new tiles.
	/// </summary>
	private GameObject selectedTile;
	private int w;
	private int h;
	private string selectedLayer = null;
	private string selectedPalette = null;
	private int selectedIndex = -1;
	private int selectedTileOrientation = 0;
	private int selectedTileFloor = 0;

	private string sceneNameSave = string.Empty;
	/// <summary>
	/// Rows collected by the last SaveSceneData call. They are kept so that OverwriteSceneData can
	/// resend the same data after the server rejects a POST.
	/// </summary>
	IList floorTileListSave = new List<int[]>();
	IList wallbackTileListSave = new List<int[]>();
	IList wallfrontTileListSave = new List<int[]>();
	IList furnitureTileListSave = new List<int[]>();

	/// <summary>
	/// Translucent preview of the selected prefab that follows the mouse. It is destroyed and
	/// recreated whenever the selection or the layer toggle changes.
	/// </summary>
	private GameObject ShadowTile;
	public bool toggleWalkablesMode = false;
	/// <summary>
	/// Sentinel start values, so the first painted layer always replaces them. The centring code
	/// averages the two values to find the vertical middle of the map.
	/// </summary>
	private float topMostTileY = -10000;
	private float bottomMostTileY = 10000;

	/// <summary>
	/// Indexes into floorTiles that new maps and resize borders are filled with. Each random pick
	/// is stored plus one, matching the row format in which 0 means no tile.
	/// </summary>
	public int[] defaultFloorTileIndexes = new int[] {4, 55, 56, 57};
	/// <summary>
	/// Spacing of generated floor tiles. With 2, only cells whose X and Y are both even get a tile,
	/// and the rest get 0 and are skipped when painting.
	/// </summary>
	public int floorTileCells = 2;
	bool centerWorld = true;

	/// <summary>
	/// Lazy singleton. It returns the registered instance, otherwise searches the scene, and as a
	/// last resort creates a new GameObject carrying this component.
	/// </summary>
	public static SceneEditorManager Instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = FindObjectOfType(typeof(SceneEditorManager)) as SceneEditorManager;
				
				if (mInstance == null)
				{
					GameObject go = new GameObject("SceneManager");
					mInstance = go.AddComponent<SceneEditorManager>();
				}
			}
			return mInstance;
		}
	}
	
	/// <summary>
	/// Flips the walkables flag and tints every state of the clicked button red while it is on and
	/// white while it is off. Normal, highlighted and pressed colours are all set, so the tint does
	/// not change on hover or press.
	/// </summary>
	public void ToggleWalkablesMode(GameObject button)
	{
		toggleWalkablesMode = !toggleWalkablesMode;
		Button b = button.GetComponent<Button>();
		var colors = b.colors;
		colors.normalColor = toggleWalkablesMode ? Color.red : Color.white;
		colors.highlightedColor = colors.normalColor;
		colors.pressedColor = colors.normalColor;
		b.colors = colors;
	}
	
	/// <summary>
	/// The floor level for new tiles is clamped at 0 when decreasing and has no upper limit. The
	/// label sibling is refreshed in both cases.
	/// </summary>
	public void OnHeightChanged(GameObject button)
	{
		Text text = button.transform.parent.Find("floorLabel").GetComponent<Text>();
		if(button.name == "menos" && selectedTileFloor > 0)
		{
			selectedTileFloor--;
		}
		else if(button.name == "mas")
		{
			selectedTileFloor++;
		}
		text.text = selectedTileFloor.ToString();
	}
	
	/// <summary>
	/// Starting a new scene reloads the current level, which discards all editor state.
	/// </summary>
	public void OnNewSceneSubmit()
	{
		Application.LoadLevel(Application.loadedLevel);
	}
	
	public void OnSaveSceneSubmit()
	{
		savePopUpObject.SetActive(true);
	}
	
	public void OnLoadSceneSubmit()
	{
		loadPopUpObject.SetActive(true);
	}

	/// <summary>
	/// Opens the resize dialog and shows the current cell counts, so the user can enter a size that
	/// is not smaller.
	/// </summary>
	public void OnResizeSceneSubmit()
	{
		resizePopUpObject.SetActive(true);
		resizePopUpObject.transform.Find("Text").GetComponent<Text>().text = "New size\n(actual: " + 
			Constants.isoCellsX + 
			" , " +
				Constants.isoCellsY +
				"):";
	}
	
	public void ClosePopUp(GameObject go)
	{
		go.SetActive(false);
	}
	
	/// <summary>
	/// Only starts the request. The map is built later in OnGetHouseSuccess or logged in
	/// OnGetHouseFailed.
	/// </summary>
	public void LoadSceneData(InputField input)
	{
		Server.GetHouse(input.text);
		Debug.Log("LOAD SCENE " + input.text);
	}

	/// <summary>
	/// Resends the lists and name stored by the last SaveSceneData as a PUT. It is reached from the
	/// overwrite dialog opened by OnPostHouseFailed.
	/// </summary>
	public void OverwriteSceneData()
	{
		Server.PutHouse(sceneNameSave, floorTileListSave, wallbackTileListSave, wallfrontTileListSave, furnitureTileListSave, Constants.isoCellsX, Constants.isoCellsY);
	}

	/// <summary>
	/// Unsubscribes the same six handlers that OnEnable adds, so a disabled or destroyed editor no
	/// longer receives server results.
	/// </summary>
	private void OnDisable()
	{
		Server.getHouseSuccess -= OnGetHouseSuccess;
		Server.getHouseFailed -= OnGetHouseFailed;
		Server.postHouseSuccess -= OnPostHouseSuccess;
		Server.postHouseFailed -= OnPostHouseFailed;
		Server.putHouseSuccess -= OnPutHouseSuccess;
		Server.putHouseFailed -= OnPutHouseFailed;
	}

	private void OnPostHouseSuccess(string result)
	{
		Debug.Log("SCENE SAVED with result: " + result);
		savePopUpObject.SetActive(false);
	}
	
	private void OnPostHouseFailed(int errorcode, string error)
	{
		// A 409 status (HTTP Conflict) makes the code swap the save dialog for the overwrite
		// dialog, whose confirmation leads to OverwriteSceneData. Other errors are only logged.
		if(errorcode == 409)
		{
			savePopUpObject.SetActive(false);
			overwritePopUpObject.SetActive(true);
		}
		else
		{
			Debug.Log("ERROR ON POST!!: " + error);
		}
	}

	private void OnPutHouseSuccess(string result)
	{
		Debug.Log("SCENE MODIFIED with result: " + result);
		overwritePopUpObject.SetActive(false);
	}
	
	private void OnPutHouseFailed(int errorcode, string error)
	{
		Debug.Log("ERROR ON PUT!!: " + error);
	}

	private void OnGetHouseSuccess(string result)
	{
		// SetTileMap sets w and h from the JSON, so the pan bounds below use the loaded map's
		// size.
		Instance.SetTileMap(result);
		// Pan bounds are taken from the world positions of the grid corners: the X of cell (0,0),
		// the X of (w,h), the Y of (0,h) and the Y of (w,0).
		Camera.main.GetComponent<MousePan>().panBounds = new Vector4(Utils.IsoCellToWorld(new int[] {0,0}).x,
			                                                             Utils.IsoCellToWorld(new int[] {w, h}).x,
			                                                             Utils.IsoCellToWorld(new int[] {0, h}).y,
		                                                             	 Utils.IsoCellToWorld(new int[] {w, 0}).y);

		// Show necessary buttons
		togglesObject.SetActive(true);
		newsceneObject.SetActive(true);
		savesceneObject.SetActive(true);
		resizeSceneObject.SetActive(true);
		// Hide not needed anymore buttons
		sizeObject.SetActive(false);
		loadsceneObject.SetActive(false);
		loadPopUpObject.SetActive(false);
		resizePopUpObject.SetActive(false);
	}
	
	private void OnGetHouseFailed(int errorcode, string error)
	{
		Debug.Log(error);
	}

	/// <summary>
	/// Collects every layer into its save list and POSTs it. On a name conflict the stored lists
	/// are reused by OverwriteSceneData.
	/// </summary>
	public void SaveSceneData(InputField input)
	{
		sceneNameSave = input.text;
		
		GameObject furnitureLayer = GameObject.Find(sceneRootName + "/" + furnitureLayerName);
		GameObject wallFrontLayer = GameObject.Find(sceneRootName + "/" + wallFrontLayerName);
		GameObject wallBackLayer = GameObject.Find(sceneRootName + "/" + wallBackLayerName);
		GameObject floorLayer = GameObject.Find(sceneRootName + "/" + floorLayerName);
		
		SaveTileList(furnitureTileListSave, furnitureLayer);
		SaveTileList(wallfrontTileListSave, wallFrontLayer);
		SaveTileList(wallbackTileListSave, wallBackLayer);
		// Only the floor list passes storeNonWalkable, so floor rows are the only ones that can
		// carry the sixth walkable value.
		SaveTileList(floorTileListSave, floorLayer, true);
		
		// Pasar a server
		Server.PostHouse(sceneNameSave, floorTileListSave, wallbackTileListSave, wallfrontTileListSave, furnitureTileListSave, Constants.isoCellsX, Constants.isoCellsY);
	}
	
	/// <summary>
	/// Rebuilds tilelist from the layer's children. Each row is {paletteID+1, orientation, floor,
	/// X, Y}, with a trailing 0 added for non-walkable tiles when storeNonWalkable is set.
	/// PaintLayer reads the same layout, and Convert.ToBoolean(0) turns the 0 back into not
	/// walkable.
	/// </summary>
	private void SaveTileList(IList tilelist, GameObject layer, bool storeNonWalkable = false)
	{
		if (layer != null)
		{
			// The list is cleared first, so saving twice does not append the same tiles again.
			tilelist.Clear ();
			
			
			// Duplicates are destroyed before the children are read, so stacked copies from
			// repeated clicks are saved once.
			RemoveDuplicates(layer);
			
			for (int i = 0; i < layer.transform.childCount; i++)
			{
				SpriteInfo info = layer.transform.GetChild(i).GetComponent<SpriteInfo>();
				if(info!=null)
				{
					int[] row;
					// Example: a non-walkable floor tile with paletteID 3 at cell (5,2),
					// orientation 1, floor 0 becomes {4,1,0,5,2,0}.
					if(storeNonWalkable && !info.isWalkable)
					{
						row = new int[]{info.paletteID + 1, info.CurrentOrientation, info.isoCellFloor, info.isoCellX, info.isoCellY, 0};
					}
					else
					{
						row = new int[]{info.paletteID + 1, info.CurrentOrientation, info.isoCellFloor, info.isoCellX, info.isoCellY};
					}
					
					tilelist.Add(row);
				}
				else
				{
					// Any child without a SpriteInfo is read as a FurnitureObject, so every child
					// of a saved layer needs one of the two components.
					FurnitureObject info2 = layer.transform.GetChild(i).GetComponent<FurnitureObject>();
					
					int[] row;
					if(storeNonWalkable && !info2.isWalkable)
					{
						row = new int[]{info2.paletteID + 1, info2.GetOrientation(), info2.isoCellFloor, info2.isoCellX, info2.isoCellY, 0};
					}
					else
					{
						row = new int[]{info2.paletteID + 1, info2.GetOrientation(), info2.isoCellFloor, info2.isoCellX, info2.isoCellY};
					}
					
					tilelist.Add(row);
				}
			}
		}
		else
		{
			Debug.LogError("Trying to save objects on null layer!!");
		}
	}

	/// <summary>
	/// Each frame, converts the mouse to an iso cell and moves the preview there. While a brush is
	/// selected, the scroll wheel rotates it and a left click places it, but only when the pointer
	/// is not over UI.
	/// </summary>
	void Update()
	{
		// pos holds the cell X and Y under the mouse. Values outside 0..w-1 and 0..h-1 are refused
		// by the placement check below.
		int[] pos = Utils.WorldToISOCell(Camera.main.ScreenToWorldPoint(Input.mousePosition));
		bool pointOverGO = UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject();
		if(ShadowTile != null && selectedLayer != null && selectedPalette != null)
		{
			ShadowTile.transform.position = Utils.IsoCellToWorld(pos);
			// Orientation wraps within 0 to 3. Scrolling forward from 3 gives 0, and scrolling
			// back from 0 gives 3.
			if(Input.GetAxis("Mouse ScrollWheel") != 0 && !pointOverGO)
			{
				int orientationint = selectedTileOrientation;
				if(Input.GetAxis("Mouse ScrollWheel") > 0 ) // forward
				{
					if(orientationint >= 3)
					{
						orientationint = 0;
					}
					else
					{
						orientationint++;
					}
				}
				else if(Input.GetAxis("Mouse ScrollWheel") < 0 ) // backwards
				{
					if(orientationint <= 0)
					{
						orientationint = 3;
					}
					else
					{
						orientationint--;
					}
				}
				// ChangeSpriteView may reject the new value, in which case the old orientation is
				// kept.
				selectedTileOrientation = ChangeSpriteView(orientationint);
			}
			if(Input.GetMouseButtonDown(0))
			{
				string color = "<color='green'>";
				color += " pos: " + pos[0] + " , " + pos[1] + " (should be less than " + w + " , " + h + "    pointOverGO: " + pointOverGO;
				color += "</color>";
				Debug.Log(color);
			}
			// Tiles placed by hand are always static, and only those from the floor palette are
			// walkable.
			if(Input.GetMouseButtonDown(0)  && pos[0] >= 0 && pos[0] < w && pos[1] >= 0 && pos[1] < h && !pointOverGO)
			{
				AddTileToLayer (selectedPalette, selectedIndex, 0, selectedTileOrientation, pos[0], pos[1], selectedTileFloor, selectedLayer, true, selectedPalette == "floor" ? true : false);
			}
		}
	}

	/// <summary>
	/// Applies an orientation to the preview and returns the one it accepted. For SpriteInfo
	/// prefabs, a view with no sprite keeps the current orientation and sprite. FurnitureObject
	/// prefabs accept any value.
	/// </summary>
	int ChangeSpriteView(int newOrientation)
	{
		int resultOri = newOrientation;
		SpriteInfo info = ShadowTile.GetComponent<SpriteInfo>();
		if(info!=null)
		{
			SpriteRenderer sr = ShadowTile.GetComponent<SpriteRenderer>();
			switch(newOrientation)
			{
			case (int)Orientations.main:
				if(info.views[0].main != null)
				{
					sr.sprite = info.views[0].main;
				}
				else
				{
					// Example: scrolling to a view whose sprite is null returns
					// selectedTileOrientation unchanged, so the next scroll step starts from the
					// last valid view.
					resultOri = selectedTileOrientation;
				}
				break;
			case (int)Orientations.main2:
				if(info.views[0].main2 != null)
				{
					sr.sprite = info.views[0].main2; 
				}
				else
				{
					resultOri = selectedTileOrientation;
				}
				break;
			case (int)Orientations.alt:
				if(info.views[0].alt != null)
				{
					sr.sprite = info.views[0].alt; 
				}
				else
				{
					resultOri = selectedTileOrientation;
				}
				break;
			case (int)Orientations.alt2:
				if(info.views[0].alt2 != null)
				{
					sr.sprite = info.views[0].alt2; 
				}
				else
				{
					resultOri = selectedTileOrientation;
				}
				break;
			}
		}
		else
		{
			FurnitureObject fo = ShadowTile.GetComponent<FurnitureObject>();
			fo.SetOrientation((Orientations)newOrientation);
		}
		return resultOri;
	}
	
	

	/// <summary>
	/// Chooses the palette key from the layer name, where both wall layers share "wall" and every
	/// other layer uses "furniture". It then rebuilds the preview and resets orientation and floor
	/// level for the new brush.
	/// </summary>
	public void OnButtonSubmit(string layer, int index)
	{
		selectedIndex = index;
		if(layer == floorLayerName)
		{
			selectedPalette = "floor";
		}
		else if (layer == wallFrontLayerName || layer == wallBackLayerName)
		{
			selectedPalette = "wall";
		}
		else
		{
			selectedPalette = "furniture";
		}
		
		// Destruir el shadowtile anterior
		if(ShadowTile != null)
		{
			// DestroyImmediate removes the old preview at once, so only one object named
			// shadowTile exists at a time.
			DestroyImmediate(ShadowTile);
		}
		
		Object[] currentTiles = tilesDictionary[selectedPalette];
		ShadowTile = Instantiate(currentTiles[index], Vector3.zero, Quaternion.identity) as GameObject;
		ShadowTile.name = "shadowTile";
		SpriteInfo info = ShadowTile.GetComponent<SpriteInfo>();
		if(info!=null)
		{
			SpriteRenderer sr = ShadowTile.GetComponent<SpriteRenderer>();
			sr.sprite = info.views[0].main;
			// The preview keeps its colour at alpha 0.3 and draws on the Furniture sorting layer.
			// Only SpriteInfo prefabs get this treatment.
			sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, 0.3f);
			sr.sortingLayerName = "Furniture";
		}
		else
		{
			FurnitureObject fo = ShadowTile.GetComponent<FurnitureObject>();
			if(fo == null)
			{
				Debug.LogError("neither spriteinfo nor furnitureobject on object " + ShadowTile.name);
			}
			else
			{
				Debug.Log("AÑADIDO SHADOWTILE!");
			}
		}

		// Each new selection starts at orientation 0 and floor 0, and the floor control is shown
		// so the level can be changed.
		selectedTileOrientation = 0;

		// Activar el objeto de suelo y poner flortileisolcell a 0
		tileFloorObject.SetActive(true);
		selectedTileFloor = 0;
	}

	/// <summary>
	/// Builds one palette button under scrollContent with a child text label. Null prefab slots are
	/// skipped, which leaves a 25-unit gap at that index.
	/// </summary>
	public void CreateButton(Object[] tiles, int index)
	{
		if(tiles[index] == null) return;
		GameObject button = new GameObject();
		button.name = tiles[index].name + "_button";
		button.layer = 5; // UI
		button.transform.parent = scrollContent.transform;
		button.AddComponent<RectTransform>();
		Button b = button.AddComponent<Button>();
		Image im = button.AddComponent<Image>();
		im.sprite = buttonsSprite;
		im.type = Image.Type.Sliced;
		im.fillCenter = true;
		b.targetGraphic = im;

		button.GetComponent<RectTransform>().sizeDelta = new Vector2(scrollContent.transform.parent.GetComponent<RectTransform>().sizeDelta.x,
		                                                             20);
		button.GetComponent<RectTransform>().pivot = new Vector2(.5f, 1f);
		// Buttons are 20 units tall and spaced 25 apart: index 0 sits at Y 0 and index 3 at Y -75.
		button.transform.position = new Vector3(scrollContent.transform.position.x,
		                                        -index * 25,
		                                        0);
		// index is copied per call, so each button keeps its own prefab index. selectedLayer is
		// read from the field when the button is clicked.
		button.GetComponent<Button>().onClick.AddListener(delegate {this.OnButtonSubmit(selectedLayer, index);});

		
		GameObject buttonLabel = new GameObject();
		buttonLabel.name = tiles[index].name + "_label";
		buttonLabel.layer = 5; // UI
		buttonLabel.transform.parent = button.transform;
		Text label = buttonLabel.AddComponent<Text>();
		label.font = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
		label.alignment = TextAnchor.MiddleCenter;
		label.text = tiles[index].name;
		label.color = Color.black;
		label.rectTransform.position = Vector3.zero;
		label.rectTransform.sizeDelta = Vector2.zero;
		buttonLabel.GetComponent<RectTransform>().anchorMin = Vector2.zero;
		buttonLabel.GetComponent<RectTransform>().anchorMax = Vector2.one;
		buttonLabel.GetComponent<RectTransform>().pivot = new Vector2(.5f, 1f);
		buttonLabel.transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Switching layer clears the brush and preview, replaces the palette buttons with those for
	/// the chosen toggle, and records the new target layer. A toggle in the group must be active,
	/// because the name of the first active one is read.
	/// </summary>
	public void OnToggleChanged(ToggleGroup toggles)
	{
		tileFloorObject.SetActive(false);
		prefabsObject.SetActive(true);
		selectedLayer = null;
		selectedIndex = -1;
		if(ShadowTile != null)
		{
			DestroyImmediate(ShadowTile);
		}
		// Limpiar los botones generados anteriormente!( si no peta eterno)
		for(int i = 0; i < scrollContent.transform.childCount; ++i)
		{
			// Destroy is deferred to the end of the frame, and the loop index stays valid because
			// the children are not removed during the loop.
			Destroy(scrollContent.transform.GetChild(i).gameObject);
		}
		// Representar los botones de los tiles de ese toggle!
		string actToggle = toggles.ActiveToggles().FirstOrDefault().name; 
		switch(actToggle)
		{
		case "floor":
			// The content height is 25 per prefab, and the content is moved down by half of it.
			// Example: 10 floor tiles give a height of 250 and a Y of -125.
			scrollContent.GetComponent<RectTransform>().sizeDelta = new Vector2(scrollContent.GetComponent<RectTransform>().sizeDelta.x, 25 * floorTiles.Length);
			scrollContent.GetComponent<RectTransform>().position = new Vector3(scrollContent.GetComponent<RectTransform>().position.x, 
			                                                                           -scrollContent.GetComponent<RectTransform>().sizeDelta.y/2,
			                                                                           0);
			for(int i = 0; i < floorTiles.Length; ++i)
			{
				CreateButton(floorTiles, i);
			}
			
			Debug.Log("Floor Layer");
			selectedLayer = floorLayerName;
			break;
		case "wall_back":
			scrollContent.GetComponent<RectTransform>().sizeDelta = new Vector2(scrollContent.GetComponent<RectTransform>().sizeDelta.x, 25 * wallTiles.Length);
			scrollContent.GetComponent<RectTransform>().position = new Vector3(scrollContent.GetComponent<RectTransform>().position.x, 
			                                                                        -scrollContent.GetComponent<RectTransform>().sizeDelta.y/2,
			                                                                        0);
			for(int i = 0; i < wallTiles.Length; ++i)
			{
				CreateButton(wallTiles, i);
			}
			
			Debug.Log("WallBack Layer");
			selectedLayer = wallBackLayerName;
			break;
		case "wall_front":
			scrollContent.GetComponent<RectTransform>().sizeDelta = new Vector2(scrollContent.GetComponent<RectTransform>().sizeDelta.x, 25 * wallTiles.Length);
			scrollContent.GetComponent<RectTransform>().position = new Vector3(scrollContent.GetComponent<RectTransform>().position.x, 
			                                                                          -scrollContent.GetComponent<RectTransform>().sizeDelta.y/2,
			                                                                          0);
			for(int i = 0; i < wallTiles.Length; ++i)
			{
				CreateButton(wallTiles, i);
			}
			
			Debug.Log("WallBack Layer");
			selectedLayer = wallFrontLayerName;
			break;
		case "furniture":
			scrollContent.GetComponent<RectTransform>().sizeDelta = new Vector2(scrollContent.GetComponent<RectTransform>().sizeDelta.x, 25 * furnitureTiles.Length);
			scrollContent.GetComponent<RectTransform>().position = new Vector3(scrollContent.GetComponent<RectTransform>().position.x, 
			                                                                          -scrollContent.GetComponent<RectTransform>().sizeDelta.y/2,
			                                                                          0);
			for(int i = 0; i < furnitureTiles.Length; ++i)
			{
				CreateButton(furnitureTiles, i);
			}
			
			Debug.Log("Furniture Layer");
			selectedLayer = furnitureLayerName;
			break;
		default:
			Debug.Log("ERROR IN TOGGLE GROUP!");
			break;
		}
	}
	
	/// <summary>
	/// Starts a new map from the typed size. Empty or "0" inputs are refused, and other text must
	/// parse as an int or int.Parse throws.
	/// </summary>
	public void onSizeSubmit()
	{
		if(width.text == string.Empty || width.text == "0" || height.text == string.Empty || height.text == "0")
		{
			Debug.LogWarning("INTRODUCE ALGUN VALOR EN LOS TEXTBOX!!!");
			return;
		}
		
		Debug.Log(width.text + "x" + height.text);
		
		w = int.Parse(width.text);
		h = int.Parse(height.text);

		Constants.isoCellsX = w;
		Constants.isoCellsY = h;

		// GENERATE A COOL MAP!!
		int[] indexes = new int[w * h];
		// A random palette slot is drawn for every one of the w*h cells. The loops below take them
		// in order through iterator.
		for(int it = 0; it < indexes.Length; ++it)
		{
			indexes[it] = UnityEngine.Random.Range(0, defaultFloorTileIndexes.Length);
		}

		int iterator = 0;
		IList floorRows = new List<object>();
		// Rows are generated for X 0..w-2 and Y 0..h-2. Example: for w=h=5 with floorTileCells 2,
		// tiles land at (0,0), (0,2), (2,0) and (2,2), and the other rows hold 0.
		for(int i = 0; i < w-1; ++i)
		{
			for(int j = 0; j < h-1; ++j)
			{
				int chosenTile = defaultFloorTileIndexes[indexes[iterator]] + 1;
				Debug.Log("RANDTILE: " + chosenTile + " (" + indexes[iterator] + ")");
				int[] row = new int[]{(i % floorTileCells == 0 && j % floorTileCells == 0) ? chosenTile : 0, 0, 0, i, j};
				floorRows.Add(row);
				iterator++;
			}
		}
		
		// The bounds and the offset are reset before painting, so the centring reflects only this
		// map.
		rightMostTileX = 0;
		topMostTileY = -10000;
		bottomMostTileY = 10000;
		Constants.isoOffset = Vector3.zero;
		// DestroyImmediate removes the old root now, so the new root created next is the one
		// GameObject.Find returns.
		GameObject sceneRoot = GameObject.Find(sceneRootName);
		if(sceneRoot != null)
		{
			DestroyImmediate(sceneRoot);
		}
		
		sceneRoot = new GameObject(sceneRootName);
		
		PaintLayer(floorRows, sceneRoot.transform, floorLayerName, "floor", true, true);
		// Moves the root so the map's middle sits at the origin. isoOffset stores the opposite
		// shift for the coordinate helpers in Utils.
		if(centerWorld)
		{
			Vector3 tempv = sceneRoot.transform.localPosition;
			tempv.x -= rightMostTileX/2;
			tempv.y -= (topMostTileY + bottomMostTileY)/2;
			sceneRoot.transform.localPosition = tempv;
			Constants.isoOffset = new Vector3(-tempv.x, -tempv.y, 0);
		}
		
		Camera.main.GetComponent<MousePan>().panBounds = new Vector4(Utils.IsoCellToWorld(new int[] {0,0}).x,
		                                                               Utils.IsoCellToWorld(new int[] {w, h}).x,
		                                                               Utils.IsoCellToWorld(new int[] {0, h}).y,
		                                                             Utils.IsoCellToWorld(new int[] {w, 0}).y);

		// Show necessary buttons
		togglesObject.SetActive(true);
		newsceneObject.SetActive(true);
		savesceneObject.SetActive(true);
		resizeSceneObject.SetActive(true);
		// Hide not needed anymore buttons
		sizeObject.SetActive(false);
		loadsceneObject.SetActive(false);

	}

	/// <summary>
	/// Enlarges the map without losing tiles. A smaller size is refused, existing tiles are shifted
	/// by a front margin, and only the new border cells get random floor tiles.
	/// </summary>
	public void onResizeSubmit()
	{
		if(resizeWidth.text == string.Empty || resizeWidth.text == "0" || resizeHeight.text == string.Empty || resizeHeight.text == "0")
		{
			Debug.LogWarning("INTRODUCE ALGUN VALOR EN LOS TEXTBOX!!!");
			return;
		}
		
		int newWidth = int.Parse(resizeWidth.text);
		int newHeight = int.Parse(resizeHeight.text);
		if(newWidth < Constants.isoCellsX || newHeight < Constants.isoCellsY)
		{
			Debug.LogWarning("New size (" + newWidth + " , " + newHeight + ")" +
			                  " is shorter than current size (" +
			                  Constants.isoCellsX + " , " + Constants.isoCellsY + ") " +
			                 "aborting to avoid losing data");
			return;
		}

		w = newWidth;
		h = newHeight;

		// < = Left, > = Right, - = below, | = over
		// 1º Calcular cuanto se añade por delante y por detrás
		int diffEvenFront_Width = (w - Constants.isoCellsX)/2;
		int diffEvenFront_Height = (h - Constants.isoCellsY)/2;
		// Comprobamos que sea par! si no lo es le sumamos 1!
		while(diffEvenFront_Width % 2 != 0)
		{
			diffEvenFront_Width++;
		}
		while(diffEvenFront_Height % 2 != 0)
		{
			diffEvenFront_Height++;
		}
		int diffEvenBack_Width = w - Constants.isoCellsX - diffEvenFront_Width;
		int diffEvenBack_Height = h - Constants.isoCellsY - diffEvenFront_Height;
		// 2º Recolocamos las piezas y redimensionamos!
		Constants.isoCellsX = w;
		Constants.isoCellsY = h;
		GameObject sceneRoot = GameObject.Find(sceneRootName);
		// The root's centring offset is cleared before the tiles are moved, so positions are
		// recomputed from cell coordinates alone and centring is done again below.
		sceneRoot.transform.localPosition = Vector3.zero;
		
		rightMostTileX = 0;
		topMostTileY = -10000;
		bottomMostTileY = 10000;
		Constants.isoOffset = Vector3.zero;

		// Recolocamos los objetos ya creados (front, back y layers)
		GameObject[] layers = new GameObject[]{GameObject.Find(sceneRootName + "/" + furnitureLayerName),
			                                   GameObject.Find(sceneRootName + "/" + wallFrontLayerName),
			                                   GameObject.Find(sceneRootName + "/" + wallBackLayerName),
			                                   GameObject.Find(sceneRootName + "/" + floorLayerName)};

		// Each layer's children get new cell coordinates and world positions. A missing layer is
		// skipped, and a child without a SpriteInfo is treated as a FurnitureObject.
		for(int layeriterator = 0; layeriterator < layers.Length; ++layeriterator)
		{
			GameObject layer = layers[layeriterator];
			if(layer == null) { continue; }
			for(int i = 0; i < layer.transform.childCount; ++i)
			{
				// Recolocamos
				Transform t = layer.transform.GetChild(i);
				SpriteInfo si = t.GetComponent<SpriteInfo>();
				if(si != null)
				{
					si.isoCellX += diffEvenFront_Width;
					si.isoCellY += diffEvenFront_Height;
					t.position = Utils.IsoCellToWorldZ(new int[2]{si.isoCellX, si.isoCellY}, si.isoCellFloor);
				}
				else
				{
					FurnitureObject fo = t.GetComponent<FurnitureObject>();
					fo.isoCellX += diffEvenFront_Width;
					fo.isoCellY += diffEvenFront_Height;
					t.position = Utils.IsoCellToWorldZ(new int[2]{fo.isoCellX, fo.isoCellY}, fo.isoCellFloor);
				}
			}
		}

		IList floorRows = new List<object>();
		// The rectangle covers the old map after the shift. Its width equals the old isoCellsX
		// because the new size minus both margins gives back the old size.
		Rect rect = new Rect(diffEvenFront_Width, diffEvenFront_Height, Constants.isoCellsX - diffEvenFront_Width - diffEvenBack_Width, Constants.isoCellsY - diffEvenFront_Height - diffEvenBack_Height);
		// Generamos las isometricosas chulis
		for(int i = 0; i < w-1; ++i)
		{
			for(int j = 0; j < h-1; ++j)
			{
				// Rect.Contains excludes the right and top edges, so cell (front+oldWidth, y) lies
				// outside the old area and gets a new floor tile.
				if(!rect.Contains(new Vector2(i, j)))
				{
					int randomSelector = UnityEngine.Random.Range(0, defaultFloorTileIndexes.Length);
					int chosenTile = defaultFloorTileIndexes[randomSelector] + 1;
					int[] row = new int[]{(i % floorTileCells == 0 && j % floorTileCells == 0) ? chosenTile : 0, 0, 0, i, j};
					floorRows.Add(row);
				}
			}
		}
		
		PaintLayer(floorRows, sceneRoot.transform, floorLayerName, "floor", true, true);
		if(centerWorld)

		{
			Vector3 tempv = sceneRoot.transform.localPosition;
			tempv.x -= rightMostTileX/2;
			tempv.y -= (topMostTileY + bottomMostTileY)/2;
			sceneRoot.transform.localPosition = tempv;
			Constants.isoOffset = new Vector3(-tempv.x, -tempv.y, 0);
		}
		
		Camera.main.GetComponent<MousePan>().panBounds = new Vector4(Utils.IsoCellToWorld(new int[] {0,0}).x,
		                                                             Utils.IsoCellToWorld(new int[] {w, h}).x,
		                                                             Utils.IsoCellToWorld(new int[] {0, h}).y,
		                                                             Utils.IsoCellToWorld(new int[] {w, 0}).y);
		
		// Show necessary buttons
		togglesObject.SetActive(true);
		newsceneObject.SetActive(true);
		savesceneObject.SetActive(true);
		resizeSceneObject.SetActive(true);
		// Hide not needed anymore buttons
		sizeObject.SetActive(false);
		resizePopUpObject.SetActive(false);
		loadsceneObject.SetActive(false);
	}

	/// <summary>
	/// The first instance registers itself and the palette dictionary, and a later duplicate is
	/// destroyed. The UI objects listed below are then hidden until a map exists.
	/// </summary>
	void Awake()
	{
		//Check if instance already exists
		if (mInstance == null)
		{
			mInstance = this;
			tilesDictionary.Add("floor", floorTiles);
			tilesDictionary.Add("furniture", furnitureTiles);
			tilesDictionary.Add("wall", wallTiles);
			tilesDictionary.Add("character", characterTiles);
		}
		else
		{
			DestroyImmediate(gameObject);	
		}

		//UI disabled at start
		togglesObject.SetActive(false);
		prefabsObject.SetActive(false);
		newsceneObject.SetActive(false);
		savesceneObject.SetActive(false);
		resizeSceneObject.SetActive(false);
		resizePopUpObject.SetActive(false);
		savePopUpObject.SetActive(false);
		loadPopUpObject.SetActive(false);
		overwritePopUpObject.SetActive(false);
		tileFloorObject.SetActive(false);
	}
	
	/// <summary>
	/// OnEnable also registers the instance, in case it is re-enabled after OnDestroy cleared
	/// another one, and subscribes the server handlers that OnDisable removes.
	/// </summary>
	void OnEnable()
	{
		//Check if instance already exists
		if (mInstance == null)
		{
			//If not, set instance to this
			mInstance = this;
		}
		Server.getHouseSuccess += OnGetHouseSuccess;
		Server.getHouseFailed += OnGetHouseFailed;
		Server.postHouseSuccess += OnPostHouseSuccess;
		Server.postHouseFailed += OnPostHouseFailed;
		Server.putHouseSuccess += OnPutHouseSuccess;
		Server.putHouseFailed += OnPutHouseFailed;
	}
	
	/// <summary>
	/// Clears the static reference only if it points to this object, so destroying a duplicate does
	/// not unregister the real editor.
	/// </summary>
	void OnDestroy()
	{
		if (mInstance == this)
		{
			mInstance = null;
		}
	}
	
	/// <summary>
	/// Rebuilds the scene from the server's JSON. It expects the keys width, height, floor,
	/// wall_back, wall_front, character and furniture, where each list holds rows in the
	/// SaveTileList layout.
	/// </summary>
	public void SetTileMap(string tilemapJSON)
	{
		GameObject sceneRoot = GameObject.Find(sceneRootName);
		if(sceneRoot != null)
		{
			DestroyImmediate(sceneRoot);
		}
		else
		{
			sceneRoot = null;
		}
		
		sceneRoot = new GameObject(sceneRootName);
		
		
		IDictionary dict = (IDictionary)Json.Deserialize(tilemapJSON);
		
		// The map size comes from the JSON and overrides the current w and h, and Constants is
		// updated before painting so positions use the loaded size.
		walkableTiles = new bool[Convert.ToInt32(dict["width"]),Convert.ToInt32(dict["height"])];
		if(w == 0 || w != Convert.ToInt32(dict["width"])) w = Convert.ToInt32(dict["width"]);
		if(h == 0 || h != Convert.ToInt32(dict["height"])) h = Convert.ToInt32(dict["height"]);
		Constants.isoOffset = Vector3.zero;
		Constants.isoCellsX = w;
		Constants.isoCellsY = h;
		// Floor is static and walkable by default, walls are static and non-walkable, and
		// characters and furniture are non-static and non-walkable. A row's sixth value overrides
		// the walkable default.
		PaintLayer((IList)dict["floor"], sceneRoot.transform, floorLayerName, "floor", true, true);
		PaintLayer((IList)dict["wall_back"], sceneRoot.transform, wallBackLayerName, "wall", true, false);
		PaintLayer((IList)dict["wall_front"], sceneRoot.transform, wallFrontLayerName, "wall", true, false);
		// Characters share the furniture layer, so saving writes them into the furniture list.
		PaintLayer((IList)dict["character"], sceneRoot.transform, furnitureLayerName, "character", false, false);
		PaintLayer((IList)dict["furniture"], sceneRoot.transform, furnitureLayerName, "furniture", false, false);
		
		if(centerWorld)
		{
			Vector3 tempv = sceneRoot.transform.localPosition;
			tempv.x -= rightMostTileX/2;
			tempv.y -= (topMostTileY + bottomMostTileY)/2;
			sceneRoot.transform.localPosition = tempv;
			Constants.isoOffset = new Vector3(-tempv.x, -tempv.y, 0);
		}
		
	}

	/// <summary>
	/// Instantiates each row onto the named layer and widens the centring bounds. A null row list
	/// paints nothing, and a layer found anywhere by name is reparented under parent.
	/// </summary>
	private void PaintLayer(IList rows, Transform parent, string layerName, string tilesPaletteName, bool isStatic, bool isWalkable)
	{
		if (rows == null)
		{
			return;
		}
		
		GameObject layer = GameObject.Find(layerName);
		if (layer == null)
		{
			layer = new GameObject(layerName);
		}
		
		layer.transform.parent = parent;
		for (int iterRow = 0; iterRow < rows.Count; ++iterRow)
		{
			IList row = (IList)rows[iterRow];
			// Stored indices are one-based, so 0 becomes -1 and the row is skipped below.
			int tileIndex = Convert.ToInt32(row[0]) - 1;
			int tileOri = Convert.ToInt32(row[1]);
			int isoCellFloor = Convert.ToInt32(row[2]);
			int isoCellX = Convert.ToInt32(row[3]);
			int isoCellY = Convert.ToInt32(row[4]);
			bool walkable = isWalkable;
			if(row.Count > 5)
			{
				walkable = Convert.ToBoolean(row[5]);
			}

			// Skipping here leaves the empty cells produced by floorTileCells spacing with no
			// object.
			if(tileIndex < 0) continue; // 0 means no tile

			AddTileToLayer(tilesPaletteName, tileIndex, 0, tileOri, isoCellX, isoCellY, isoCellFloor, layerName, isStatic, walkable);
		}

		// The bounds come from w and h, not from the rows, so any non-empty layer yields the
		// grid's extremes. Example: w=4, h=3 gives a right X of 5*tileWidth/2, a top Y of
		// 3*tileHeight/2 and a bottom Y of -2*tileHeight/2. Centring then shifts the root by -2.5
		// tileWidth in X and -0.25 tileHeight in Y.
		if(centerWorld)

		{
			if(rows.Count > 0)
			{
				IList row = (IList)rows[0];
				Vector3 topmostTilePos = new Vector3(0,0,0);
				Vector3 rightmostTilePos = new Vector3((w - 1 + (h - 1)) * (Constants.tileWidth/2),
				                                       (w - 1 - (h - 1)) * (Constants.tileHeight/2),
				                                       0);
				Vector3 bottommostTilePos = new Vector3((w - 1) * (Constants.tileWidth/2),
				                                        (w - 1) * (Constants.tileHeight/2),
				                                        0);
				Vector3 topleftmostTilePos = new Vector3((h - 1) * (Constants.tileWidth/2),
				                                        -(h - 1) * (Constants.tileHeight/2),
				                                        0);
				// The fields only ever grow outward, so the widest extent across the painted
				// layers is kept.
				if(rightmostTilePos.x > rightMostTileX)
				{
					rightMostTileX = rightmostTilePos.x;
				}
				if(bottommostTilePos.y > topMostTileY)
				{
					topMostTileY = bottommostTilePos.y;
				}
				if(topleftmostTilePos.y < bottomMostTileY)
				{
					bottomMostTileY = topleftmostTilePos.y;
				}
			}
		}
	}
	
	/// <summary>
	/// Creates one prefab instance at the cell's world position on the layer, copies the cell and
	/// state values onto its SpriteInfo or FurnitureObject, and returns it. Any exception, such as
	/// a missing root, an unknown palette key or an index out of range, is logged and gives null.
	/// </summary>
	public GameObject AddTileToLayer(string tilesPaletteName, int tileIndex, int tileView, int tileOri, int isoCellX, int isoCellY, int isoCellFloor, string layerName, bool isStatic, bool isWalkable)
	{
		try
		{
			// A missing layer under the root is created on demand, so callers may paint into a
			// layer that does not exist yet.
			GameObject sceneRoot = GameObject.Find(sceneRootName);
			Transform t = sceneRoot.transform.Find(layerName);
			if(t == null)
			{
				t = (new GameObject(layerName)).transform;
				t.transform.parent = sceneRoot.transform;
			}
			
			Object[] currentTiles = tilesDictionary[tilesPaletteName];
			
			Vector3 pos = Utils.IsoCellToWorldZ(new int[2]{isoCellX, isoCellY}, isoCellFloor);
			
			GameObject go = Instantiate(currentTiles[tileIndex], pos, Quaternion.identity) as GameObject;
			
			// The clone name is cut at the first space or "(", then prefixed with the layer and
			// suffixed with the index. Example: "Sofa(Clone)" at index 7 on the Furniture layer
			// becomes "Furniture_Sofa_7". RemoveDuplicates relies on these names matching.
			go.name = layerName + "_" + go.name.Split(new string[]{" ", "("}, StringSplitOptions.None)[0] + "_" + tileIndex;
			go.transform.parent = t.transform;
			go.AddComponent<EditorTileObject>();
			// Character prefabs keep their own components untouched, and only other palettes get
			// cell data copied in.
			if(tilesPaletteName != "character")
			{
				SpriteInfo info = go.GetComponent<SpriteInfo>();
				if(info != null)
				{
					info.CurrentView = tileView;
					info.isoCellX = isoCellX;
					info.isoCellY = isoCellY;
					info.isoCellFloor = isoCellFloor;
					info.isStatic = isStatic;
					info.isWalkable = isWalkable;
					info.paletteID = tileIndex;
					info.CurrentOrientation = tileOri;
					// Wall-front tiles keep the sorting layer set on their prefab.
					if(layerName != wallFrontLayerName) info.SetSortingLayer(layerName);
				}
				else
				{
					FurnitureObject fo = go.GetComponent<FurnitureObject>(); // Only furniture object
					fo.isoCellX = isoCellX;
					fo.isoCellY = isoCellY;
					fo.isoCellFloor = isoCellFloor;
					fo.isStatic = isStatic;
					fo.isWalkable = isWalkable;
					fo.paletteID = tileIndex;
					fo.SetOrientation((Orientations)tileOri);
					if(layerName != wallFrontLayerName) fo.SetSortingLayer(layerName);
				}
				IsoActor ia = go.GetComponent<IsoActor>();
				if(ia != null){
					ia.floor = isoCellFloor;
				}
			}
			
			// Non-floor tiles are tracked in sceneTiles.
			if(layerName != floorLayerName) // Excluir suelo ya que no puede estar por delante de nada
			{
				sceneTiles.Add(go);
			}
			return go;
		}
		catch(Exception e)
		{
			Debug.Log(e.ToString());
		}
		
		return null;
	}
	
	/// <summary>
	/// Removes children that share both name and exact position, keeping one copy. Walking backward
	/// lets DestroyImmediate shift only the later children, which have already been checked.
	/// Example: [X@p, Y, X@p] destroys index 2 and keeps index 0.
	/// </summary>
	public void RemoveDuplicates(GameObject layer)
	{
		if (layer != null)
		{
			for (int a = layer.transform.childCount - 1; a >= 0; a--)
			{
				GameObject objA = layer.transform.GetChild(a).gameObject;
				for (int b = layer.transform.childCount - 1; b >= 0; b--)
				{
					GameObject objB = layer.transform.GetChild(b).gameObject;
					
					// Children with this exact name are never compared, so stacked copies of it
					// are all kept.
					if(objA.name == "WallFront_Tabique_13" || objB.name == "WallFront_Tabique_13")
					{
						continue;
					}
					
					
					// Breaking after the destroy matters because objA is gone and the inner loop
					// must not use it again.
					if (a != b && objA.name == objB.name && objA.transform.position == objB.transform.position)
					{
						DestroyImmediate(objA);
						break;
					}
				}
			}
		}
	}
}
