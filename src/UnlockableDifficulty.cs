/*
 * When enabled, makes the Button interactable only if levels 0 to 19 all have at least 3 stars
 * while difficulty is set to 2, then restores the previous difficulty.
 */
using UnityEngine;
using UnityEngine.UI;

using TowerDefense.Controllers;

public class UnlockableDifficulty : MonoBehaviour {
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void OnEnable () {
		int difficulty = StarsController.GetDifficulty();
		
		StarsController.SetDifficulty(2);
		for (int i = 0; i < 20; i ++) {
			if (StarsController.GetStars(i) < 3) {
				StarsController.SetDifficulty(difficulty);
				return;
			}
		}
		gameObject.GetComponent<Button>().interactable = true;
		StarsController.SetDifficulty(difficulty);
	}
}
