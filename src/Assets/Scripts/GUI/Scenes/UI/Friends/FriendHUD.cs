/*
 * Resets every friend entry to show its photo instead of its visit box.
 */
using UnityEngine;

public class FriendHUD : MonoBehaviour {
	public GameObject[] facebookFriends;

	public void Clear() {
		foreach(GameObject friend in facebookFriends) {
			friend.GetComponent<FriendHUDEntry>().ShowPhoto();
		}
	}	
}
