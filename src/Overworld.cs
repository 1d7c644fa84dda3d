using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Builds the winding level path, keeps the camera-facing scroll position with drag, momentum and
/// edge bounce, and turns taps into level starts.
/// </summary>
public class Overworld : MonoBehaviour
{
	public const int spawnSpacing = 3;
	public const int spawnLevelCount = 120;
	public const float scrollBounce = 4f;

	[SerializeField]
	private GameObject comingSoon;

	[FormerlySerializedAs("comingSoonTheme")]
	[SerializeField]
	private Theme greyscaleTheme;

	[SerializeField]
	private Camera camera;

	[Header("Scrolling")]
	[SerializeField]
	private float scrollOffset;
	[Tooltip("Speed multiplier for release velocity.")]
	[SerializeField]
	private float scrollSpeed;
	[Tooltip("Amount of distance before a scroll begins (in pixels).")]
	[SerializeField]
	private float scrollThreshold;
	[SerializeField]
	private float scrollFriction;

	private bool isScrolling = false;
	private float scroll;
	private float scrollVelocity;

	[Header("Prefabs")]
	[SerializeField]
	private LevelTile tilePrefab;
	[SerializeField]
	private OverworldLevel levelPrefab;
	[SerializeField]
	private OverworldBonusLevel bonusPrefab;
	[SerializeField]
	private PopUpPanel GameStartPopUp;

	private System.Collections.Generic.List<LevelTile> tiles = new System.Collections.Generic.List<LevelTile>();
	private System.Collections.Generic.List<OverworldLevel> characterLevels = new System.Collections.Generic.List<OverworldLevel>();

	public void Refresh()
	{
		foreach(OverworldLevel level in characterLevels)
		{
			level.Refresh();
		}
	}

	/// <summary>
	/// Stops the input coroutine before clearing tiles so no tap or drag runs against destroyed
	/// objects.
	/// </summary>
	private void Despawn() {
		StopAllCoroutines();

		foreach (LevelTile tile in this.tiles) {
			if (tile) {
				tile.Despawn();
			}
		}

		tiles.Clear();

		comingSoon.SetActive(false);
	}

	/// <summary>
	/// Always lays out spawnLevelCount slots; slots past GameManager's level count get the
	/// greyscale theme and never unlock.
	/// </summary>
	private void Spawn() {
		Despawn();
		characterLevels.Clear();


		int levelCount = GameManager.Instance.LevelCount;
		int bonusLevelCount = GameManager.Instance.BonusLevelCount;
		ThemeCollection themes = LevelController.Instance.Themes;
		Details playerDetails = UserDetails.playerdetails;

		int bonus = 0;

		for (int i = 0; i < spawnLevelCount; ++i) {
			// Ten levels share one theme, so level 25 uses themes[2].
			Theme theme = i < levelCount ? themes[i / 10] : greyscaleTheme;

			// Each level takes three path steps: two plain tiles then the level tile. Level 0
			// skips the plain tiles, so its tile sits at step 0.
			int p0 = i * spawnSpacing - 2;
			if (i != 0) {
				for (int j = 0; j < 2; ++j) {
					LevelTile outline = SpawnTile(GetTilePosition(p0 + j), theme);
					outline.Spawn();

					tiles.Add(outline);
				}
			}

			Vector2 position = GetTilePosition(p0 + 3 - 1);

			LevelTile tile = SpawnTile(position, theme);
			OverworldLevel level = Instantiate(levelPrefab, tile.transform, false);
			level.name = string.Format("Level-{0}", i + 1);
			level.transform.localPosition = -LevelController.tileOffset;
			// A level is unlocked up to and including HighestLevel; only HighestLevel itself is
			// marked current.
			level.SetLevel(i, i < levelCount && i <= playerDetails.HighestLevel, i == playerDetails.HighestLevel, i < levelCount ? playerDetails.levelStars[i] : 0);

			if (level.CharacterRequired != null) {
				characterLevels.Add(level);
			}

			tile.Spawn();
			this.tiles.Add(tile);

			// Bonus branches hang off these level indices; a branch off a multiple of 4 goes up,
			// otherwise right, so level 18 branches right and level 28 up.
			if (i == 4 || i == 8 || i == 18 || i == 28 || i == 38 || i == 48 || i == 58 || i == 68 || i == 78 || i == 88 || i == 98) {
				Vector2 direction = i % 4 == 0 ? Vector2.up : Vector2.right;

				// Branches beyond the configured bonus count are greyscaled, though the branch
				// tiles are still spawned.
				theme = bonus < bonusLevelCount ? theme : greyscaleTheme;

				for (int j = 1; j < 3; ++j) {
					LevelTile outline = SpawnTile(position + direction * j, theme);
					outline.Spawn();

					tiles.Add(outline);
				}

				LevelTile child = SpawnTile(position + direction * 3, theme);
				OverworldBonusLevel bonusLevel = Instantiate(bonusPrefab, child.transform, false);
				bonusLevel.name = string.Format("BonusLevel-{0}", bonus + 1);
				bonusLevel.transform.localPosition = -LevelController.tileOffset;

				// Players with fewer stored bonus times than branches get DateTime.MinValue, which
				// counts as already available.
				if (playerDetails.bonusLevelTimes.Length > bonus) {
					// A bonus level needs the player to have passed the level it hangs off, hence
					// the strict less-than.
					bonusLevel.SetLevel(bonus, bonus < bonusLevelCount && i < playerDetails.HighestLevel, playerDetails.bonusLevelTimes[bonus]);
				}
				else {
					bonusLevel.SetLevel(bonus, bonus < bonusLevelCount && i < playerDetails.HighestLevel, System.DateTime.MinValue);
				}
				child.Spawn();
				tiles.Add(child);

				++bonus;
			}
		}

		if (levelCount < spawnLevelCount) {
			comingSoon.SetActive(true);
			// Places the coming-soon marker diagonally after the last real level, levelCount times
			// spawnSpacing units along the path.
			comingSoon.transform.localPosition = Vector3.up + new Vector3(0.5f, 0f, 0.5f) * (float)levelCount * (float)spawnSpacing;
		}

		// Scroll is reset before jumping so the camera position is computed fresh for the new
		// layout.
		scroll = 0f;

		if(playerDetails.LastLevelPlayed < 0)
		{
			 // Aims five levels before the target so it shows further up the screen; the jump
			 // clamps negative results to zero.
			 JumpToLevel(Mathf.Min(levelCount, playerDetails.HighestLevel) - 5);
		}
		else
		{
			 JumpToLevel(Mathf.Min(levelCount, playerDetails.LastLevelPlayed) - 5);
		}
		
		StartCoroutine(UpdateInput());
	}

