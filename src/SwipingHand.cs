/*
 * Shows a looping swipe hint that travels between two offsets from the player while play is
 * active. Player events switch it on at spawn, except in arcade levels past 0, and switch it off
 * on despawn or first input.
 */
using UnityEngine;

public class SwipingHand : MonoBehaviour
{
	[SerializeField]
	private Vector3 relativeStartPosition;

	[SerializeField]
	private Vector3 relativeEndPosition;

	private Renderer _renderer;

	/// <summary>
	/// Kept in fields so that the same delegate instances can be removed in OnDestroy.
	/// </summary>
	private System.Action<Player> onPlayerDespawn, onPlayerReceivedInput;
	
	private void Awake()
	{
		// Subscribed in Awake rather than OnEnable so the hint can still be switched on while
		// inactive; OnDestroy removes them.
		Player.OnPlayerDespawn += onPlayerDespawn = player =>
		{
			gameObject.SetActive(false);
		};
		Player.OnPlayerSpawned += CheckSetActive;
		Player.OnPlayerReceivedInput += onPlayerReceivedInput = player =>
		{
			gameObject.SetActive(false);
		};

		_renderer = GetComponent<Renderer>();
		
		// Stays hidden until a player spawns.
		gameObject.SetActive(false);
	}

	private void CheckSetActive(Player player)
	{
		if (UserDetails.ARCADEMODE && UserDetails.ArcadeLevel > 0)
		{
			return;
		}
		
		gameObject.SetActive(true);
	}
	
	private void OnDestroy()
	{
		Player.OnPlayerDespawn -= onPlayerDespawn;
		Player.OnPlayerSpawned -= CheckSetActive;
		Player.OnPlayerReceivedInput -= onPlayerReceivedInput;
	}

	private void OnDisable()
	{
		Go.killAllTweensWithTarget(transform);
	}

	private void OnEnable()
	{
		var levelController = LevelController.Instance;
		if (levelController == null || levelController.Player == null)
		{
			gameObject.SetActive(false);
			return;
		}

		var p = levelController.Player.transform.position;
		transform.position = p + relativeStartPosition;

		// Each 1.5 s tween ends by calling OnEnable again, which snaps the hand back to the start
		// and repeats; OnDisable kills the tween, which ends the loop.
		Go.to(transform, 1.5f, new GoTweenConfig()
			.position(p + relativeEndPosition)
			.setEaseType(GoEaseType.QuadInOut)
			.onComplete(_ => OnEnable()));
	}

	private void Update()
	{
	    // The object stays active outside play but is drawn only in the active in-game state.
	    _renderer.enabled = MenuManager.Instance.MenuState == MenuManager.MenuStateEnum.InGame_Active;
	}
}
