/*
 * Holds alternative sprite views for one object and switches its SpriteRenderer among up to four
 * orientation sprites of the selected view, alongside isometric cell data and a debug gizmo.
 * CurrentView picks an entry in views, and CurrentOrientation reads that entry to choose the
 * sprite. Changing the view alone redraws nothing until an orientation is assigned again.
 * NextOrientation only computes the next orientation that has a sprite; callers apply it by
 * assigning the result to CurrentOrientation.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteInfo : MonoBehaviour
{
    [SerializeField]
    public List<SpriteView> views = new List<SpriteView>();

    private int currentView = 0;
    /// <summary>
    /// Setting this leaves the rendered sprite alone, and every orientation lookup indexes views
    /// with it, so it must stay within the list's range.
    /// </summary>
    public int CurrentView
    {
        get {
            return currentView;
        }
        set {
            currentView = value;
        }
    }

    /// <summary>
    /// Stored as the int of an Orientation value; FRONT_RIGHT maps to the main sprite.
    /// </summary>
    private int currentOrientation = (int)CharacterAnimationManager.Orientation.FRONT_RIGHT;
    public int CurrentOrientation
    {
        get {
            return currentOrientation;
        }
        set {
            // Maps FRONT_RIGHT to main, FRONT_LEFT to main2, BACK_LEFT to alt2 and BACK_RIGHT to
            // alt. The stored value changes only when a renderer exists and the matching sprite is
            // non-null, so a missing sprite or any other value leaves sprite and orientation as
            // they were.
            SpriteRenderer spRenderer = GetComponent<SpriteRenderer>();
            if(spRenderer != null)
            {
                if(value == (int)CharacterAnimationManager.Orientation.FRONT_RIGHT)
                {
                    if(views[currentView].main != null)
                    {
                        spRenderer.sprite = views[currentView].main;
                        currentOrientation = value;
                    }
                }
                else if(value == (int)CharacterAnimationManager.Orientation.FRONT_LEFT)
                {
                    if(views[currentView].main2 != null)
                    {
                        spRenderer.sprite = views[currentView].main2;
                        currentOrientation = value;
                    }
                }
                else if(value == (int)CharacterAnimationManager.Orientation.BACK_LEFT)
                {
                    if(views[currentView].alt2 != null)
                    {
                        spRenderer.sprite = views[currentView].alt2;
                        currentOrientation = value;
                    }
                }
                else if(value == (int)CharacterAnimationManager.Orientation.BACK_RIGHT)
                {
                    if(views[currentView].alt != null)
                    {
                        spRenderer.sprite = views[currentView].alt;
                        currentOrientation = value;
                    }
                }
            }
        }
    }

    public void SetSortingLayer(string layerName)
    {
        SpriteRenderer spRenderer = GetComponent<SpriteRenderer>();
        spRenderer.sortingLayerName = layerName;
    }

    /// <summary>
    /// Width and height size the debug gizmo below; the other cell, flag and palette fields are not
    /// read within this class.
    /// </summary>
    public int isoCellWidth = 1;
    public int isoCellHeight = 1;
    public int isoCellFloor = 0;
	public int isoCellX = 0;
	public int isoCellY = 0;
	public bool isStatic = false;
    public bool isWalkable = false;
    public int paletteID = -1;
	
    public bool debugMe = false;

	private void Start()
    {}

	private void Update()
    {}

    /// <summary>
    /// Walks the cycle FRONT_RIGHT, FRONT_LEFT, BACK_LEFT, BACK_RIGHT and back, returning the first
    /// later orientation with a sprite in the current view. For a view with only main and alt,
    /// FRONT_RIGHT yields BACK_RIGHT and BACK_RIGHT yields FRONT_RIGHT. With no other sprite, or an
    /// unknown stored value, the current orientation comes back unchanged.
    /// </summary>
    public int NextOrientation()
    {
        int nextOrientation = currentOrientation;
        if(currentOrientation == (int)CharacterAnimationManager.Orientation.FRONT_RIGHT)
        {
            if(views[currentView].main2 != null)
            {
                nextOrientation = (int)CharacterAnimationManager.Orientation.FRONT_LEFT;
            }
            else if (views[currentView].alt2 != null)
            {
                nextOrientation = (int)CharacterAnimationManager.Orientation.BACK_LEFT;
            }
            else if (views[currentView].alt != null)
            {
                nextOrientation = (int)CharacterAnimationManager.Orientation.BACK_RIGHT;
            }
        }
        else if(currentOrientation == (int)CharacterAnimationManager.Orientation.FRONT_LEFT)
        {
            if (views[currentView].alt2 != null)
            {
                nextOrientation = (int)CharacterAnimationManager.Orientation.BACK_LEFT;
            }
            else if (views[currentView].alt != null)
            {
                nextOrientation = (int)CharacterAnimationManager.Orientation.BACK_RIGHT;
            }
            else if (views[currentView].main != null)
            {
                nextOrientation = (int)CharacterAnimationManager.Orientation.FRONT_RIGHT;
            }
        }
        else if(currentOrientation == (int)CharacterAnimationManager.Orientation.BACK_LEFT)
        {
            if (views[currentView].alt != null)
            {
                nextOrientation = (int)CharacterAnimationManager.Orientation.BACK_RIGHT;
            }
            else if (views[currentView].main != null)
            {
                nextOrientation = (int)CharacterAnimationManager.Orientation.FRONT_RIGHT;
            }
            else if (views[currentView].main2 != null)
            {
                nextOrientation = (int)CharacterAnimationManager.Orientation.FRONT_LEFT;
            }
        }
        else if(currentOrientation == (int)CharacterAnimationManager.Orientation.BACK_RIGHT)
        {
            if (views[currentView].main != null)
            {
                nextOrientation = (int)CharacterAnimationManager.Orientation.FRONT_RIGHT;
            }
            else if (views[currentView].main2 != null)
            {
                nextOrientation = (int)CharacterAnimationManager.Orientation.FRONT_LEFT;
            }
            else if (views[currentView].alt2 != null)
            {
                nextOrientation = (int)CharacterAnimationManager.Orientation.BACK_LEFT;
            }
        }

        return nextOrientation;
    }
	
	private void OnDrawGizmos()
	{
		if(debugMe)
		{
			Gizmos.color = Constants.debugISOColor;
			
			Vector3 pointA = Utils.WorldToISO(transform.position);
			
			// Traces the footprint's left and bottom edges in iso space: for A at (5,3,0), width 2
			// and height 1, B is (5,2,0) and C is (7,2,0).
			Vector3 pointB = pointA - new Vector3(0,isoCellHeight,0);
			Vector3 pointC = pointB + new Vector3(isoCellWidth,0,0);
			
			Gizmos.DrawLine(pointA, pointB);
			Gizmos.DrawLine(pointB, pointC);
			
			int[] cell = Utils.WorldToISOCell(transform.position);
			Debug.Log("Position: " + transform.position + ", ISOPOS: " + pointA + ", ISOCELL: " + cell[0] + " " + cell[1]);
		}
	}
}