	/// <summary>
	/// Maps a path step to a grid cell on a staircase of six-long runs, alternating along x then y.
	/// Step -3 becomes 0, so the path starts at the origin; step 3 is row 1, giving (6-3, 0) = (3,
	/// 0).
	/// </summary>
	private Vector2 GetTilePosition(int position) {
		position += 3;

		int sideLength = 6;
		int row = position / sideLength;
		int column = position % sideLength;

		int x = 0;
		int y = 0;

		if (row % 2 == 0) {
			x = (row / 2) * sideLength + column;
			y = ((row + 1) / 2) * sideLength;
		}
		else {
			x = ((row + 1) / 2) * sideLength;
			y = (row / 2) * sideLength + column;
		}

		return new Vector2(x - 3, y);
	}

	private LevelTile SpawnTile(Vector2 position, Theme theme) {
		LevelTile tile = Instantiate(tilePrefab, this.transform, false);
		tile.name = string.Format("Tile-{0:0}x{1:0}", position.x, position.y);
		// Grid x and y are swapped into world z and x here, so the path runs along the camera's
		// diagonal.
		tile.transform.localPosition = new Vector3(position.y, 0f, position.x) + LevelController.tileOffset;
		tile.GetComponent<Renderer>().material = theme.Random;

		return tile;
	}

	/// <summary>
	/// Snaps the transform directly, unlike Update which eases toward the target.
	/// </summary>
	private void JumpToLevel(int level) {
		float cameraSize = this.camera.orthographicSize;
		float cameraSkew = Mathf.Sin(camera.transform.rotation.eulerAngles.x * Mathf.Deg2Rad);

		scroll = level * spawnSpacing;

		// Upper scroll limit from the tile count, less the bonus branch tiles and the visible tile
		// span, the same limit Update keeps, so the end of the path is not scrolled past.
		float magic = this.tiles.Count - ( spawnSpacing * 10 ) - 1 - Mathf.Floor(Mathf.Sqrt(Mathf.Pow(cameraSize * 2.0f / cameraSkew, 2.0f) * 0.5f) / 0.5f) + 5;

		scroll = Mathf.Clamp(scroll, 0f, magic);

		// Calculate the necessary diagonal position along the radial axis (cardinal points)
		Vector3 negY = new Vector3(-1f, 0f, -1f).normalized * (cameraSize / cameraSkew);

		// Scroll along the diagonal axis (ordinal points)
		Vector3 xz = new Vector3(-.5f, 0f, -.5f) * (scroll + scrollOffset);

		transform.position = negY + xz;
	}

