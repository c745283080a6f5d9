/*
 * Moves the player on a short left click over empty world space: a press records the time, and a
 * release within Constants.longClink sends the pathfinder to the clicked isometric cell when no 2D
 * collider lies under the pointer. Ctrl+D toggles debug mode.
 */
using UnityEngine;

public class Player : MonoBehaviour
{

    Vector3 MousePos = Vector3.zero;

    float clickTime;

    PathFinder pathfinder;

    CharacterAppareance characterAppareance;

    private bool movementBlocked;
    public bool MovementBlocked
    {
        get { return movementBlocked; }
        set { movementBlocked = value; }
    }

    void OnEnable()
    {
        // These are looked up again each time the object is enabled; without a CharacterAppareance
        // child, the next line throws.
        pathfinder = GetComponentInChildren<PathFinder>();
        characterAppareance = GetComponentInChildren<CharacterAppareance>();
        characterAppareance.SetPlayerAppareance();
    }

    void Update()
    {
        // Returning here also skips the Ctrl+D check while the pointer is over UI.
        if (UICamera.hoveredObject != null)
        {
            return;
        }

        if (!MovementBlocked)
        {
            if (pathfinder != null)
            {
                if (Input.GetMouseButtonDown(0)) {
                    clickTime = Time.time;
                }
                else if (Input.GetMouseButtonUp(0) && (Time.time - clickTime) < Constants.longClink)
                {
                    MousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    Collider2D[] results = Physics2D.OverlapPointAll(new Vector2(MousePos.x, MousePos.y));
                    // A release over any collider leaves the player where it is.
                    if (results.Length == 0)
                    {
                        pathfinder.GoTo(null, Utils.WorldToISOCell(Camera.main.ScreenToWorldPoint(Input.mousePosition)), false);
                    }
                }
            }
        }

        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
        {
            if (Input.GetKeyDown(KeyCode.D))
            {
                Constants.debugMode = !Constants.debugMode;
            }
        }
    }
}
