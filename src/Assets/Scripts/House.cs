/*
 * Awake sets the static isMyHouse: true when "VisitUser" is 0 or the player's own id.
 */
using UnityEngine;

public class House : MonoBehaviour
{
	public static bool isMyHouse = true;

	void Awake()
	{
		int visitUser = PlayerPrefs.GetInt("VisitUser", 0);
		isMyHouse = visitUser == 0 || visitUser == User.GetPlayerID();
	}
}