	/// <summary>
	/// Only sets the target; Update clamps it and eases the transform there.
	/// </summary>
	private void ScrollToLevel(int level) {
		scroll = level * spawnSpacing;
	}

	/// <summary>
	/// Runs for as long as the overworld is enabled; each pass handles one press from down to
	/// release.
	/// </summary>
	private IEnumerator UpdateInput() {
		while (true) {
			// Wait until a press is detected.
			while (!Input.GetMouseButtonDown(0)) {
				yield return null;
			}

			scrollVelocity = 0f;

			// Detect the mouse position when starting to, or continuing to click.
			float start = Input.mousePosition.y;

			// Wait until some scrolling occurs or until the mouse button is released.
			while (Input.GetMouseButton(0) && Mathf.Abs(Input.mousePosition.y - start) < scrollThreshold) {
				yield return null;
			}

			// Presses made while another menu is showing are dropped after the threshold wait,
			// neither tapping nor scrolling.
			if (MenuManager.Instance.MenuState != MenuManager.MenuStateEnum.Overworld)
				continue;

			// If no scrolling occured, detect a level click and pop a panel for the level.
			if (Mathf.Abs(Input.mousePosition.y - start) < scrollThreshold) {
				Ray ray = camera.ScreenPointToRay(Input.mousePosition);
				// Layer 5 is excluded from the raycast so hits on it do not block level tiles.
				int mask = 1 << 5;
				if (Physics.Raycast(ray, out RaycastHit hit, camera.farClipPlane, ~mask, QueryTriggerInteraction.Collide)) {
					if (MenuManager.Instance.PopUpActivated || MenuManager.Instance.AllowInput == false)
						continue;

					// Handle standard level
					OverworldLevel levelObject = hit.transform.GetComponent<OverworldLevel>();
					if (levelObject) {
						// Greyed slots past the level count have no level and stay locked.
						Level level = levelObject.Level < GameManager.Instance.LevelCount ? GameManager.Instance.Levels[levelObject.Level] : null;

						if(level && level.RequiresCharacter)
						{
							// Tapping a character level with a different character opens character
							// select, and the start below still depends on IsUnlocked.
							if(CharacterManager.Instance.CurrentCharacter.CharacterID != level.CharacterID)
							{
								MenuManager.Instance.CharacterSelectButtonPressedForSpecificCharacter(CharacterManager.Instance.ReturnCharacterById(level.CharacterID));
							}
						}

						if (levelObject.IsUnlocked) {
							MenuManager.Instance.MenuState = MenuManager.MenuStateEnum.PreGame_Display;
							GameManager.Instance.SpawnLevel(levelObject.Level, true);
							this.GameStartPopUp.OpenPanelPressed();
							MusicManager.Instance.PlayUISound(MusicManager.eUISound.Positive);
						}
						else {
							MusicManager.Instance.PlayUISound(MusicManager.eUISound.Negative);
						}
					}
					else {
						// Handle bonus level
						OverworldBonusLevel bonusLevelObject = hit.transform.GetComponent<OverworldBonusLevel>();
						if (bonusLevelObject) {
							if (bonusLevelObject.IsUnlocked && bonusLevelObject.IsAvailable) {
								MenuManager.Instance.MenuState = MenuManager.MenuStateEnum.PreGame_Display;
								GameManager.Instance.SpawnBonusLevel(bonusLevelObject.Level, true);
								this.GameStartPopUp.OpenPanelPressed();
								MusicManager.Instance.PlayUISound(MusicManager.eUISound.Positive);
							}
							else {
								MusicManager.Instance.PlayUISound(MusicManager.eUISound.Negative);
							}
						}
					}
				}
			}
			// Otherwise, handle scrolling.
			else if (!MenuManager.Instance.PopUpActivated) {
				float cameraSize = this.camera.orthographicSize;
				// Skew is the percentage in terms of depth that we will scroll. If we were pitched at 45 degrees, this would equal 1.
				float cameraSkew = Mathf.Sin(this.camera.transform.rotation.eulerAngles.x * Mathf.Deg2Rad);
				// Magic is the ratio of the orthographic window height to the tile height. We use pythagorean theorem to solve for it.
				float magic = Mathf.Floor(Mathf.Sqrt(Mathf.Pow(cameraSize * 2.0f / cameraSkew, 2.0f) * 0.5f) / 0.5f);

				// Store the current mouse position.
				float previous = Input.mousePosition.y;

				// Scroll when we're still holding the mouse.
				while (Input.GetMouseButton(0)) {
					isScrolling = true;

					// Grab the mouse position.
					float current = Input.mousePosition.y;
					// Delta the mouse position.
					float delta = current - previous;
					// Scroll some percentage of the mouse delta.
					scroll += -delta / Screen.height * magic;

					previous = current;

					yield return null;
				}

				// Convert our pixel per second delta into an inches per second multiplied by a speed setting. Just for control configuration settings.
				// A platform that reports no dpi counts as 160.
				scrollVelocity = -((Input.mousePosition.y - previous) / (Screen.dpi > 0f ? Screen.dpi : 160f)) * scrollSpeed / Time.unscaledDeltaTime;

				isScrolling = false;
			}
		}
	}

