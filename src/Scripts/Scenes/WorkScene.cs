/*
 * Requests the current mission's data on start and hands the reply text to the scene manager to
 * build the tile map. Failure replies are received but take no action.
 */
using UnityEngine;

using JsonSerializer = MiniJSON.Json;

public class WorkScene : MonoBehaviour
{

    private void Start()
    {
        Server.GetMissionData(User.GetMissionID());
    }


    private void Update()
    {


    }

    void OnEnable()
    {
        Server.getMissionSuccess += OnGetMissionSuccess;
        Server.getMissionFailed += OnGetMissionFailed;
    }



    void OnDisable()
    {
        Server.getMissionSuccess -= OnGetMissionSuccess;
        Server.getMissionFailed -= OnGetMissionFailed;
    }

    private void OnGetMissionSuccess(string result)
    {
        SceneManager.Instance.SetTileMap(result, true);
    }

    private void OnGetMissionFailed(int errorcode, string error)
    {

    }
}
