/*
 * Runs the pay-to-move-now panel. Init shows the note price and starts a countdown clock, and
 * MoveInNow charges the notes before starting the move. The move is a chain of server calls, each
 * started by the previous one's success handler: store the current room's furniture, set the new
 * home, then reset the user's moving fields. After the last call the House scene is reloaded with
 * a transition object. Any failure in the chain clears the loading indicator and shows the close
 * button again.
 */
using UnityEngine;
using System.Collections.Generic;

public class MoveIn : MonoBehaviour {

    public GameObject Clock;
    public UILabel LabelMoveNow;
    public GameObject stopButton;
    public GameObject closeButton;
    public UI2DSprite imagePopUP;

    int MoneyMoveNow;

    FurnitureShop fShop;

    private string HouseName = "House1";

    /// <summary>
    /// Parsed back from the label text in Init; stays 0 if that text does not parse.
    /// </summary>
    int price;

    
    public void Init(int MoneyMoveNow, float time, FurnitureShop furnitureShop, string HouseName)
    {
        this.MoneyMoveNow = MoneyMoveNow;
        LabelMoveNow.text = "" + MoneyMoveNow;
        this.HouseName = HouseName;


        // The clock initialization

        Clock.GetComponent<UIClock>().Init(this.gameObject, time);
        Clock.GetComponent<UIClock>().StartClock();


        fShop = furnitureShop;


        // The label was just set from MoneyMoveNow, so the price normally equals it.
        int.TryParse(LabelMoveNow.text, out price);

        // Wallet entry 1 is the balance compared with the price and later rewritten through
        // SetNotes. If it is too low the button is hidden, and MoveInNow checks the balance again.
        if (User.GetWallet()[1] < price)
        {
            stopButton.SetActive(false);
        }
    }

    /// <summary>
    /// The putUser events are not attached here; PutUserHomeSuccess attaches them just for the
    /// final request, and both of their handlers detach them.
    /// </summary>
    void OnEnable()
    {
        // Server events
        Server.putStoredFurnitureSuccess += PutStoredFurnitureSuccess;
        Server.putStoredFurnitureFailed += PutStoredFurnitureFailed;
        
        Server.putUserHomeSuccess += PutUserHomeSuccess;
        Server.putUserHomeFailed += PutUserHomeFailed;

        
        Server.addOrSubstractNotesSuccess += AddOrSubstractNotesSuccess;
        Server.addOrSubstractNotesFailed += AddOrSubstractNotesFailed;
    }
    
    void OnDisable()
    {
        Server.putStoredFurnitureSuccess -= PutStoredFurnitureSuccess;
        Server.putStoredFurnitureFailed -= PutStoredFurnitureFailed;

        Server.putUserHomeSuccess -= PutUserHomeSuccess;
        Server.putUserHomeFailed -= PutUserHomeFailed;
        
        Server.addOrSubstractNotesSuccess -= AddOrSubstractNotesSuccess;
        Server.addOrSubstractNotesFailed -= AddOrSubstractNotesFailed;
    }

    void PutUserSuccess (string result)
    {
        Debug.Log ("Put user success: " + result);
        Server.putUserSuccess -= PutUserSuccess;
        Server.putUserFailed -= PutUserFailed;

        User.SetHouseToMove(string.Empty);
        // A due time one hour in the past, in UTC, matches the value sent in PutUserHomeSuccess,
        // so the local copy agrees with the server.
        User.SetMovingDueTime(System.DateTime.Now.AddHours(-1).ToUniversalTime());

        GameObject moveInObj = new GameObject("MoveInObject");
        moveInObj.AddComponent<MoveInTransition>();
        // The transition object survives the scene load that follows.
        DontDestroyOnLoad(moveInObj);
        Application.LoadLevel("House");
    }

    void PutUserFailed (int errorcode, string message)
    {
        Debug.LogError ("PUT user FAILED: " + errorcode + ": " + message);
        Utils.setLoading(false);
        closeButton.SetActive(true);
        Server.putUserSuccess -= PutUserSuccess;
        Server.putUserFailed -= PutUserFailed;
    }

    void PutUserHomeSuccess (string result)
    {
        Server.putUserFailed += PutUserFailed;
        Server.putUserSuccess += PutUserSuccess;

        // PUT user, update fields "house_to_move" & "moving_due_time" to default values
        Dictionary<string,object> post = new Dictionary<string,object>();
        post.Add("house_to_move", string.Empty);
        post.Add("moving_due_time", System.DateTime.Now.AddHours(-1).ToUniversalTime());
        Server.PutUser(post);
    }

    void PutUserHomeFailed (int errorcode, string message)
    {
        Debug.LogError ("PUT home failed: " + errorcode + ": " + message);
        Utils.setLoading(false);
        closeButton.SetActive(true);
    }

    void PutStoredFurnitureSuccess (string result)
    {
        Debug.Log ("PUT stored furniture success: " + result);

        Server.PutUserHome(HouseName);
    }

    void PutStoredFurnitureFailed (int errorcode, string message)
    {
        Debug.Log ("PUT stored furniture failed: " + errorcode + ": " + message);
        Utils.setLoading(false);
        closeButton.SetActive(true);
    }


	// Use this for initialization
	void Start () {
    }

    public void MoveInNow()
    {
        if (User.GetWallet()[1] < price)
        {
            return;
        }


        // Only the request is sent here. The local balance is lowered in
        // AddOrSubstractNotesSuccess, and a failed request only logs, leaving the panel as it was.
        Server.AddOrSubstractNotes(-price);
    }
    
    void AddOrSubstractNotesSuccess (string result)
    {
        Debug.Log ("Put notes succes: " + result);

        User.SetNotes(User.GetWallet()[1] - price);

        OnStop();
    }

    void AddOrSubstractNotesFailed (int errorcode, string message)
    {
        Debug.Log ("Put notes FAILED: " + errorcode + " - " + message);
    }


    public void ClosePanel()
    {
        DestroyImmediate(gameObject);
    }


    public void OnStop()
    {
        // Both buttons stay hidden while the chain runs; only the failure handlers show the close
        // button again.
        stopButton.SetActive(false);
        closeButton.SetActive(false);
        
        Utils.setLoading(true);
        
        if (fShop != null)
        {
            List<GameObject> furnituresInRoom = SceneManager.Instance.GetSceneFurniture();
            // Each furniture object in the scene adds its palette id to the user's stored list,
            // using SpriteInfo when present and FurnitureObject otherwise. With an empty room and
            // nothing stored, the furniture request is skipped.
            List<int> furnituresStored = User.GetStoredFurniture();

            for (int i = 0; i < furnituresInRoom.Count; i++)
            {
                int identifierPalette =0;
                if (furnituresInRoom[i].GetComponent<SpriteInfo>() != null) {
                    identifierPalette = furnituresInRoom[i].GetComponent<SpriteInfo>().paletteID;
                } else {
                    identifierPalette = furnituresInRoom[i].GetComponent<FurnitureObject>().paletteID;
                }
                furnituresStored.Add(identifierPalette);
            }


            if (furnituresStored != null && furnituresStored.Count > 0)
            {
                User.SetStoredFurniture(furnituresStored);
                Server.PutStoredFurniture(furnituresStored);
            }
            else
            {
                Server.PutUserHome(HouseName);
            }
        }
        else
        {
            // Mover directo
            Server.PutUserHome(HouseName);
        }
    }

    /// <summary>
    /// Runs the move chain without the note charge that MoveInNow makes.
    /// </summary>
    public void onYes() {
        OnStop ();
    }
}
