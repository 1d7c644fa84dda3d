/*
 * Eases the camera's background colour toward the current level theme's colour every frame.
 */
using UnityEngine;
[RequireComponent(typeof(Camera))]
public class BackgroundController : MonoBehaviour 
{
	[SerializeField]
	private MenuManager menuManager;
	
	private Camera camera;

	private void Awake()
	{
		camera = GetComponent<Camera>();
	}

	private void Update()
	{
		var level = LevelController.Instance;
		if(level == null || level.CurrentTheme == null) return;
		
		// Unscaled time keeps the blend moving while the game is paused.
		camera.backgroundColor = Color.Lerp(camera.backgroundColor, level.CurrentTheme.BackgroundColor, Time.unscaledDeltaTime / 0.2f);
	}
}
