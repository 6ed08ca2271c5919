/*
 * Spawns a building's character at the building's home pivot and links the character and the
 * building to each other. If no pivot is assigned, one is created six units in front of the
 * building and kept for later spawns.
 */
using UnityEngine;
public class ddBuilding : MonoBehaviour
{
    public ddCharacter myCharacter;
    public Transform characterHomePivot;
    void Update()
    {

    }
    public ddCharacter SpawnCharacter(ViewableItem characterData)
    {
        if (characterData == null)
        {
            Debug.LogError("null characterData", this);
            return null;
        }

        Vector3 spawnPos;

        if (characterHomePivot != null)
        {
            spawnPos = characterHomePivot.position;
        }
        else
        {
            // For example, a building at the origin that faces +z gives a spawn point of (0,0,6).
            spawnPos = this.transform.position + this.transform.forward * 6;

            characterHomePivot = new GameObject("GeneratedHomePivot").transform;
            characterHomePivot.ParentTo(this, false);
            characterHomePivot.position = spawnPos;
        }
        // Only the spawn point is set to ground level; the pivot keeps its own height.
        spawnPos.y = 0;

        GameObject go = Instantiate(MainControlScript.parkSceneController.CharacterContollerPrefab,
                                    spawnPos,
                                    Quaternion.identity) as GameObject;
        go.transform.parent = characterHomePivot;
        go.SendMessage("Setup", characterData);
        // Setup receives the data first, and myCharacter is null if the prefab has no ddCharacter.
        myCharacter = go.GetComponentInChildren<ddCharacter>();
        if (myCharacter != null)
        {
            myCharacter.myBuilding = this;
        }
        return myCharacter;
    }
    void OnDrawGizmos()
    {
        if (characterHomePivot != null)
        {
            // Marks the pivot with a small cyan cube in the editor.
            Gizmos.color = Color.cyan;
            Gizmos.DrawCube(characterHomePivot.position, new Vector3(0.2f, 0.2f, 0.2f));
        }
    }
    
}
