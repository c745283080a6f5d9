/*
 * Holds one wheel section's collider and the multiplier it pays.
 */
using UnityEngine;

public class MiniGameFortuneWheelSection : MonoBehaviour 
{
	public PolygonCollider2D collider;
	public int multiplier;
}
