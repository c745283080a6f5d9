/*
 * Zooms the orthographic main camera with the scroll wheel. Each frame it eases the camera size
 * toward a clamped target, then asks MousePan to re-clamp the position for the new view size.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MouseWheelZoom : MonoBehaviour
{
    public float maxZoom = 6f;
    public float minZoom = 1f;
    public float zoomDamping = 6;
    float sensitivity = 7.5f;
    float newSize;
    float targetSize;
    
    MousePan mousePan;

    void Start()
    {
        targetSize = Camera.main.orthographicSize;
        mousePan = GetComponent<MousePan>();
    }

    void Update()
    {
        if(UICamera.hoveredObject != null || (UnityEngine.EventSystems.EventSystem.current != null && UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()))
            return;

        // Work is skipped only when there is no scroll and the easing has reached the target.
        if (Input.GetAxis("Mouse ScrollWheel") == 0 && Camera.main.orthographicSize == targetSize)
            return;

        // Scrolling up lowers the size, which zooms in; a wheel step of 0.1 moves the target by
        // 0.75.
        targetSize -= Input.GetAxis("Mouse ScrollWheel") * sensitivity;
        targetSize = Mathf.Clamp( targetSize, minZoom, maxZoom );
        // At 60 frames per second the factor is 0.1, so each frame closes a tenth of the remaining
        // gap.
        newSize = Mathf.Lerp(Camera.main.orthographicSize, targetSize, Time.deltaTime * zoomDamping);

        Camera.main.orthographicSize = newSize;

        if( mousePan != null )
        {
            mousePan.PositionBetweenBounds( Camera.main.transform.position );
        }
    }

    void OnGUI()
    {
    }
}
