/*
 * Requests the house data from the server at Start and, on success, passes the returned string to
 * SceneManager to build the tile map. Tab toggles the global debug flag, and ShowFurnitureShop
 * hides the HUD before opening the shop in edit mode.
 */
using UnityEngine;

public class MyHomeTest : MonoBehaviour 
{
    public ShowHideHUD topHUD;
    public ShowHideHUD topLeftHUD;
    public ShowHideHUD toprightHUD;
    public ShowHideHUD bottomHUD;

    public FurnitureShop furnitureShop;

	void Start () 
    {
        // Unity runs OnEnable before Start, so the success and failure handlers are already
        // subscribed when this request goes out.
        Server.GetHouse("house");
	}
	
	void Update () 
    {
        if (Input.GetKeyUp(KeyCode.Tab))
        {
            Constants.debugMode = !Constants.debugMode;
        }	
	}

    void OnEnable()
    {
        Server.getHouseSuccess += OnGetHomeSuccess;
        Server.getHouseFailed += OnGetHomeFailed;
    }

    void OnDisable()
    {
        Server.getHouseSuccess -= OnGetHomeSuccess;
        Server.getHouseFailed -= OnGetHomeFailed;
    }

    private void OnGetHomeSuccess(string result)
    {
        SceneManager.Instance.SetTileMap(result, true);
    }

    private void OnGetHomeFailed(int errorcode, string error)
    {        
    }

    public void ShowFurnitureShop()
    {
        HideHUD();
        furnitureShop.Show();
        furnitureShop.EnableEditMode();
    }

    public void ShowHUD()
    {
    }

    public void HideHUD()
    {
    }	
}
