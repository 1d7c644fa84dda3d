/*
 * Displays one numbered level tile on the overworld path, with its lock, star and character state.
 * SetLevel takes an index, an unlock flag, a current flag and a star bit field. For levels that
 * need a character, it replaces the unlock flag and shows the character sprite and banner. It then
 * picks the material, the number position and the tile height. It enables Update, which flashes
 * the material, only for the unlocked current level. Refresh re-runs SetLevel from the saved
 * player details.
 */
using UnityEngine;

public class OverworldLevel : MonoBehaviour
{
	public static readonly Vector3 tileScaleLocked = new Vector3(1f, 0.1f, 1f);
	public static readonly Vector3 tileScaleUnlocked = new Vector3(1f, 1f, 1f);
	public static readonly Vector3 numberOffsetLocked = new Vector3(-0.4f, 0.1f, -0.4f);
	public static readonly Vector3 numberOffsetUnlocked = new Vector3(-0.4f, 0.55f, -0.4f);

	[SerializeField]
	private Renderer tile;
	[SerializeField]
	private tk2dTextMesh text;
	[SerializeField]
	private GameObject banner;
	[SerializeField]
	private tk2dSpriteAnimator characterSprite;
	[SerializeField]
	private tk2dTextMesh starCost;
	[SerializeField]
	private tk2dSprite[] stars;

	[Header("Materials")]
	[SerializeField]
	private Material locked;
	[SerializeField]
	private Material flashing;
	[SerializeField]
	private Material unlocked;

	public bool IsCurrent { get; private set; }
	public bool IsUnlocked { get; private set; }
	public int Level { get; private set; }

	public CharacterManager.Character CharacterRequired { get; private set; }
	
	public void Refresh()
	{
		// Passes true for unlocked, but SetLevel replaces that with its own check on character
		// levels.
		int stars = UserDetails.playerdetails.levelStars[Level];
		SetLevel(this.Level, true, this.Level == UserDetails.playerdetails.HighestLevel, stars);
	}

	public void SetLevel(int level, bool isUnlocked, bool isCurrent, int starsBitField) {
		this.Level = level;
		this.IsUnlocked = isUnlocked;
		this.IsCurrent = isCurrent;

		CharacterManager.Character character = null;
		bool isCharacterLevel = false;

		// Indices past the Levels array skip all character handling and keep the unlock flag they
		// were given.
		if(level < GameManager.Instance.Levels.Length)
		{
			var levelData = GameManager.Instance.Levels[level];

			if(levelData != null)
			{
				if (levelData.RequiresCharacter)
				{
					isCharacterLevel = true;
					character = CharacterManager.Instance.ReturnCharacterById(levelData.CharacterID);

					characterSprite.gameObject.SetActive(true);
					banner.SetActive(true);

					// Needs the selected character to match and the highest level to have reached
					// this one; with highest 12, level 12 passes and 13 fails.
					this.IsUnlocked = CharacterManager.Instance.CurrentCharacter.CharacterID == character.CharacterID && !(UserDetails.playerdetails.HighestLevel < level);

					characterSprite.gameObject.SetActive(true);

					characterSprite.Library = character.Animations;
					characterSprite.Play("HappyFront");

					CharacterRequired = character;

					// For a character not yet bought, one star is shown beside the price and the
					// other two are hidden.
					if (!character.Unlocked)
					{
						stars[0].SetSprite("Star_Icon");
						stars[1].color = Color.clear;
						stars[2].color = Color.clear;
						
						this.starCost.text = character.Price.ToString();
					}
					else
					{
						stars[0].SetSprite("StarBackdrop_Icon");
						stars[1].color = Color.white;
						stars[2].color = Color.white;
						stars[1].SetSprite("StarBackdrop_Icon");
						stars[2].SetSprite("StarBackdrop_Icon");
						starCost.gameObject.SetActive(false);

						banner.SetActive(true);
					}

					this.text.color = Color.clear;
				}
				else
				{
					this.characterSprite.gameObject.SetActive(false);
					this.banner.SetActive(this.IsUnlocked);
				}
			}
		}

		// Bit i of the field fills star i; for example, 5 (binary 101) fills stars 0 and 2.
		if(this.IsUnlocked || (CharacterRequired != null && CharacterRequired.Unlocked))
		{
			for (int i = 0; i < this.stars.Length; ++i) {
				int current = 1 << i;
				stars[i].SetSprite((current & starsBitField) == current ? "Star_Icon" : "StarBackdrop_Icon");
			}
		}


		this.text.text = (level + 1).ToString();

		if (this.IsUnlocked) {
			this.tile.material = this.unlocked;
			this.text.transform.localPosition = numberOffsetUnlocked;
			this.tile.transform.parent.localScale = tileScaleUnlocked;
		}
		else if (isCharacterLevel) {
			this.tile.material = this.locked;
			this.text.transform.localPosition = numberOffsetUnlocked;
			this.tile.transform.parent.localScale = tileScaleUnlocked;
		}
		else {
			this.tile.material = this.locked;
			this.text.transform.localPosition = numberOffsetLocked;
			this.tile.transform.parent.localScale = tileScaleLocked;
		}

		// Enable only for unlocked current levels since update handles souped up flashing of active-flashing-levels.
		this.enabled = IsUnlocked && IsCurrent;
	}

	private void Update() {
		// Alternates the materials every whole second of real time, ignoring timeScale.
		this.tile.material = Mathf.FloorToInt(Time.realtimeSinceStartup) % 2 == 0 ? this.unlocked : this.flashing;
	}
}
