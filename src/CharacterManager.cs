/*
 * Keeps the Inspector-authored list of playable characters and the player's chosen one, reached
 * through a lazily found singleton. Awake calls LoadCharacters, which restores the selected ID and
 * unlock flags from PlayerPrefs, picks a random unlocked character when the stored ID matches
 * none, and then applies that choice. Every selection path (load, SelectCharacter, SelectRandom)
 * ends by setting the double-coin flag on UserDetails and switching the cloud sprites to the
 * character's cloud type, so _cloudSpriteController must be assigned. SaveCharacters writes the
 * selection and every unlock flag back under the same keys.
 */
using System;
using UnityEngine;
using SA.Common.Pattern;

public class CharacterManager : MonoBehaviour
{
    private static CharacterManager instance;
    [SerializeField] CloudSpriteController _cloudSpriteController;

    public static CharacterManager Instance {
        get {
            // The cached reference is reused until it compares equal to null (never set, or its
            // object destroyed), and only then is the scene searched again.
            return instance != null ? instance : (instance = FindObjectOfType<CharacterManager>());
        }
    }


    [System.Serializable]
    public class Character
    {
        [SerializeField] private string name;
        [SerializeField] private CharacterBonus bonus;
        [SerializeField] private tk2dSpriteAnimation animations;
        [SerializeField] private tk2dSpriteCollection spriteCollection;

        /// <summary>
        /// The ID is built into the PlayerPrefs unlock key and compared with the stored selection,
        /// so renaming it leaves saved unlocks and the saved choice pointing at nothing.
        /// </summary>
        [Tooltip("Once distributed, don't change")]
        [SerializeField] private string characterID;

        [SerializeField] private bool unlocked;
        [SerializeField] private int price;
        [SerializeField] private bool priceIsStars;

        [SerializeField] private string achievementID;

        [SerializeField] private string cloudType;
        [SerializeField] private bool gatchaOnly;




        public string Name {
            get {
                return name;
            }
        }

        public CharacterBonus Bonus {
            get {
                return bonus;
            }
        }

        public tk2dSpriteAnimation Animations {
            get {
                return animations;
            }
        }

        public tk2dSpriteCollection SpriteCollection {
            get {
                return spriteCollection;
            }
        }

        public string CharacterID {
            get {
                return characterID;
            }
        }

        public bool Unlocked {
            get {
                return unlocked;
            }

            set {
                unlocked = value;
            }
        }

        public int Price
        {
            get
            {
                return price;
            }
        }

        public bool PriceIsStars
        {
            get
            {
                return priceIsStars;
            }
        }

        public string AchievementID {
            get
            {
                return achievementID;
            }
        }


        public string CloudType
        {
            get
            {
                return cloudType;
            }

        }

        public bool GatchaOnly
        {
            get
            {
                return gatchaOnly;
            }

        }

    }
    public bool SortableList = false;
   
    public enum CharacterBonus
    {
        None,
        DoubleCoins
    }

    public static readonly string selectedCharacterKey = "SelectedCharacter";
    /// <summary>
    /// Formatted with the character ID, e.g. ID "knight" gives the key "CharacterUnlocked-knight",
    /// which holds 1 for unlocked and 0 otherwise.
    /// </summary>
    public static readonly string formatUnlockKey = "CharacterUnlocked-{0}";

    [SerializeField] public CharacterManager.Character[] characters;

    public Character CurrentCharacter {
        get;
        private set;
    }

    public int CharacterCount {
        get {
            return characters.Length;
        }
    }

    public int UnlockedCount {
        get {
            int count = 0;
            foreach (Character character in characters) {
                if (character.Unlocked) {
                    ++count;
                }
            }
            return count;
        }
    }

    public Character[] Characters {
        get {
            // The array is shallow-copied: callers cannot reorder or replace entries in the
            // manager's array, but they get the same Character objects, so setting Unlocked
            // through the copy changes the manager's state.
            return characters.Clone() as Character[];
        }
    }

