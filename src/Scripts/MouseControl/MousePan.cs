/*
 * Pans the camera by dragging with a mouse button and keeps the view inside a rectangle placed
 * around panCenter. The right button is used by default, or the middle one in the scene editor
 * scene. Dragging stops whenever the pointer is over a UI element. MouseWheelZoom also calls
 * PositionBetweenBounds after a zoom change, since the allowed range depends on the current view
 * size.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MousePan : MonoBehaviour
{
    /// <summary>
    /// Offsets from panCenter: x and y are the left and right limits, z and w the bottom and top.
    /// </summary>
    public Vector4 panBounds;
    private bool dragging = false;
    private MouseWheelZoom mwz;
    
    public float camera_speed = 1f;
    
    private Vector3 start_position=Vector3.zero, start_position_camera=Vector3.zero;
    private int mouseButtonUsedToPan = 1;
    [SerializeField]
    private Vector3 panCenter=Vector3.zero;
    private float vertExtent, horzExtent;
    public Vector3 PanCenter
    {
        get { return panCenter; }
        set
        {
            // Only x and y come from the value; z follows the main camera.
            panCenter.x = value.x; panCenter.y = value.y;
            panCenter.z = Camera.main.transform.position.z;
        }
    }

    void Start()
    {
        if( Application.loadedLevelName.ToLower() == "sceneeditor")
        {
            mouseButtonUsedToPan = 2;
        }
        mwz =  GetComponent<MouseWheelZoom>();
        panCenter = Camera.main.transform.position;
        UpdateExtents();
    }
    
    void Update()
    {
		if(UICamera.hoveredObject != null || (UnityEngine.EventSystems.EventSystem.current != null && UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()))
        {
            dragging = false;
            return;
        }
        
        if ( (Constants.lockPan && dragging) ||  Input.GetMouseButtonUp(mouseButtonUsedToPan) )
        {
            dragging = false;
        }
        else if(!dragging && Input.GetMouseButtonDown(mouseButtonUsedToPan))
        {
            start_position_camera = transform.position;
            start_position = Input.mousePosition;
            dragging = true;
        }
        else if(dragging)
        {
            // Both points are converted with the same current camera, so the camera's own movement
            // cancels out and diff depends only on how far the mouse has moved since the drag
            // began.
            Vector3 diff = Camera.main.ScreenToWorldPoint(start_position) - Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector3 calculatedPosition =  new Vector3(start_position_camera.x + diff.x*camera_speed,start_position_camera.y + diff.y*camera_speed, start_position_camera.z);                    
            PositionBetweenBounds( calculatedPosition );
        }
    }

    public void PositionBetweenBounds( Vector3 new_position )
    {
        UpdateExtents();
        
        // Half the view size is taken off each side so the view's edges, not just its center, stay
        // inside the bounds. For example, orthographicSize 3 on a 16:9 screen gives a view about
        // 10.67 wide, so X limits of -10 and 10 around 0 clamp the center to about -4.67 to 4.67.
        float minXPos = panCenter.x + panBounds.x + horzExtent / 2;
    	float maxXPos = panCenter.x + panBounds.y - horzExtent / 2;
        float minYPos = panCenter.y + panBounds.z + vertExtent / 2;
    	float maxYPos = panCenter.y + panBounds.w - vertExtent / 2;
        new_position.x = Mathf.Clamp(new_position.x, minXPos, maxXPos);
        new_position.y = Mathf.Clamp(new_position.y, minYPos, maxYPos);
        transform.position = new_position;
    }

    void UpdateExtents(){
        // The full view height is twice the orthographic size; the width scales it by the screen
        // aspect.
        vertExtent = Camera.main.GetComponent<Camera>().orthographicSize *2F;
        horzExtent = vertExtent * Screen.width / Screen.height;
    }    
    
    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.cyan;
        // Cyan outlines the current view and red outlines the pan bounds.
        Gizmos.DrawWireCube(Camera.main.transform.position, new Vector3(horzExtent ,vertExtent, 0));
        Gizmos.color = Color.red;
        Vector3 boundsCenter = new Vector3(panCenter.x + (panBounds.x + panBounds.y)/2f, panCenter.y + (panBounds.z + panBounds.w)/2f,panCenter.z);
        Gizmos.DrawWireCube(boundsCenter, new Vector3(Mathf.Abs(panBounds.x)+Mathf.Abs(panBounds.y), Mathf.Abs(panBounds.z)+Mathf.Abs(panBounds.w),0 ));
    }
}
