using UnityEngine;
using UnityEngine.SceneManagement;
using GooglePlayGames;

public class TitleManager : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Loads the game scene by name, so the scene must be in the build with exactly this name.
	/// </summary>
	public void StartGame() {
		SceneManager.LoadScene("GameScene");
	}
}
