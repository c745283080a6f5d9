/*
 * Places the scene's interactive objects from a map of unique names to integer arrays. Each array
 * holds a tile id, a size, a cell position, a height and optional gender, rotation and animation
 * values. Every new object goes on the Furniture layer and is stored in the mission scene under
 * its key. Characters also get an appearance, a starting animation state and a facing. When a key
 * is already registered, that object is only moved. Walkable tiles are recalculated once, after
 * every entry has been handled.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ActionInteractiveObjects
/// Creates interactive objects in the mission scene. Each object is added as a tile to the
/// furniture layer and registered in the mission scene under its name; characters also get
/// their appearance, initial animation state and rotation. An object whose name is already
/// registered is moved to the new position instead.
/// </summary>

public class ActionInteractiveObjects
{
    public void Init(MissionScene ms, Dictionary<string, int[]> objectData, string tilesPaletteName)
    {
		// Objects are placed with no colliders, either on the tile or on the tile set.
		string tilesLayer = "Furniture";
		bool collider = false;
		bool tileSetCollider = false;

        foreach (KeyValuePair<string, int[]> kvp in objectData)
        {
            // The first six fields are required: 0 tile id, 1 width, 2 height, 3 and 4 the cell, 5
            // height level.
            int tileSetId = kvp.Value[0];
            int tileSetWidth = kvp.Value[1];
            int tileSetHeight = kvp.Value[2];
            int[] tilePos = new int[2] { kvp.Value[3], kvp.Value[4] };
            int tileZ = kvp.Value[5];
            int rot = 0;
            int animatorDefaultState = 0;
            int genderIndex = 0;

            string uniqueTileProperty = kvp.Key;
            if (ms.interactiveObjects.ContainsKey(uniqueTileProperty))
            {
                Debug.LogError("Duplicate Name, move original object");
                // A moved object takes the new cell and height, and its optional fields are
                // ignored.
                Vector3 position = Utils.IsoCellToWorldZ(new int[] { tilePos[0], tilePos[1] }, tileZ);
                GameObject o = ms.interactiveObjects[uniqueTileProperty];
                o.transform.position = position;

            }
            else
            {
                // Shorter arrays keep the defaults. For example, a length of 7 sets only the
                // gender, leaving the rotation and animation state at 0.
                if (kvp.Value.Length >= 7)
                {
                    genderIndex = kvp.Value[6];
                    if (kvp.Value.Length >= 8)
                    {
                        rot = kvp.Value[7];
                        if (kvp.Value.Length >= 9) animatorDefaultState = kvp.Value[8];
                    }
                }

                GameObject interactive_o;

                if (tilesPaletteName != "character")
                {
					interactive_o = SceneManager.Instance.AddTileToLayer(tilesPaletteName, tileSetId, tileSetWidth, tileSetHeight, tilePos[0], tilePos[1], tileZ, tilesLayer, collider, tileSetCollider);
                    interactive_o.name = uniqueTileProperty;
                    ms.interactiveObjects.Add(uniqueTileProperty, interactive_o);
                }
                else
                {

                    // A tile id of 0 builds the player look-alike. Its tile index is the user's
                    // gender index when that index is above -1, and otherwise the gender from the
                    // data.
                    if (tileSetId == 0)
                    {
                        int index = User.GetGenderIndex();
                        if (index > -1) genderIndex = index;
						interactive_o = SceneManager.Instance.AddTileToLayer(tilesPaletteName, genderIndex, tileSetWidth, tileSetHeight, tilePos[0], tilePos[1], tileZ, tilesLayer, collider, tileSetCollider);
                        interactive_o.name = uniqueTileProperty;

                        interactive_o.GetComponent<CharacterAnimatorMecanim>().SetInitialState(animatorDefaultState, true);

                        ms.interactiveObjects.Add(uniqueTileProperty, interactive_o);
                        // The added Player component starts with movement blocked.
                        interactive_o.AddComponent<Player>().MovementBlocked = true;

                    }
                    else
                    {
						// For other characters, the tile index is the gender value and tileSetId
						// selects the appearance.
						interactive_o = SceneManager.Instance.AddTileToLayer(tilesPaletteName, genderIndex, tileSetWidth, tileSetHeight, tilePos[0], tilePos[1], tileZ, tilesLayer, collider, tileSetCollider);
                        interactive_o.name = uniqueTileProperty;
                        interactive_o.GetComponent<CharacterAppareance>().SetAppaeranceById(tileSetId);

                        interactive_o.GetComponent<CharacterAnimatorMecanim>().SetInitialState(animatorDefaultState, true);

                        ms.interactiveObjects.Add(uniqueTileProperty, interactive_o);
                    }
                    // Each rotation step turns the character 180 degrees around Y, so 1 faces the
                    // opposite way and 2 equals 0.
                    interactive_o.transform.localRotation = Quaternion.Euler(0, rot * 180, 0);
                }
                

            }
        }
        SceneManager.Instance.CalculateWalkableTiles();
    }
}
