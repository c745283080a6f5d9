/*
 * Shows an isometric furniture piece in one of four facings and tracks its cell footprint for that
 * facing. The facing sprites come from the inspector array or from child objects found on first
 * use. SetOrientation and NextOrientation change the facing, recompute the swapped or unswapped
 * footprint through SetSize, and then enable and mirror the matching sprite in RefreshObject. With
 * only one sprite, the two facings that would need a second sprite reuse the first one.
 */
using UnityEngine;

public class FurnitureObject : MonoBehaviour
{
    public int paletteID;
    public int isoCellFloor;
    public int isoCellX;
    public int isoCellY;

    public bool isStatic;
    public bool isWalkable;

    #region ORIENTATIONS AND SIZE
    public GameObject[] SpriteObject;

    /// <summary>
    /// Footprint in cells as authored for the unrotated piece; components are truncated to int when
    /// copied into isoCellWidth and isoCellHeight.
    /// </summary>
    public Vector2 Size;
    private int isoCellWidth;
    private int isoCellHeight;

    private Orientations orientation;
    #endregion

    #region UNITY_METODOS
    private void InitOrientations()
    {
        // Keeps an array already filled in the inspector, so the child lookup runs only when it is
        // empty.
        if (SpriteObject.Length > 0)
        {
            return;
        }

        Transform SpriteOneChild = transform.FindChild("Orientation0");
        Transform SpriteTwoChild = transform.FindChild("Orientation2");

        if (SpriteOneChild != null && SpriteTwoChild != null)
        {
            SpriteObject = new GameObject[2];
            SpriteObject[0] = SpriteOneChild.gameObject;
            SpriteObject[1] = SpriteTwoChild.gameObject;
        }
        else if (SpriteOneChild != null)
        {
            SpriteObject = new GameObject[1];
            SpriteObject[0] = SpriteOneChild.gameObject;
        }
        else
        {
            // The array is left as it was, so RefreshObject later returns early and nothing is
            // shown or mirrored.
            Debug.LogError("FURNITUREOBJECT.CS - NO SE HAN ENCONTRADO ORIENTACIONES");
        }
    }

    void Start()
    {
        InitOrientations();

        // Inicializamos el sprite por defecto
        RefreshObject();
    }

    public void NextOrientation()
    {
        int Or = (int)orientation;
        int newOr = 0;

        // Cycles NW to NE to SE to SW and back to NW; an unknown value logs an error and falls
        // back to the enum value 0.
        switch (Or)
        {
            case (int)Orientations.NW:
                newOr = (int)Orientations.NE;
                break;
            case (int)Orientations.NE:
                newOr = (int)Orientations.SE;
                break;
            case (int)Orientations.SW:
                newOr = (int)Orientations.NW;
                break;
            case (int)Orientations.SE:
                newOr = (int)Orientations.SW;
                break;
            default:
                Debug.LogError("Unknown orientation! " + Or);
                break;
        }

        SetOrientation((Orientations)newOr);
    }

    void Update()
    {
    }
    #endregion

    #region INIT_METHODS
    private void RefreshObject()
    {
        if (SpriteObject.Length < 1)
            return;

        // Each facing enables one sprite and flips it horizontally with an x scale of -1 where
        // needed: NW and NE share the first sprite, NE mirrored; SW and SE use the second, SE
        // mirrored, or the first when only one exists.
        switch (orientation)
        {
            case Orientations.NW:
                SpriteObject[0].gameObject.SetActive(true);
                SpriteObject[0].gameObject.transform.localScale = Vector3.one;
                if (SpriteObject.Length > 1)
                    SpriteObject[1].gameObject.SetActive(false);
                break;

            case Orientations.NE:
                SpriteObject[0].gameObject.SetActive(true);
                SpriteObject[0].gameObject.transform.localScale = new Vector3(-1, 1, 1);
                if (SpriteObject.Length > 1)
                    SpriteObject[1].gameObject.SetActive(false);
                break;

            case Orientations.SW:
                if (SpriteObject.Length > 1)
                {
                    SpriteObject[1].gameObject.SetActive(true);
                    SpriteObject[1].gameObject.transform.localScale = Vector3.one;
                    SpriteObject[0].gameObject.SetActive(false);
                }
                else
                {
                    SpriteObject[0].gameObject.SetActive(true);
                    SpriteObject[0].gameObject.transform.localScale = Vector3.one;
                }
                break;

            case Orientations.SE:
                if (SpriteObject.Length > 1)
                {
                    SpriteObject[1].gameObject.SetActive(true);
                    SpriteObject[1].gameObject.transform.localScale = new Vector3(-1, 1, 1);
                    SpriteObject[0].gameObject.SetActive(false);
                }
                else
                {
                    SpriteObject[0].gameObject.SetActive(true);
                    SpriteObject[0].gameObject.transform.localScale = new Vector3(-1, 1, 1);
                }
                break;

            default:
                Debug.LogError("ORIENTACION NO VALIDA - SPRITEINFO.CS");
                break;
        }
    }

    public void SetOrientation(Orientations Or)
    {
        // Runs the child lookup here because this can be called before Start.
        InitOrientations();

        int auxOr = (int)Or;

        // With a single sprite, integer values above 1 are folded onto 0 or 1: 2 gives |0 - 1| = 1
        // and 3 gives |1 - 1| = 0.
        if (auxOr > 1 && SpriteObject.Length < 2)
        {
            auxOr = Mathf.Abs(auxOr % 2 - 1);

            Or = (Orientations)auxOr;
        }

        orientation = Or;
        // The footprint must be recomputed before the sprites are refreshed so both reflect the
        // same facing.
        SetSize();

        RefreshObject();
    }

    public int GetOrientation()
    {
        return (int)orientation;
    }

    private void SetSize()
    {
        // NW and SE keep Size as (width, height); NE and SW swap the two, e.g. Size (2, 1) in NE
        // gives width 1 and height 2.
        switch (orientation)
        {
            case Orientations.NW:
                isoCellWidth = (int)Size[0];
                isoCellHeight = (int)Size[1];
                break;

            case Orientations.NE:
                isoCellWidth = (int)Size[1];
                isoCellHeight = (int)Size[0];
                break;

            case Orientations.SW:
                isoCellWidth = (int)Size[1];
                isoCellHeight = (int)Size[0];
                break;

            case Orientations.SE:
                isoCellWidth = (int)Size[0];
                isoCellHeight = (int)Size[1];
                break;

            default:
                Debug.LogError("ORIENTACION NO VALIDA - SPRITEINFO.CS");
                break;
        }
    }

    public int[] GetSize()
    {
        // Returns a new two-element array {width, height} on each call, so callers may keep or
        // change it freely.
        int[] aux = new int[2];

        aux[0] = isoCellWidth;
        aux[1] = isoCellHeight;

        return aux;
    }

    /// <summary>
    /// Sets the footprint and facing without touching the sprites and without the single-sprite
    /// folding done in SetOrientation.
    /// </summary>
    public void SetValues(Vector2 tam, Orientations Or)
    {
        Size = tam;
        orientation = Or;
        SetSize();
    }
    #endregion

    public void SetSortingLayer(string layerName)
    {
        // Called without includeInactive, this finds only renderers on active objects, so a
        // currently hidden facing sprite keeps its old sorting layer.
        SpriteRenderer[] childSprites = GetComponentsInChildren<SpriteRenderer>();

        foreach (SpriteRenderer spriteRender in childSprites)
        {
            spriteRender.sortingLayerName = layerName;
        }
    }
}
