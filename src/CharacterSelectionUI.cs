/*
 * Builds a horizontal carousel of character slots, lets the player drag or fling it, snaps it to
 * the nearest slot and sets the name, bonus and buttons for the slot at the centre. OnEnable
 * clones one slot per character, plus a random slot in front and a coming-soon slot at the end,
 * and places slot i at i * spacing under this transform; OnDisable destroys them. Each frame
 * UpdateScroll turns mouse input into the scroll offset and moves the carousel, then
 * UpdateSelection works out the centred slot from the carousel's position. BuyButton and
 * PlayButton use the same position-to-slot formula, so they act on the slot shown as selected.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterSelectionUI : MonoBehaviour {
	/// <summary>
	/// Farthest the carousel may overscroll past either end, in world units; it is also the
	/// distance over which overscroll damps a fling to nothing.
	/// </summary>
	public const float scrollBounce = 3f;
	
	/// <summary>
	/// Distance between neighbouring slots; every slot index is derived by dividing a position by
	/// it.
	/// </summary>
	[SerializeField] private float spacing = default;
	/// <summary>
	/// Fraction of screen height, centred vertically, in which a press starts a drag; 0.5 on a 1000
	/// pixel screen accepts presses from y 250 to 750.
	/// </summary>
	[SerializeField] private float scrollHeightPercent = default;
	[SerializeField] private float scrollSpeed = default;
	/// <summary>
	/// Multiplier applied to the fling velocity once per Update, not per second, so values below 1
	/// slow the carousel down.
	/// </summary>
	[SerializeField] private float scrollFriction = default;

	[Header("UI")]
	[SerializeField] private tk2dCamera uiCamera = null;
	[SerializeField] private tk2dTextMesh nameText = null;
	[SerializeField] private tk2dTextMesh bonusText = null;
	[SerializeField] private tk2dTextMesh priceText = null;
	[SerializeField] private tk2dTextMesh unlockText = null;
	[SerializeField] private GameObject playButton = null;
	[SerializeField] private GameObject buyButton = null;
	[SerializeField] private ColourCycle buyColourCycle = null;
	[SerializeField] private GameObject disabledButton = null;
	[SerializeField] private GameObject starIcon = null;
	[SerializeField] private GameObject coinIcon = null;

	[Header("Audio")]
	[SerializeField] private AudioSource audioScrollSource = null;
	[SerializeField] private AudioClip audioError = null;
	[SerializeField] private AudioClip audioScroll = null;
	[SerializeField] private AudioClip audioUnlock = null;
	[SerializeField] private AudioClip audioUnlockFireworks = null;

	[Header("Prefabs")]
	[SerializeField] private CharacterSelectionCharacter characterPrefab = null;
	[SerializeField] private ParticleSystem unlockParticles = null;

	private CharacterSelectionCharacter[] instances;
	/// <summary>
	/// Mouse x in pixels at the previous frame of a drag.
	/// </summary>
	private float inputPosition;
	private bool scrollInputEnabled;
	/// <summary>
	/// Carousel offset in world units; scroll = i * spacing selects slot i, so 0 is the random
	/// slot.
	/// </summary>
	private float scroll;
	/// <summary>
	/// Units added to scroll each frame while the carousel coasts.
	/// </summary>
	private float scrollVelocity;
	private bool canUnlockForStars;
	private bool _cameFromOverworld;
	
	/// <summary>
	/// Character to open the carousel at; OnEnable reads it, so OpenAtSpecificCharacter has to run
	/// before the component is enabled.
	/// </summary>
	private CharacterManager.Character openAtSelectedCharacter;
	
	
	public void BackButton()
	{
		MenuManager menu = MenuManager.Instance;

		if(menu == null)
			return;
		
		// In arcade mode, leaving the carousel starts an arcade run instead of returning to the
		// previous menu.
		if(UserDetails.ARCADEMODE)
		{
			GameManager.Instance.PlayArcade();
		}
		else
		{
			menu.BackButtonPressed();
			
			//Workaround hack that updates the overworld character on exit without a menu state listener
			if(_cameFromOverworld)
				GameManager.Instance.ReturnOverworld().Refresh();
		}
	}
	
	public void BuyButton() {
		// Picks the slot under the centre, rounded to the nearest: with spacing 4 and the carousel
		// at x = -5.5, (5.5 + 2) / 4 = 1.875 floors to slot 1, and the clamp keeps the index
		// within the array.
		int index = Mathf.FloorToInt(Mathf.Clamp((-transform.localPosition.x + spacing * 0.5f) / spacing, 0, instances.Length - 1));
		CharacterSelectionCharacter instance = instances[index];
		CharacterManager.Character character = instance.Character;

		// kick to the gatcha menu
		if(character.GatchaOnly && !character.Unlocked)
		{
			MenuManager.Instance.OpenGatcha();
			MusicManager.Instance.PlayUISound(MusicManager.eUISound.Positive);
			return;
		}

		CharacterManager manager = CharacterManager.Instance;

		// Refuses with the error clip when the slot has no character, the character is already
		// owned, player or manager data is missing, or the balance in the price's currency is
		// below the price.
		if(	character == null || character.Unlocked || UserDetails.playerdetails == null || manager == null ||
			(UserDetails.playerdetails.Currency < character.Price && !character.PriceIsStars) ||
			(UserDetails.playerdetails.totalStars < character.Price && character.PriceIsStars)
		) {
			MusicManager.Instance.PlayUISound(audioError);
			return;
		}

		// deduct coin price
		character.Unlocked = true;
		// A star price works only as a threshold: totalStars is compared but not reduced, while a
		// coin price comes out of Currency.
		if(!character.PriceIsStars)
		{
			UserDetails.playerdetails.Currency -= character.Price;
		}

		// Selecting and saving after Unlocked is set stores the unlock along with the selection.
		manager.SelectCharacter(character);
		manager.SaveCharacters();
		manager.CheckAchievements();

		// Swaps the buttons at once; UpdateSelection would also set them from Unlocked on the next
		// frame.
		playButton.SetActive(true);
		buyButton.SetActive(false);

		StartCoroutine(UnlockCeremony(instance));
	}

	public void PlayButton() {
		CharacterManager manager = CharacterManager.Instance;

		if(manager != null) {
			int index = Mathf.FloorToInt(Mathf.Clamp((-transform.localPosition.x + spacing * 0.5f) / spacing, 0, instances.Length - 1));
			CharacterSelectionCharacter instance = instances[index];

			// The random slot lets the manager pick and the coming-soon slot keeps the current
			// selection; UpdateSelection shows the play button only for unlocked characters and
			// the random slot.
			if(instance.IsRandom)
				manager.SelectRandom();
			else if(!instance.IsComingSoon)
				manager.SelectCharacter(instance.Character);
		}

		MenuManager menu = MenuManager.Instance;

		if(menu == null)
			return;
		
		// Arcade mode starts an arcade run, a carousel opened from the menus goes back there, and
		// one opened from the overworld starts play after a 0.1 second control delay.
		if(UserDetails.ARCADEMODE)
		{
			GameManager.Instance.PlayArcade();
		}
		else if(!_cameFromOverworld)
			menu.MenuButtonPressed();
		else
		{
			menu.PlayGameWithControlDelay(0.1f);
			
			//Workaround hack that updates the overworld character on exit without a menu state listener
			GameManager.Instance.ReturnOverworld().Refresh();
		}
	}

	public void ReturnHome() {
		MenuManager.Instance.MenuState = MenuManager.MenuStateEnum.Menu_Main;
	}

	private void UpdateScroll() {
		// Scrolling freezes outside the character-selection state and while a popup or the gatcha
		// screen is up, though UpdateSelection still runs.
		if (MenuManager.Instance.MenuState != MenuManager.MenuStateEnum.Menu_CharacterSelection)
			return;
		if (MenuManager.Instance.PopUpActivated || MenuManager.Instance.GatchaOpen())
			return;

		bool inputActive = true;

		if (Input.GetMouseButtonDown(0)) {
			float position = Input.mousePosition.y;
			float middle = Screen.height * 0.5f;
			float size = Screen.height * scrollHeightPercent * 0.5f;

			// A press starts a drag only inside the central band set by scrollHeightPercent; a
			// press outside it leaves dragging off until release.
			scrollInputEnabled = position >= (middle - size) && position <= (middle + size);

			if (scrollInputEnabled) {
				inputPosition = Input.mousePosition.x;
				// Catching the carousel stops any fling in progress.
				scrollVelocity = 0f;
			}
		} else if (Input.GetMouseButton(0)) {
			if (scrollInputEnabled) {
				float position = Input.mousePosition.x;
				float delta = inputPosition - position;

				// Converts the pixel delta to world units through the fraction of screen width, so
				// a drag across the whole screen moves the carousel one screen extent; dragging
				// left raises scroll and brings later slots in.
				scroll += delta / Screen.width * uiCamera.ScreenExtents.width;
				inputPosition = position;
			}
		} else if (Input.GetMouseButtonUp(0)) {
			if (scrollInputEnabled) {
				float position = Input.mousePosition.x;
				float delta = inputPosition - position;

				// Fling speed on release. Dividing by dpi and frame time keeps it similar across
				// devices and frame rates; a platform that reports no dpi counts as 160.
				scrollVelocity = delta / Screen.width / (Screen.dpi > 0f ? Screen.dpi : 160f) * scrollSpeed / Time.unscaledDeltaTime;
			}
		} else {
			// With no button held, input counts as inactive, which lets the settling step below
			// run.
			inputActive = false;
			scrollInputEnabled = true;
		}

		int instanceCount = instances == null ? 0 : instances.Length;
		// Scroll that selects the last slot: 5 slots with spacing 4 give 16.
		float maxScroll = (instanceCount - 1) * spacing;

		scrollVelocity *= scrollFriction;

		// Past either end the fling is damped in proportion to the overscroll: with scrollBounce
		// 3, overscrolling by 1.5 halves the velocity each frame and overscrolling by 3 stops it.
		if (scroll < 0f)
			scrollVelocity = Mathf.Lerp(scrollVelocity, 0f, scroll / -scrollBounce);
		else if (scroll > maxScroll)
			scrollVelocity = Mathf.Lerp(scrollVelocity, 0f, (scroll - maxScroll) / scrollBounce);

		// Tiny velocities are zeroed because the settling step below starts only at exactly zero.
		if (Mathf.Abs(scrollVelocity) < 0.01f)
			scrollVelocity = 0f;

		scroll += scrollVelocity;
		scroll = Mathf.Clamp(scroll, -scrollBounce, maxScroll + scrollBounce);

		// Once released and at rest, scroll eases back inside the range or onto the nearest slot,
		// covering unscaledDeltaTime / 0.1 of the gap per frame, about a sixth at 60 frames per
		// second.
		if (!inputActive && scrollVelocity == 0f) {
			if (scroll < 0f) {
				scroll = Mathf.Lerp(scroll, 0f, Time.unscaledDeltaTime / 0.1f);
			} else if (scroll > maxScroll) {
				scroll = Mathf.Lerp(scroll, maxScroll, Time.unscaledDeltaTime / 0.1f);
			} else {
				// Same nearest-slot rounding as elsewhere, applied to scroll rather than to the
				// carousel position.
				int index = Mathf.FloorToInt(Mathf.Clamp((scroll + spacing * 0.5f) / spacing, 0, instanceCount - 1));

				scroll = Mathf.Lerp(scroll, index * spacing, Time.unscaledDeltaTime / 0.1f);
			}
		}

		// Moves the carousel toward -scroll on x with the same easing, so the visible position
		// trails scroll and UpdateSelection, which reads the position, follows it.
		transform.localPosition = Vector3.Lerp(transform.position, Vector3.left * scroll, Time.unscaledDeltaTime / 0.1f);
	}

	private void UpdateSelection() {
		// Selection follows the carousel's eased position rather than scroll, so the highlight
		// changes as slots pass the centre during a fling.
		int index = Mathf.FloorToInt(Mathf.Clamp((-transform.localPosition.x + spacing * 0.5f) / spacing, 0, instances.Length - 1));

		// Clears the previously selected slot and plays the scroll clip only when that slot is not
		// the one being selected now; the loop stops at the first selected slot it finds.
		for (int i = 0; i < instances.Length; i++) {
			if (instances[i].IsSelected) {
				instances[i].IsSelected = false;
				instances[i].UpdateSprite();

				if (i != index && UserDetails.AudioOn)
					audioScrollSource.PlayOneShot(audioScroll);

				break;
			}
		}

		// update name, bonus, price
		CharacterSelectionCharacter character = instances[index];

		character.IsSelected = true;

		if (character.IsComingSoon) {
			// Coming-soon and random slots show fixed names with no bonus and no price, and only
			// the random slot can be played.
			nameText.text = "Coming Soon";
			bonusText.text = string.Empty;
			playButton.SetActive(false);
			buyButton.SetActive(false);
			disabledButton.SetActive(true);
		} else if (character.IsRandom) {
			nameText.text = "Random";
			bonusText.text = string.Empty;
			playButton.SetActive(true);
			buyButton.SetActive(false);
			disabledButton.SetActive(false);
		} else {
			nameText.text = character.Character.Name;
			
			CharacterManager.CharacterBonus bonus = character.Character.Bonus;
			switch(bonus)
			{
				// Only the double-coins bonus has a caption; every other bonus shows nothing.
				case CharacterManager.CharacterBonus.DoubleCoins:
					bonusText.text = "x2 Coin Bonus";
					break;
				
				default:
					bonusText.text = string.Empty;
					break;
			}
			
			priceText.text = character.Character.Price.ToString();
			playButton.SetActive(character.Character.Unlocked);
			buyButton.SetActive(!character.Character.Unlocked);

			// Buy-button caption, in order of precedence: an affordable star price shows UNLOCK!,
			// otherwise a gatcha-only character shows WIN!, otherwise the price with the icon of
			// its currency.
			if(buyButton.activeSelf)
			{
				if(character.Character.PriceIsStars && UserDetails.playerdetails.totalStars >= character.Character.Price)
				{
					unlockText.text = "UNLOCK!";
					canUnlockForStars = true;
					unlockText.gameObject.SetActive(true);
					priceText.gameObject.SetActive(false);
					starIcon.gameObject.SetActive(false);
					coinIcon.gameObject.SetActive(false);
					buyColourCycle.enabled = true;
				}
				else if(character.Character.GatchaOnly)
				{
					unlockText.text = "WIN!";
					canUnlockForStars= false;
					unlockText.gameObject.SetActive(true);
					priceText.gameObject.SetActive(false);
					starIcon.gameObject.SetActive(false);
					coinIcon.gameObject.SetActive(false);
					buyColourCycle.enabled = true;
				}
				else
				{
					// Stops the colour cycle after setting white, so the cycle's Update does not
					// recolour the price button.
					buyColourCycle.SetColourManually(Color.white);
					buyColourCycle.enabled = false;
					
					canUnlockForStars = false;
					priceText.gameObject.SetActive(true);
					unlockText.gameObject.SetActive(false);
					
					if(character.Character.PriceIsStars)
					{
						coinIcon.SetActive(false);
						starIcon.SetActive(true);
					}
					else
					{
						coinIcon.SetActive(true);
						starIcon.SetActive(false);
					}
				}
			}

			disabledButton.SetActive(false);
		}
	}

	private IEnumerator UnlockCeremony(CharacterSelectionCharacter character) {
		// Clones the particle prefab with no parent, at the prefab's own position.
		GameObject particles = Instantiate(unlockParticles.gameObject);

		MusicManager.Instance.PlayUISound(audioUnlock);

		// These waits use real time, so the ceremony keeps the same pace whatever the time scale.
		yield return new WaitForSecondsRealtime(0.25f);

		MusicManager.Instance.PlayUISound(audioUnlockFireworks);

		yield return new WaitForSecondsRealtime(0.75f);

		// The slot's sprite is refreshed only after the fireworks, one second after purchase, and
		// the purchase is then logged with its name and price.
		character.UpdateSprite();
		AnalyticsHelper.Instance.Event("Purchased_Character", new Dictionary<string, object>() {
			{"Name", character.Character.Name },
			{"Price", character.Character.Price }
		});
		yield break;
	}
	
	//Pass true when opened from the overworld, optionally with the character to open at
	public void OpenAtSpecificCharacter(bool cameFromOverworld, CharacterManager.Character character = null)
	{
		// Neither value is cleared by OnEnable or OnDisable, so both apply to every later opening
		// until this is called again.
		_cameFromOverworld = cameFromOverworld;
		openAtSelectedCharacter = character;
	}

	private void OnEnable() {
		CharacterManager manager = CharacterManager.Instance;
		CharacterManager.Character[] characters = manager.Characters;

		// Two extra slots: index 0 is the random slot and the last index is the coming-soon slot,
		// so 3 characters give 5 slots, with characters[0] to [2] in slots 1 to 3.
		instances = new CharacterSelectionCharacter[characters.Length + 2];
		// Clones copy the prefab's inactive state, so each one is set up before its own OnEnable
		// runs; the prefab is reactivated afterwards.
		characterPrefab.gameObject.SetActive(false);

		for (int i = 0; i < instances.Length; i++) {
			CharacterSelectionCharacter instance = Instantiate(characterPrefab, transform, false);

			instance.transform.localPosition = Vector3.right * i * spacing;
			instances[i] = instance;

			if (i == 0) {
				// random
				instance.IsRandom = true;
			} else if (i == (instances.Length - 1)) {
				// coming soon
				instance.IsComingSoon = true;
			} else {
				instance.Character = characters[i - 1];

				// Slots are visited in order and a later match overwrites scroll. A requested
				// character alone decides where the carousel opens; otherwise the last slot that
				// matches decides.
				if (openAtSelectedCharacter != null && instance.Character == openAtSelectedCharacter) {
					instance.IsSelected = true;
					scroll = i * spacing;
					// Setting the transform directly starts the carousel at the chosen slot
					// instead of easing in from elsewhere; if no slot matches, scroll keeps its
					// value from the last opening.
					transform.position = Vector3.left * scroll;
				} else if (openAtSelectedCharacter == null && UserDetails.playerdetails.totalStars >= instance.Character.Price && instance.Character.PriceIsStars && !instance.Character.Unlocked) {
					instance.IsSelected = true;
					scroll = i * spacing;
					transform.position = Vector3.left * scroll;
				}
				else if (instance.Character == manager.CurrentCharacter && openAtSelectedCharacter == null) {
					instance.IsSelected = true;
					scroll = i * spacing;
					transform.position = Vector3.left * scroll;
				}
			}

			instance.UpdateSprite();
			instance.gameObject.SetActive(true);
		}

		characterPrefab.gameObject.SetActive(true);
	}

	private void OnDisable() {
		if (instances != null) {
			// Destroying the clones here means each opening rebuilds the slots from the current
			// character list and unlock state.
			foreach (CharacterSelectionCharacter instance in instances) {
				if (instance != null)
					Destroy(instance.gameObject);
			}

			instances = null;
		}
	}

	private void Update() {
		// Scroll runs first so that the selection reads this frame's position.
		UpdateScroll();
		UpdateSelection();
	}
}
