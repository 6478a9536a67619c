using UnityEngine;
using UnityEngine.SceneManagement;

public class CommonLogo : MonoBehaviour {

	public string movie;
	public string nextscene;
	public bool canskip = true;

	// Use this for initialization
	void Start () {
		Movie.moviefile = movie;
		Movie.moviePlayerMode = true;
		Movie.nextscene = nextscene;
		Movie.canskip = canskip;
		SceneManager.LoadScene ("Movie");
	}
	
	// Update is called once per frame
	void Update () {
	}
}
