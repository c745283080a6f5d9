/*
 * Builds the isometric scene from a house JSON and keeps the walkable grid in step with it.
 * SetTileMap destroys any previous SceneRoot, paints the floor, wall, character and furniture rows
 * through PaintLayer and AddTileToLayer, centres the root, optionally adds the player's avatar,
 * and then fills the grid with CalculateWalkableTiles. AddTileToLayer records every non-floor
 * object in sceneTiles, and characters and furniture in their own lists. MarkTile reads those
 * lists and each object's SpriteInfo or FurnitureObject to open or close cells. Prefabs come from
 * the inspector palettes, looked up by name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using MiniJSON;
using Object = UnityEngine.Object;

// The runtime twin of SceneEditorManager: builds the isometric scene from a house JSON
// (same rows, palettes and AddTileToLayer) and keeps the walkable grid the avatars walk on.
public class SceneManager : MonoBehaviour
{
	/// <summary>
	/// Layer names are also the names of the layer objects under SceneRoot; character rows are
	/// placed on the furniture layer.
	/// </summary>
	public string floorLayerName = "Floor";
	public string furnitureLayerName = "Furniture";
	public string wallBackLayerName = "WallBack";
	public string wallFrontLayerName = "WallFront";

	// Prefabs
	public Object[] floorTiles;
	public Object[] furnitureTiles;
	public Object[] wallTiles;
	/// <summary>
	/// The player's avatar is taken from this palette at its gender index.
	/// </summary>
	public Object[] characterTiles;

	/// <summary>
	/// Set from the JSON's optional "name"; null when the key is absent.
	/// </summary>
	public string currentHouseName;

	/// <summary>
	/// Maps a palette name to its prefab array; Palette fills it on first use.
	/// </summary>
	private Dictionary<string, Object[]> tilesDictionary = new Dictionary<string, Object[]>();
	private static SceneManager mInstance = null;
	private string sceneRootName = "SceneRoot";
	/// <summary>
	/// Holds every non-floor object placed by AddTileToLayer; destroyed entries are dropped only
	/// when it is read through GetSceneTiles.
	/// </summary>
	private List<GameObject> sceneTiles = new List<GameObject>();
	private List<GameObject> sceneFurniture = new List<GameObject>();
	private List<GameObject> sceneCharacters = new List<GameObject>();
	/// <summary>
	/// Indexed [x, y] over w × h cells; a cell is true only where a walkable floor tile lies and no
	/// blocking object covers it.
	/// </summary>
	private bool[,] walkableTiles;
	private int w;
	private int h;
	bool centerWorld = true;

	public static SceneManager Instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = FindObjectOfType(typeof(SceneManager)) as SceneManager;

				// When no instance is in the scene, the Resources prefab is instantiated so that
				// the palettes are filled; an empty object is used if that prefab is missing, and
				// the component is added if the object lacks it.
				if (mInstance == null)
				{
					// The palettes live in the prefab's inspector fields
					Object prefab = Resources.Load("Prefabs/SceneManager");
					GameObject go = prefab != null ? (GameObject)Instantiate(prefab) : new GameObject();
					go.name = "SceneManager";
					mInstance = go.GetComponent<SceneManager>();
					if (mInstance == null)
					{
						mInstance = go.AddComponent<SceneManager>();
					}
				}
			}
			return mInstance;
		}
	}

	void Awake()
	{
		// The first instance stays; a later copy destroys its whole GameObject at once, so two
		// managers don't paint into the same SceneRoot.
		if (mInstance == null || mInstance == this)
		{
			mInstance = this;
		}
		else
		{
			DestroyImmediate(gameObject);
		}
	}

	void OnDestroy()
	{
		// Only the registered instance clears the static, so destroying a rejected duplicate
		// leaves the live one in place.
		if (mInstance == this)
		{
			mInstance = null;
		}
	}

	/// <summary>
	/// Returns the live array, not a copy: CalculateWalkableTiles refills it in place, while
	/// SetTileMap replaces it with a new one.
	/// </summary>
	public bool[,] GetWalkableTiles()
	{
		return walkableTiles;
	}

	public List<GameObject> GetSceneTiles()
	{
		// Unity's overloaded == treats destroyed objects as null, so objects destroyed elsewhere
		// are pruned before callers iterate.
		sceneTiles.RemoveAll(go => go == null);
		return sceneTiles;
	}

	public List<GameObject> GetSceneFurniture()
	{
		sceneFurniture.RemoveAll(go => go == null);
		return sceneFurniture;
	}

	// addPlayer: the local player's avatar is placed at "player_pos" (scenes that bring their own avatars pass false)
	public void SetTileMap(string tilemapJSON, bool addPlayer)
	{
		// The old root is destroyed immediately so the GameObject.Find calls later in this method
		// can't return the old scene's objects.
		GameObject sceneRoot = GameObject.Find(sceneRootName);
		if (sceneRoot != null)
		{
			DestroyImmediate(sceneRoot);
		}
		sceneRoot = new GameObject(sceneRootName);
		sceneTiles.Clear();
		sceneFurniture.Clear();
		sceneCharacters.Clear();

		IDictionary dict = (IDictionary)Json.Deserialize(tilemapJSON);

		w = Convert.ToInt32(dict["width"]);
		h = Convert.ToInt32(dict["height"]);
		walkableTiles = new bool[w, h];
		currentHouseName = dict.Contains("name") ? dict["name"] as string : null;
		// isoOffset stays zero while the tiles are placed and only gets the centring shift after
		// all layers are painted.
		Constants.isoOffset = Vector3.zero;
		Constants.isoCellsX = w;
		Constants.isoCellsY = h;
		// The floor is the only layer painted walkable by default; characters and furniture share
		// the furniture layer.
		PaintLayer((IList)dict["floor"], sceneRoot.transform, floorLayerName, "floor", true, true);
		PaintLayer((IList)dict["wall_back"], sceneRoot.transform, wallBackLayerName, "wall", true, false);
		PaintLayer((IList)dict["wall_front"], sceneRoot.transform, wallFrontLayerName, "wall", true, false);
		PaintLayer((IList)dict["character"], sceneRoot.transform, furnitureLayerName, "character", false, false);
		PaintLayer((IList)dict["furniture"], sceneRoot.transform, furnitureLayerName, "furniture", false, false);

		if (centerWorld)
		{
			// Same rule as SceneEditorManager.PaintLayer: the middle of the map's extents goes to the origin
			Vector3 tempv = sceneRoot.transform.localPosition;
			// Example: w = 10 and h = 6 move the root left by (9 + 5) · (tileWidth / 2) / 2 and
			// down by (9 − 5) · (tileHeight / 2) / 2.
			tempv.x -= (w - 1 + (h - 1)) * (Constants.tileWidth / 2) / 2;
			tempv.y -= ((w - 1) * (Constants.tileHeight / 2) - (h - 1) * (Constants.tileHeight / 2)) / 2;
			sceneRoot.transform.localPosition = tempv;
			Constants.isoOffset = new Vector3(-tempv.x, -tempv.y, 0);
		}

		if (addPlayer)
		{
			IList pos = dict.Contains("player_pos") ? dict["player_pos"] as IList : null;
			// Without "player_pos" the avatar starts in the middle cell, e.g. (5, 3) on a 10 × 6
			// map.
			int[] cell = pos != null ? new int[] { Convert.ToInt32(pos[0]), Convert.ToInt32(pos[1]) } : new int[] { w / 2, h / 2 };
			// GetGenderIndex is -1 while no gender is set, so Max falls back to the first
			// character prefab.
			GameObject player = AddTileToLayer("character", Mathf.Max(0, User.GetGenderIndex()), 0, 0, cell[0], cell[1], 0, furnitureLayerName, false, true);
			if (player != null)
			{
				player.tag = "Player";
				player.AddComponent<Player>();
			}
		}

		// Runs last so that the grid covers every object painted above.
		CalculateWalkableTiles();
	}

	private void PaintLayer(IList rows, Transform parent, string layerName, string tilesPaletteName, bool isStatic, bool isWalkable)
	{
		if (rows == null)
		{
			return;
		}

		// An existing layer object with this name is reused and moved under the new root;
		// AddTileToLayer creates missing layers too.
		GameObject layer = GameObject.Find(layerName);
		if (layer == null)
		{
			layer = new GameObject(layerName);
		}
		layer.transform.parent = parent;

		for (int iterRow = 0; iterRow < rows.Count; ++iterRow)
		{
			IList row = (IList)rows[iterRow];
			// Each row is [palette index + 1, orientation, floor level, cell x, cell y, optional
			// walkable]. For example, [3, 1, 0, 4, 2] places palette entry 2 with orientation 1 at
			// cell (4, 2) on floor 0 and uses the layer's default walkability.
			int tileIndex = Convert.ToInt32(row[0]) - 1;
			bool walkable = row.Count > 5 ? Convert.ToBoolean(row[5]) : isWalkable;

			if (tileIndex < 0) continue; // 0 means no tile

			AddTileToLayer(tilesPaletteName, tileIndex, 0, Convert.ToInt32(row[1]), Convert.ToInt32(row[3]), Convert.ToInt32(row[4]), Convert.ToInt32(row[2]), layerName, isStatic, walkable);
		}
	}

	public GameObject AddTileToLayer(string tilesPaletteName, int tileIndex, int tileView, int tileOri, int isoCellX, int isoCellY, int isoCellFloor, string layerName, bool isStatic, bool isWalkable = false)
	{
		// Any exception here is logged and the method returns null, for example with no SceneRoot,
		// an unknown palette name or an index past the palette. Callers must check the result.
		try
		{
			GameObject sceneRoot = GameObject.Find(sceneRootName);
			Transform t = sceneRoot.transform.Find(layerName);
			if (t == null)
			{
				t = (new GameObject(layerName)).transform;
				t.transform.parent = sceneRoot.transform;
			}

			Object[] currentTiles = Palette(tilesPaletteName);

			Vector3 pos = Utils.IsoCellToWorldZ(new int[2] { isoCellX, isoCellY }, isoCellFloor);

			GameObject go = Instantiate(currentTiles[tileIndex], pos, Quaternion.identity) as GameObject;

			// A clone named "Chair(Clone)" at index 3 on the Furniture layer becomes
			// "Furniture_Chair_3"; the split at the first space or parenthesis drops Unity's clone
			// suffix.
			go.name = layerName + "_" + go.name.Split(new string[] { " ", "(" }, StringSplitOptions.None)[0] + "_" + tileIndex;
			go.transform.parent = t.transform;
			if (tilesPaletteName != "character")
			{
				// Characters keep their prefab settings. Other objects get their cell, flags and
				// palette id on SpriteInfo or, if they have none, on FurnitureObject.
				SpriteInfo info = go.GetComponent<SpriteInfo>();
				if (info != null)
				{
					info.CurrentView = tileView;
					info.isoCellX = isoCellX;
					info.isoCellY = isoCellY;
					info.isoCellFloor = isoCellFloor;
					info.isStatic = isStatic;
					info.isWalkable = isWalkable;
					info.paletteID = tileIndex;
					info.CurrentOrientation = tileOri;
					// Front walls keep the sorting layer set on their prefab.
					if (layerName != wallFrontLayerName) info.SetSortingLayer(layerName);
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
					if (layerName != wallFrontLayerName) fo.SetSortingLayer(layerName);
				}
				IsoActor ia = go.GetComponent<IsoActor>();
				if (ia != null)
				{
					ia.floor = isoCellFloor;
				}
			}

			if (layerName != floorLayerName) // Excluir suelo ya que no puede estar por delante de nada
			{
				sceneTiles.Add(go);
			}
			// CalculateWalkableTiles uses sceneCharacters to skip avatars when it closes cells.
			if (tilesPaletteName == "character")
			{
				sceneCharacters.Add(go);
			}
			else if (tilesPaletteName == "furniture")
			{
				sceneFurniture.Add(go);
			}
			return go;
		}
		catch (Exception e)
		{
			Debug.Log(e.ToString());
		}

		return null;
	}

	/// <summary>
	/// Only removes the object from the three lists; the caller still has to destroy it and call
	/// CalculateWalkableTiles.
	/// </summary>
	public void RemoveTileFromLayer(GameObject go)
	{
		sceneTiles.Remove(go);
		sceneFurniture.Remove(go);
		sceneCharacters.Remove(go);
	}

	// Recomputes the grid in place (MovableItem keeps the array): floor tiles open their cells,
	// walls and furniture that are not walkable close theirs; characters never block.
	public void CalculateWalkableTiles()
	{
		// Nothing to compute before the first SetTileMap.
		if (walkableTiles == null)
		{
			return;
		}
		// Every cell starts closed, so cells without a floor tile stay unwalkable.
		Array.Clear(walkableTiles, 0, walkableTiles.Length);

		// Floor tiles are read from the layer's children because they are not in sceneTiles. They
		// are marked first so that obstacles marked afterwards override them.
		GameObject floor = GameObject.Find(sceneRootName + "/" + floorLayerName);
		if (floor != null)
		{
			for (int i = 0; i < floor.transform.childCount; i++)
			{
				MarkTile(floor.transform.GetChild(i).gameObject, true);
			}
		}
		foreach (GameObject go in GetSceneTiles())
		{
			if (!sceneCharacters.Contains(go))
			{
				MarkTile(go, false);
			}
		}
	}

	private void MarkTile(GameObject go, bool isFloor)
	{
		// stepY sets the direction in which the footprint runs along y: +1 for SpriteInfo, -1 for
		// FurnitureObject.
		int x, y, cellsX, cellsY, stepY = 1;
		bool walkable;
		SpriteInfo si = go.GetComponent<SpriteInfo>();
		FurnitureObject fo = go.GetComponent<FurnitureObject>();
		if (si != null)
		{
			x = si.isoCellX;
			y = si.isoCellY;
			walkable = si.isWalkable;
			// Turned sprites swap their footprint, as in MovableItem
			bool turned = si.CurrentOrientation == (int)CharacterAnimationManager.Orientation.FRONT_LEFT || si.CurrentOrientation == (int)CharacterAnimationManager.Orientation.BACK_LEFT;
			// A sprite 2 cells wide and 1 high, turned FRONT_LEFT or BACK_LEFT, covers 1 cell in x
			// and 2 in y.
			cellsX = turned ? si.isoCellHeight : si.isoCellWidth;
			cellsY = turned ? si.isoCellWidth : si.isoCellHeight;
		}
		else if (fo != null)
		{
			x = fo.isoCellX;
			y = fo.isoCellY;
			walkable = fo.isWalkable;
			cellsX = fo.GetSize()[0];
			cellsY = fo.GetSize()[1];
			stepY = -1; // furniture objects grow towards lower rows (MovableItem.CheckSpace)
		}
		else
		{
			return;
		}

		// Walkable obstacles leave the floor's value as it is. Floor tiles write their own flag
		// and obstacles write false.
		if (!isFloor && walkable)
		{
			return;
		}
		for (int i = 0; i < cellsX; i++)
		{
			for (int j = 0; j < cellsY; j++)
			{
				// Example: furniture at (4, 4) with size 2 × 3 covers x 4–5 and y 4, 3 and 2.
				int cx = x + i;
				int cy = y + j * stepY;
				// Cells outside the map are skipped, so objects overhanging an edge don't index
				// past the array.
				if (cx >= 0 && cy >= 0 && cx < w && cy < h)
				{
					walkableTiles[cx, cy] = isFloor && walkable;
				}
			}
		}
	}

	private Object[] Palette(string tilesPaletteName)
	{
		// Built once from the arrays assigned at that moment. An unknown name throws
		// KeyNotFoundException, which AddTileToLayer catches.
		if (tilesDictionary.Count == 0)
		{
			tilesDictionary.Add("floor", floorTiles);
			tilesDictionary.Add("furniture", furnitureTiles);
			tilesDictionary.Add("wall", wallTiles);
			tilesDictionary.Add("character", characterTiles);
		}
		return tilesDictionary[tilesPaletteName];
	}
}