    /// <summary>
    /// If several characters share the stored ID, the last one in the array becomes current; with
    /// no match the selection falls back to a random unlocked character.
    /// </summary>
    public void LoadCharacters() {
        string storedID = PlayerPrefs.GetString(selectedCharacterKey, null);
        for (int i = 0; i < characters.Length; ++i) {
            if (characters[i].CharacterID == storedID) {
                CurrentCharacter = characters[i];
            }
            // A flag set in the Inspector stays true; the stored value can only add unlocks, never
            // remove them.
            characters[i].Unlocked = characters[i].Unlocked || PlayerPrefs.GetInt(string.Format(formatUnlockKey, characters[i].CharacterID), 0) == 1;
        }
        if (CurrentCharacter == null) {
            SelectRandom();
        }
        UserDetails.CharacterBonus = CurrentCharacter.Bonus == CharacterBonus.DoubleCoins;
        _cloudSpriteController.ChangeClouds(CurrentCharacter.CloudType);
    }

    /// <summary>
    /// Writes every character's flag, including ones unlocked only in the Inspector, so after a
    /// save they also stay unlocked in PlayerPrefs.
    /// </summary>
    public void SaveCharacters() {
        if (CurrentCharacter != null) {
            PlayerPrefs.SetString(selectedCharacterKey, CurrentCharacter.CharacterID);
        }
        for (int i = 0; i < characters.Length; ++i) {
            PlayerPrefs.SetInt(string.Format(formatUnlockKey, characters[i].CharacterID), characters[i].Unlocked ? 1 : 0);
        }
    }

    public void SelectCharacter(Character character) {
        // A null or still-locked request does not fail; it is replaced by a random pick among
        // unlocked characters.
        if (character == null || !character.Unlocked) {
            SelectRandom();
        } else {
            CurrentCharacter = character;
        }
        UserDetails.CharacterBonus = CurrentCharacter.Bonus == CharacterBonus.DoubleCoins;
        _cloudSpriteController.ChangeClouds(CurrentCharacter.CloudType);
    }

    public void SelectRandom() {
        // Only unlocked characters are candidates, so a random pick never selects a locked one.
        Character[] unlockedCharacters = Array.FindAll(characters, delegate (Character character) {
            return character.Unlocked;
        });
        CurrentCharacter = unlockedCharacters.Random();
        UserDetails.CharacterBonus = CurrentCharacter.Bonus == CharacterBonus.DoubleCoins;
        _cloudSpriteController.ChangeClouds(CurrentCharacter.CloudType);
    }



    /// <summary>
    /// True as soon as any locked star-priced character costs no more than the player's stars, e.g.
    /// 12 stars against a price of 10; money-priced characters are ignored.
    /// </summary>
    public bool CanUnlockStarCharacter() {
        foreach (Character character in characters) {
            if (character.PriceIsStars && !character.Unlocked)
            {
                //check if enough stars.
                if (UserDetails.playerdetails.totalStars >= character.Price)
                {
                    return true;
                }
                
            }
        }
        return false;
    }
	
    void Awake() {
        LoadCharacters();
    }

    /// <summary>
    /// Returns the first character whose ID matches; if none does it logs an error and returns
    /// null, so callers must handle null.
    /// </summary>
    public Character ReturnCharacterById(string idCheck)
    {
        foreach (CharacterManager.Character curchar in characters)
        {
            if (curchar.CharacterID == idCheck)
            {
                return curchar;
            }
        }

        Debug.LogErrorFormat("Character not found with id = '{0}'", idCheck);
        return null;
    }

    /// <summary>
    /// Every unlocked character with a non-empty achievement ID is reported each call, not only
    /// ones unlocked since the last check.
    /// </summary>
    public void CheckAchievements()
    {
        Debug.Log("Checking Character Achievements");
        var gameServiceManager = UM_GameServiceManager.Instance;
        for (int i = 0; i < this.characters.Length; i++)
        {
            if (string.IsNullOrEmpty(this.characters[i].AchievementID))
                continue;

            if (this.characters[i].Unlocked)
            {
                Debug.LogFormat("Unlocking Achievement = {0}", this.characters[i].AchievementID);
                gameServiceManager.UnlockAchievement(this.characters[i].AchievementID);
            }
        }
    }
}
