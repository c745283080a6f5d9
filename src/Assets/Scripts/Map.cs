/*
 * Drives the world map overlay. On start it logs the screen, hides managed HUD elements, raises
 * the map's depth, plays a sound and stops ambient audio. Each destination handler checks whether
 * the player is already there and, if so, only closes the map. Otherwise it records the target,
 * either a PlayerPrefs scene key or a mission ID through User, and loads the matching level.
 * Closing restores the HUD and destroys the map's parent object.
 */
using UnityEngine;

public class Map : MonoBehaviour {

	// Use this for initialization
	void Start () {

        if (GoogleAnalytics.instance) GoogleAnalytics.instance.LogScreen("Mapa");

        HUDManager.Instance.ShowManagedHUDElements(false);
        // Adds 1000 to the depth of the map's widgets so they sort above the scene UI underneath.
        NGUITools.AdjustDepth(gameObject, 1000);
        AudioManager.Instance.PlayFX("fx_drag", 0.8f);
        AudioManager.Instance.StopAmbient();
	}
	
    public void OnClosePressed()
    {
        AudioManager.Instance.PlayFX("fx_drag", 0.8f);
        HUDManager.Instance.ShowManagedHUDElements(true);

        // Destroys the parent rather than this object, so the whole map container goes, including
        // this component.
        Destroy(this.transform.parent.gameObject);
    }

    public void OnMyHomePressed()
    {
        // Only the player's own house counts as already being home; from someone else's House
        // scene the level is loaded again.
        if(
            Application.loadedLevelName.Equals("House") &&
            House.isMyHouse
        ) {
            OnClosePressed();
            return;
        }
        Application.LoadLevel("House");
    }

    public void OnLoungePressed()
    {
        // Both the level name and the stored MultiplayerScene value must match, because lounge and
        // square share the MultiplayerHub level. The key is written before the load.
        if(
            Application.loadedLevelName.Equals("MultiplayerHub") &&
            PlayerPrefs.HasKey("MultiplayerScene") &&
            PlayerPrefs.GetString("MultiplayerScene").Equals("lounge")
        ) {
            OnClosePressed();
            return;
        }
        PlayerPrefs.SetString("MultiplayerScene", "lounge");
        Application.LoadLevel("MultiplayerHub");
    }
    
    public void OnSquarePressed()
    {
        if(
            Application.loadedLevelName.Equals("MultiplayerHub") &&
            PlayerPrefs.HasKey("MultiplayerScene") &&
            PlayerPrefs.GetString("MultiplayerScene").Equals("square")
        ) {
            OnClosePressed();
            return;
        }
        PlayerPrefs.SetString("MultiplayerScene", "square");
        Application.LoadLevel("MultiplayerHub");
    }

    public void OnAirportPressed()
    {
        // All mission destinations share the Mission level and differ only by the mission ID
        // stored through User.
        if(
            Application.loadedLevelName.Equals("Mission") &&
            User.GetMissionID() == 10004
        ) {
            OnClosePressed();
            return;
        }
        User.SetMissionID(10004);
        Application.LoadLevel("Mission");
    }
    
    public void OnCoffeeShopPressed()
    {
        if(
            Application.loadedLevelName.Equals("Mission") &&
            User.GetMissionID() == 10007
        ) {
            OnClosePressed();
            return;
        }
        User.SetMissionID(10007);
        Application.LoadLevel("Mission");
    }

    public void OnShopPressed()
    {
        if(
            Application.loadedLevelName.Equals("Mission") &&
            User.GetMissionID() == 10001
        ) {
            OnClosePressed();
            return;
        }
        User.SetMissionID(10001);
        Application.LoadLevel("Mission");
    }

    public void OnSupermarketPressed()
    {
        if(
            Application.loadedLevelName.Equals("Mission") &&
            User.GetMissionID() == 10003
        ) {
            OnClosePressed();
            return;
        }
        User.SetMissionID(10003);
        Application.LoadLevel("Mission");
    }

    public void OnCinemaPressed()
    {
        if(
            Application.loadedLevelName.Equals("Mission") &&
            User.GetMissionID() == 10005
        ) {
            OnClosePressed();
            return;
        }
        User.SetMissionID(10005);
        Application.LoadLevel("Mission");
    }

    public void OnParkPressed()
    {
        if(
            Application.loadedLevelName.Equals("Mission") &&
            User.GetMissionID() == 10002
        ) {
            OnClosePressed();
            return;
        }
        User.SetMissionID(10002);
        Application.LoadLevel("Mission");
    }

    public void OnHospitalPressed()
    {
        if(
            Application.loadedLevelName.Equals("Mission") &&
            User.GetMissionID() == 10006
        ) {
            OnClosePressed();
            return;
        }
        User.SetMissionID(10006);
        Application.LoadLevel("Mission");
    }

    public void OnAcademyPressed()
    {

    }

    public void OnTravelAgencyPressed()
    {

    }

    public void OnOfficePressed()
    {

    }

    public void OnMuseumPressed()
    {

    }

    public void OnHostPressed()
    {

        // Sets VisitUser to 0 before loading House; unlike OnMyHomePressed, this handler never
        // just closes the map.
        PlayerPrefs.SetInt("VisitUser",0);

        Application.LoadLevel("House");
    }
}
