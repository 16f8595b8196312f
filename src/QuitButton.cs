using UnityEngine;
using UnityEngine.UI;

public class QuitButton : MonoBehaviour {
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Application.Quit has no effect in the Unity editor.
	/// </summary>
	public void Quit () {
		Application.Quit();
	}
}
