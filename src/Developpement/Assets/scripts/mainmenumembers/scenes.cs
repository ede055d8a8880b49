// Index des scènes chargées par SceneManager.LoadScene
public enum scenes
{
	scenetalsaroaccounts = 5
}
