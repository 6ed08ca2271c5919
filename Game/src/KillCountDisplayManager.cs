/*
 * Keeps one on-screen kill counter per animal type. AnimalKilled finds the counter for the given
 * animal or, on its first kill, builds one by cloning a hidden template one offset step past the
 * previous clone, then increments and redraws it. Start hides the template and offset marker.
 */
using UnityEngine;
using System.Collections.Generic;

public class KillCountDisplayManager : MonoBehaviour
{
    public GameObject displayObject;
    public GameObject offset;

    GameObject lastDisplayCreated;
    Dictionary<AnimalData, KillCountDisplay> displays = new Dictionary<AnimalData, KillCountDisplay>();
    
    private class KillCountDisplay
    {
        public Transform root;
        public AnimalData animal;
        public tk2dSprite icon;
        public tk2dTextMesh txtKillCount;

        private int killCount;

        public KillCountDisplay(AnimalData Animal, Transform Root)
        {
            animal = Animal;
            root = Root;
            icon = GameUtil.FindChild(root, "AnimalIcon").GetComponent<tk2dSprite>();
            txtKillCount = GameUtil.FindChild(root, "KillCount").GetComponent<tk2dTextMesh>();

            // Borrows the sprite collection from the menu's animal icons, so animal.icon must name
            // a sprite in it.
            var templateIcon = MenuController.animalIcons.GetComponentInChildren<tk2dSprite>();
            icon.Collection = templateIcon.Collection;
            icon.SetSprite(animal.icon);
        }

        public void AnimalKilled()
        {
            // The count starts at zero, so the first kill shows "x1".
            killCount++;
            txtKillCount.text = "x" + killCount;
            txtKillCount.Commit();
        }
    }

	// Use this for initialization
	void Start () {
        displayObject.SetActive(false);
        offset.SetActive(false);	
	}
	
	public void AnimalKilled (AnimalData animal){

        KillCountDisplay display = null;
        if(!displays.TryGetValue(animal, out display))
        {
            display = CreateNewDisplay(animal);
            displays.Add(animal, display);
        }

        display.AnimalKilled();
	}

    KillCountDisplay CreateNewDisplay(AnimalData animal)
    {
        Vector3 pos = displayObject.transform.position;
        if (lastDisplayCreated != null)
        {
            // The step is the template-to-marker vector: with the template at (0,0) and the marker
            // at (0,-1), clones land at (0,0), (0,-1), (0,-2).
            pos = lastDisplayCreated.transform.position + (offset.transform.position - displayObject.transform.position);
        }

        // The template is active only while cloning, so the copy starts active.
        displayObject.SetActive(true);
        GameObject display = Instantiate(displayObject, pos, Quaternion.identity) as GameObject;
        displayObject.SetActive(false);

        display.transform.parent = this.transform;

        lastDisplayCreated = display;
        KillCountDisplay killCountDisplay = new KillCountDisplay(animal, display.transform);

        return killCountDisplay;
    }
}
