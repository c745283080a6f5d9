/*
 * Lets a placed item be dragged around the isometric map in edit mode, snapping it cell by cell
 * and showing whether its footprint fits. Start caches the item's components, its footprint and
 * the walkable-tile array, builds a per-cell overlay, and adds 2D colliders so mouse picks can hit
 * the item (one per child sprite for furniture objects). Update starts a drag when the first
 * collider under the pointer belongs to the item, moves it through MoveItem, and on release writes
 * the final cell back through UpdatePosition. CheckSpace tints the item and overlay after each
 * snap or rotation. Footprints extend along +y for sprite items and along -y for furniture
 * objects, and UpdateGrid and CheckSpace must agree on this. AutoDestroy undoes the setup and
 * removes the component.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Use this class to drag and drop items in edit mode.
/// </summary>
public class MovableItem : MonoBehaviour {

    SpriteRenderer spRenderer;

    /// <summary>
    /// Sprite items have spInfo and furniture items have fObject, and most methods branch on which
    /// one is non-null. UpdateTileSize reads fObject whenever spInfo is null.
    /// </summary>
    SpriteInfo spInfo;
    FurnitureObject fObject;
    /// <summary>
    /// Footprint size in iso cells. UpdateTileSize sets it, and the loops in UpdateGrid and
    /// CheckSpace use it.
    /// </summary>
    int cellsX;
    int cellsY;

    /// <summary>
    /// Indexed [x, y] over Constants.isoCellsX by Constants.isoCellsY, where false marks a blocked
    /// cell. It is fetched once in Start.
    /// </summary>
    bool[,] walkableTiles;

    /// <summary>
    /// True from a mouse-down on the item until the mouse button is released.
    /// </summary>
    bool dragging = false;

    /// <summary>
    /// World positions captured at drag start. MoveItem offsets startPos by how far the mouse has
    /// moved since then.
    /// </summary>
    Vector3 startMousePos;
    Vector3 startPos;

    /// <summary>
    /// The item's own pick collider. Shop buttons reuse their existing collider, and other sprite
    /// items get one added in Start or RotateItem.
    /// </summary>
    PolygonCollider2D itemCollider;

    /// <summary>
    /// Result of the most recent CheckSpace call.
    /// </summary>
    public bool fitsInPlace = true;

    /// <summary>
    /// When true, clicking the item opens the edition buttons and flags the item walkable while it
    /// is moved. When false, Start checks the space right away.
    /// </summary>
    public bool editMode = false;
    public bool moved = false;
    public bool autodestroy = true;

    public bool debugMode = false;

    /// <summary>
    /// Map-wide debug overlay, built lazily by DebugCollision and destroyed when debugMode is
    /// turned off.
    /// </summary>
    GameObject dbugParent;
    SpriteRenderer[,] dbugSR;

    /// <summary>
    /// One overlay tile per footprint cell, parented to the item so the tiles follow it while it is
    /// dragged.
    /// </summary>
    List<GameObject> gridGO = new List<GameObject>();

    /// <summary>
    /// Colliders added to a furniture object's child sprites. AutoDestroy removes them.
    /// </summary>
    List<PolygonCollider2D> colliders = new List<PolygonCollider2D>();

    /// <summary>
    /// The cell the item last snapped to. MoveItem only moves the item when the computed cell
    /// differs from it.
    /// </summary>
    int[] lastIsoCell = new int[2];

    FurnitureShop fShop;

    // Use this for initialization
    void Start() {
        // Initialize variables
        spRenderer = (SpriteRenderer)GetComponent("SpriteRenderer");
        spInfo = (SpriteInfo)GetComponent("SpriteInfo");
        fObject = GetComponent<FurnitureObject>();

        // Get last iso cell
        lastIsoCell = Utils.WorldToISOCell(transform.position);

        // Get walkable tiles
        walkableTiles = SceneManager.Instance.GetWalkableTiles();

        // Get the size of the item
        UpdateTileSize();
        // UpdateTileSize must run first because UpdateGrid loops over cellsX and cellsY.
        UpdateGrid();

        // remove grid
        foreach (GameObject go in gridGO)
        {
            // The overlay starts fully transparent. CheckSpace or a later click recolours it.
            go.GetComponent<SpriteRenderer>().material.color = new Color(0, 0, 0, 0);
        }

        // Shop buttons keep their existing collider, and their click script is disabled while the
        // item is editable. AutoDestroy re-enables it.
        if (gameObject.GetComponent<FoodShopButton>() != null)
        {
            gameObject.GetComponent<FoodShopButton>().enabled = false;
            itemCollider = gameObject.GetComponent<PolygonCollider2D>();
        } else if (gameObject.GetComponent<EntertainmentButton>() != null)
        {
            gameObject.GetComponent<EntertainmentButton>().enabled = false;
            itemCollider = gameObject.GetComponent<PolygonCollider2D>();
        }

        if (fObject != null)
        {
            // Passing true includes inactive children, so every child sprite gets a collider.
            SpriteRenderer[] childSprites = fObject.transform.GetComponentsInChildren<SpriteRenderer>(true);
            for (int i = 0; i < childSprites.Length; i++)
            {
                PolygonCollider2D tmpC = childSprites[i].gameObject.AddComponent<PolygonCollider2D>();
                // Only colliders that were actually returned are tracked for removal in
                // AutoDestroy.
                if (tmpC != null)
                {
                    colliders.Add(tmpC);
                }
            }

        } else if (itemCollider == null)
        {
            // Generate a 2d collider
            itemCollider = gameObject.AddComponent<PolygonCollider2D>();
        }

        // Outside edit mode the fit is shown immediately at the current position.
        if (!editMode)
        {
            CheckSpace();// Check if still fits on the isometric space
        }

        fShop = GameObject.Find("FurnitureShop").GetComponent<FurnitureShop>();
    }

    void Update()
    {
        // Clicks made while the pointer is over a UI element are ignored.
        if (UICamera.hoveredObject != null)
        {
            return;
        }

        // Initialize dragging on this gameobject
        if (Input.GetMouseButtonDown(0))
        {
            Vector3 mPosReal = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Every collider under the point is returned, but only results[0] is compared against
            // the item.
            Collider2D[] results = Physics2D.OverlapPointAll(new Vector2(mPosReal.x, mPosReal.y));

            if (results.Length > 0)
            {
                try
                {
                    // tmpGO defaults to the item itself. For furniture it becomes the hit child
                    // sprite, so the comparison below matches a child collider.
                    GameObject tmpGO = gameObject;

                    if (fObject != null)
                    {
                        SpriteRenderer[] childSprites = fObject.GetComponentsInChildren<SpriteRenderer>();
                        
                        for (int i = 0; i < childSprites.Length; i++)
                        {
                            if (results[0].gameObject == childSprites[i].gameObject)
                            {
                                tmpGO = childSprites[i].gameObject;
                                break;
                            }
                        }
                    }


                    if (results[0].gameObject == tmpGO)
                    {
                        // While buying, a sprite item is draggable only if it is the selected
                        // shopping item or if its paletteID equals the selected item's asset ID.
                        if (fShop.buying)
                        {
                            if (spInfo != null && tmpGO != fShop.selectedShoppingItem.gameObject && spInfo.paletteID != fShop.selectedShoppingItem.GetAssetID())
                            {
                                return;
                            }

                            // Comprobamos que interseccionamos con el gameobject correcto
                            if (fObject != null)
                            {
                                // If edition buttons exist for furniture, they must be following
                                // the hit child's grandparent. Otherwise the click is ignored.
                                GameObject outsideGO = GameObject.Find("ShopButtons(Clone)");
                                if (outsideGO != null)
                                {
                                    EditionButtons editionB = outsideGO.GetComponent<EditionButtons>();
                                    if (editionB.followedTransform.gameObject != tmpGO.transform.parent.parent.gameObject)
                                    {
                                        return;
                                    }
                                }
                            }

                        }


                        // Constants.lockPan stays set for the whole drag and is cleared on
                        // release.
                        dragging = true;
                        Constants.lockPan = true;
                        startMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                        startPos = transform.position;

                        if (editMode)
                        {
                            // Show outside buttons.
                            DestroyImmediate(GameObject.Find("ShopButtons(Clone)"));

                            if (GameObject.Find("ShopButtons(Clone)") == null)
                            {
                                fShop.GetComponent<ShowHideHUD>().Hide();

                                GameObject goButtons = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Editing/ShopButtons"), new Vector3(0, 0, 0), Quaternion.identity);
                                EditionButtons eb = goButtons.GetComponent<EditionButtons>();
                                eb.FShop = fShop;
                                eb.followedTransform = transform;
                                eb.SetStored(true);
                            }


                            // The item is flagged walkable while it is picked up and the scene's
                            // walkable tiles are recalculated. The flag is reset to false on mouse
                            // release.
                            if (gameObject.GetComponent<SpriteInfo>() != null)
                            {
                                gameObject.GetComponent<SpriteInfo>().isWalkable = true;
                            }
                            else
                            {
                                gameObject.GetComponent<FurnitureObject>().isWalkable = true;
                            }

                            UpdateGrid();
                            CheckSpace();
                            SetSortingLayer("WallFront");
                            SceneManager.Instance.CalculateWalkableTiles();
                        }
                    } else
                    {
                        // A click on another collider in edit mode hides this item's overlay.
                        if (editMode)
                        {
                            foreach (GameObject go in gridGO)
                            {
                                go.GetComponent<SpriteRenderer>().material.color = new Color(0, 0, 0, 0);
                            }
                        }
                    }
                }
                catch (System.Exception e)
                {
                    // Exceptions during the pick are logged and swallowed, so this frame starts no
                    // drag.
                    Debug.LogError(e.Message);
                }
            } else
            {
                // A click on empty space removes the object named EditionButtons(Clone) and hides
                // the overlay in edit mode.
                DestroyImmediate(GameObject.Find("EditionButtons(Clone)"));

                if (editMode)
                {
                    foreach (GameObject go in gridGO)
                    {
                        go.GetComponent<SpriteRenderer>().material.color = new Color(0, 0, 0, 0);
                    }
                }
            }
        }

        // Dragging on this gameobject
        if (dragging)
        {
            // The shop is marked as edited on every frame of the drag.
            fShop.setEdited();

            // On release the drag ends, the final cell is stored, panning is unlocked and the
            // walkable flag is cleared.
            if (Input.GetMouseButtonUp(0))
            {
                dragging = false;
                startMousePos = Vector3.zero;
                UpdatePosition();
                Constants.lockPan = false;

                if (gameObject.GetComponent<SpriteInfo>() != null)
                {
                    gameObject.GetComponent<SpriteInfo>().isWalkable = false;
                }
                else
                {
                    gameObject.GetComponent<FurnitureObject>().isWalkable = false;
                }

                return;
            }

            // get mouse real position
            Vector3 mPosReal = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            MoveItem(mPosReal);
        }

        // Runs every frame whether or not a drag is active.
        DebugCollision();
    }

    void MoveItem(Vector3 actualPosition)
    {
        // Example: the mouse started at (2, 1) and the item at (5, 5). With the mouse now at (3,
        // 1.5), delta is (-1, -0.5) and newPos is (6, 5.5), which is then snapped to its cell.
        Vector3 delta = startMousePos - actualPosition;
        Vector3 newPos = startPos - delta;

        int[] isoCell = Utils.WorldToISOCell(newPos);

        // Each change of cell plays the drag sound, snaps the item to that cell's world position
        // and rechecks the fit.
        if (isoCell[0] != lastIsoCell[0] || isoCell[1] != lastIsoCell[1])
        {
            AudioManager.Instance.PlayFX("fx_drag", 0.8f);

            Vector3 cellPosition = Utils.IsoCellToWorld(isoCell);

            transform.position = cellPosition;

            CheckSpace();

            lastIsoCell = isoCell;
        }

    }

    /// <summary>
    /// Advances the orientation and recomputes the footprint, since width and height can swap. For
    /// sprite items it also replaces the collider so it is regenerated from the new sprite. The
    /// item's cell, overlay and fit are then refreshed, and UpdatePosition also clears the walkable
    /// flag.
    /// </summary>
    public void RotateItem()
    {
        if (spInfo != null)
        {
            spInfo.CurrentOrientation = spInfo.NextOrientation();
        }

        if (fObject != null)
            fObject.NextOrientation();

        UpdateTileSize();

        if (spInfo != null)
        {
            DestroyImmediate(itemCollider);
            itemCollider = gameObject.AddComponent<PolygonCollider2D>();
        }

        UpdatePosition();
        UpdateGrid();
        CheckSpace();
    }

    /// <summary>
    /// Undoes the setup from Start, then removes the overlay and finally this component.
    /// </summary>
    public void AutoDestroy()
    {
        if (fObject)
        {
            for (int i = 0; i < colliders.Count; i++)
            {
                DestroyImmediate(colliders[i]);
            }
        }

        // Shop buttons keep their collider and have their click script re-enabled, while other
        // sprite items lose the generated collider.
        if (itemCollider != null)
        {
            if (gameObject.GetComponent<FoodShopButton>() != null)
            {
                gameObject.GetComponent<FoodShopButton>().enabled = true;
            }else if(gameObject.GetComponent<EntertainmentButton>() != null)
            {
                gameObject.GetComponent<EntertainmentButton>().enabled = true;
            }
            else if(spInfo)
            {
                DestroyImmediate(itemCollider);
            }
        }

        RemoveGrid();
        DestroyImmediate(this);
    }

    /// <summary>
    /// Footprint defaults to width by height. For sprite items the orientation can swap the two.
    /// </summary>
    void UpdateTileSize()
    {
        // get cell size
        cellsX = (spInfo != null ? spInfo.isoCellWidth : fObject.GetSize()[0]);
        cellsY = (spInfo != null ? spInfo.isoCellHeight : fObject.GetSize()[1]);

        if (spInfo != null)
        {
            // The orientation is the third underscore-separated part of the sprite name. For
            // example, "sofa_a_1" gives 1, which swaps width and height. A name with fewer than
            // three parts or a non-numeric part throws here.
            int orientationIndex = System.Convert.ToInt32(spRenderer.sprite.name.Split(new string[] { "_" }, System.StringSplitOptions.None)[2]);

            if (orientationIndex == 0 || orientationIndex == 3)
            {
                // get cell size
                cellsX = (spInfo != null ? spInfo.isoCellWidth : fObject.GetSize()[0]);
                cellsY = (spInfo != null ? spInfo.isoCellHeight : fObject.GetSize()[1]);
            }
            else if (orientationIndex == 1 || orientationIndex == 2)
            {
                // get cell size
                cellsX = (spInfo != null ? spInfo.isoCellHeight : fObject.GetSize()[1]);
                cellsY = (spInfo != null ? spInfo.isoCellWidth : fObject.GetSize()[0]);
            }
        }
    }

    /// <summary>
    /// Writes the item's current cell into whichever of SpriteInfo or FurnitureObject is present,
    /// and marks it not walkable.
    /// </summary>
    void UpdatePosition()
    {
        SpriteInfo si = gameObject.GetComponent<SpriteInfo>();
        FurnitureObject fo = gameObject.GetComponent<FurnitureObject>();

        int[] isoCell = Utils.WorldToISOCell(transform.position);
        if (si != null)
        {
            si.isWalkable = false;
            si.isoCellX = isoCell[0];
            si.isoCellY = isoCell[1];
        }

        if (fo != null)
        {
            fo.isWalkable = false;
            fo.isoCellX = isoCell[0];
            fo.isoCellY = isoCell[1];
        }
    }
    
    /// <summary>
    /// Destroys each overlay tile and starts an empty list.
    /// </summary>
    public void RemoveGrid()
    {
        // clean previous grid
        if (gridGO != null)
        {
            foreach (GameObject go in gridGO)
            {
                DestroyImmediate(go);
            }
        }

        gridGO = new List<GameObject>();
    }

    /// <summary>
    /// Builds cellsX × cellsY tiles starting at the item's cell. For example, a 2×3 furniture
    /// object at (4, 7) covers x 4–5 and y 7, 6, 5, while a sprite item at (4, 7) covers y 7, 8, 9.
    /// </summary>
    public void UpdateGrid()
    {
        int[] isoCell = Utils.WorldToISOCell(transform.position);

        RemoveGrid();

        // create new grid
        for (int x = 0; x < cellsX; x++)
        {
            for (int y = 0; y < cellsY; y++)
            {
                GameObject tmpGO;

                if (fObject != null)
                {
                    tmpGO = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Grid/gridFillCenter"), Utils.IsoCellToWorld(new int[] { isoCell[0] + x, isoCell[1] - y }), Quaternion.identity);
                } else
                {
                    tmpGO = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Grid/gridFillCenter"), Utils.IsoCellToWorld(new int[] { isoCell[0] + x, isoCell[1] + y }), Quaternion.identity);
                }

                tmpGO.transform.parent = transform;
                gridGO.Add(tmpGO);
            }
        }
    }

    /// <summary>
    /// When debugMode is on, one tile per map cell is built once, then retinted every frame: red
    /// where walkableTiles is false, green elsewhere. Turning debugMode off destroys the tiles, so
    /// turning it on again rebuilds them.
    /// </summary>
    void DebugCollision()
    {
        if (debugMode)
        {
            if (dbugParent == null)
            {
                dbugSR = new SpriteRenderer[Constants.isoCellsX, Constants.isoCellsY];

                dbugParent = new GameObject();
                dbugParent.name = "debugCollision";

                for (int x = 0; x < Constants.isoCellsX; x++)
                {
                    for (int y = 0; y < Constants.isoCellsY; y++)
                    {
                        GameObject tmpGO = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Grid/gridFillCenter"), Utils.IsoCellToWorld(new int[] { x, y }), Quaternion.identity);
                        tmpGO.transform.parent = dbugParent.transform;
                        dbugSR[x, y] = tmpGO.GetComponent<SpriteRenderer>();
                    }
                }
            }

            for (int x = 0; x < Constants.isoCellsX; x++)
            {
                for (int y = 0; y < Constants.isoCellsY; y++)
                {
                    if (!walkableTiles[x, y])
                    {
                        dbugSR[x,y].material.color = new Color(1, 0, 0, 0.2f);
                    } else
                    {
                        dbugSR[x, y].material.color = new Color(0, 1, 0, 0.2f);
                    }
                }
            }
        }
        else
        {
            if (dbugParent != null)
            {
                DestroyImmediate(dbugParent);
            }
        }
    }

    /// <summary>
    /// The item fits only if every footprint cell is inside the map and walkable. Each break only
    /// leaves the inner loop, but fitsInPlace stays false once set.
    /// </summary>
    bool CheckSpace()
    {
        // get isometric cell position
        int[] isoCell = Utils.WorldToISOCell(transform.position);

        fitsInPlace = true;

        // Iterate over sprites' dimensions
        for (int x = 0; x < cellsX; x++)
        {
            for (int y = 0; y < cellsY; y++)
            {
                // Check if 'x' is inside the grid
                if (isoCell[0] + x < 0 || isoCell[0] + x >= Constants.isoCellsX)
                {
                    fitsInPlace = false;
                    break;
                }

                // Check if 'y' is inside the grid
                if (fObject != null)
                {
                    if (isoCell[1] - y < 0 || isoCell[1] - y >= Constants.isoCellsY)
                    {
                        fitsInPlace = false;
                        break;
                    }

                    // check isoCell collision
                    if (!walkableTiles[isoCell[0] + x, isoCell[1] - y])
                    {
                        fitsInPlace = false;
                        break;
                    }

                } else
                {
                    if (isoCell[1] + y < 0 || isoCell[1] + y >= Constants.isoCellsY)
                    {
                        fitsInPlace = false;
                        break;
                    }

                    // check isoCell collision
                    if (!walkableTiles[isoCell[0] + x, isoCell[1] + y])
                    {
                        fitsInPlace = false;
                        break;
                    }
                }
                
            }
        }

        // When the item fits, it is drawn white and its overlay is green at 0.2 alpha.
        if (fitsInPlace)
        {
            if (spInfo != null)
            {
                spRenderer.material.color = Color.white;
            }

            if (fObject != null)
            {
                SpriteRenderer[] tmpSR = gameObject.GetComponentsInChildren<SpriteRenderer>();

                for (int j = 0; j < tmpSR.Length; j++)
                {
                    // Overlay tiles are clones of the gridFillCenter prefab, so their names start
                    // with "grid" and they keep their own colour.
                    if (tmpSR[j].gameObject.name.StartsWith("grid"))
                    {
                        continue;
                    }

                    tmpSR[j].material.color = Color.white;
                }
            }

            // Update grid filling
            foreach (GameObject go in gridGO)
            {
                go.GetComponent<SpriteRenderer>().material.color = new Color(0, 1, 0, 0.2f);
            }
        }
        else
        {
            // Update grid color to red
            if (spInfo != null)
            {
                spRenderer.material.color = new Color(1, 0, 0, 1);
                spRenderer.sortingOrder = 10000;
                spRenderer.sortingLayerName = "WallFront";
            }

            if (fObject != null)
            {
                SpriteRenderer[] tmpSR = gameObject.GetComponentsInChildren<SpriteRenderer>();

                for (int i = 0; i < tmpSR.Length; i++)
                {
                    if (tmpSR[i].gameObject.name.StartsWith("grid"))
                    {
                        continue;
                    }

                    tmpSR[i].material.color = new Color(1, 0, 0, 1);
                    tmpSR[i].sortingOrder = 10000;
                    tmpSR[i].sortingLayerName = "WallFront";
                }
            }

            foreach (GameObject go in gridGO)
            {
                go.GetComponent<SpriteRenderer>().material.color = new Color(1, 0, 0, 0.5f);
            }
        }

        return fitsInPlace;
    }

    /// <summary>
    /// For furniture the layer is applied to every child renderer, including the overlay tiles.
    /// </summary>
    public void SetSortingLayer(string layername)
    {
        if (spInfo != null)
        {
            spRenderer.sortingLayerName = layername;
        }

        if (fObject != null)
        {
            SpriteRenderer[] tmpSR = gameObject.GetComponentsInChildren<SpriteRenderer>();

            for (int j = 0; j < tmpSR.Length; j++)
            {
                tmpSR[j].sortingLayerName = layername;
            }
        }
    }
}