	private void OnEnable() {
		Spawn();
	}

	private void OnDisable() {
		Despawn();
	}

	private void Update() {
		if (MenuManager.Instance.MenuState != MenuManager.MenuStateEnum.Overworld)
			return;

		if (MenuManager.Instance.PopUpActivated)
			return;

		if (Input.GetKeyDown(KeyCode.Home)) {
			ScrollToLevel(0);
		}
		if (Input.GetKeyDown(KeyCode.End)) {
			var details = UserDetails.playerdetails;
			if (details.LastLevelPlayed < 0)
			{
				ScrollToLevel(Mathf.Min(GameManager.Instance.LevelCount, details.HighestLevel) - 5);
			}
			else
			{
				ScrollToLevel(Mathf.Min(GameManager.Instance.LevelCount, details.LastLevelPlayed) - 5);
			}
			
		}

		// Calculate some properties of our current transformation math.
		float cameraSize = this.camera.orthographicSize;
		float cameraSkew = Mathf.Sin(this.camera.transform.rotation.eulerAngles.x * Mathf.Deg2Rad);
		float magic = Mathf.Floor(Mathf.Sqrt(Mathf.Pow(cameraSize * 2.0f / cameraSkew, 2.0f) * 0.5f) / 0.5f);

		// Get the offset of the game reach.
		float offset = tiles.Count - ( spawnSpacing * 10 ) - 1 - magic + 5;

		scrollVelocity *= scrollFriction;

		// Past either edge, velocity fades in proportion to the overshoot, stopped fully at
		// scrollBounce units.
		if (scroll < 0)
			scrollVelocity = Mathf.Lerp(scrollVelocity, 0f, -scroll / scrollBounce);
		else if (scroll > offset)
			scrollVelocity = Mathf.Lerp(scrollVelocity, 0f, (scroll - offset) / scrollBounce);

		// Tiny velocities are zeroed so the spring-back below can start; it only runs once
		// velocity is exactly zero.
		if (Mathf.Abs(scrollVelocity) < 0.01f)
			scrollVelocity = 0f;

		scroll += scrollVelocity;
		scroll = Mathf.Clamp(scroll, -scrollBounce, offset + scrollBounce);

		if (!isScrolling && scrollVelocity == 0) {
			if (scroll < 0) {
				// Eases back into range at roughly a tenth of a second time constant, unaffected
				// by time scale.
				scroll = Mathf.Lerp(scroll, 0f, Time.unscaledDeltaTime / 0.1f);
			}
			else if (scroll > offset) {
				scroll = Mathf.Lerp(scroll, offset, Time.unscaledDeltaTime / 0.1f);
			}
		}

		// Calculate the necessary diagonal position along the radial axis (cardinal points)
		Vector3 negY = new Vector3(-1f, 0f, -1f).normalized * (cameraSize / cameraSkew);
		// Scroll along the diagonal axis (ordinal points)
		Vector3 xz = new Vector3(-.5f, 0f, -.5f) * (scroll + scrollOffset);

		// Combine them and get the new position.
		transform.position = Vector3.Lerp(transform.position, negY + xz, Time.unscaledDeltaTime / 0.1f);

		// Beyond this point the coming-soon marker is attached to the camera to stay visible;
		// otherwise it goes back to its fixed spot on the map.
		if(this.transform.localPosition.x < -150f) {
			this.comingSoon.transform.parent = this.camera.transform;
			this.comingSoon.transform.localPosition = new Vector3(0, 0, 5);
		}
		else {
			this.comingSoon.transform.parent = this.transform;
			this.comingSoon.transform.localPosition = new Vector3(149.5f, 1f, 149.5f);
		}
	}
}
