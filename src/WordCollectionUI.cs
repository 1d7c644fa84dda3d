/*
 * Shows the letters of the current level's word as a row of text meshes, driven by level, letter
 * and round events subscribed in Awake and removed in OnDestroy. When letters spawn, letterOrder
 * records them, unused slots are hidden, the rest show '_', and the row slides in. Each pickup
 * appends to the session word and rewrites and pulses the filled slots. Once all letters are
 * collected, the letters pulse in shuffled order with colour cycling, AnimateAgain repeats the
 * pulse, and StopAnimation resets scale and colour. Hide slides the row out when the level
 * despawns or the round ends; IsShown keeps Show and Hide from running twice.
 */
using UnityEngine;

public class WordCollectionUI : MonoBehaviour
{
	[SerializeField] private GameManager gameManager;

    public const float transitionDuration = 0.4f;
    public const float transitionTimeOffset = 0.125f;
    /// <summary>
    /// X position that letters start from (negated) when sliding in and move to when sliding out.
    /// </summary>
    public const float transitionOffset = 35f;

    public const float scaleDuration = 0.3f;
    public const float scaleDelay = 0.05f;
    public const float scaleSize = 2;

    public const float successDuration = 0.25f;
    public const float successTimeOffset = 0.25f;
    public const float successSize = 2;

    public const float normalSize = 1.5f;

	public bool IsShown { get; private set; }

	[SerializeField] private float spacing;
	[SerializeField] private tk2dTextMesh[] letters;
	[SerializeField] private AudioClip letterRewardAudioClip;
	[SerializeField] private string[] letterMeshes;

	/// <summary>
	/// Filled by OnLettersSpawned; Hide, Show and the success animations read its length, so they
	/// expect a spawn to have happened first.
	/// </summary>
	private Letter.eCharacter[] letterOrder;

    public void Hide()
    {
		if (!IsShown)
		{
			return;
		}

		IsShown = false;

        for (int i = 0; i < this.letters.Length; ++i)
        {
            Transform letterTransform = this.letters[i].transform;

            Vector3 localPosition = letterTransform.localPosition;
            localPosition.x = transitionOffset;

            Go.killAllTweensWithTarget(letterTransform);
			// The delay staggers the exit: with 3 letters, the delays are 0.25, 0.125 and 0 s, so
			// the last letter leaves first.
			Go.to(letterTransform, transitionDuration, new GoTweenConfig().
                localPosition(localPosition).
                setEaseType(GoEaseType.QuadOut).
                setDelay((this.letterOrder.Length - i - 1) * transitionTimeOffset));
        }
    }

	public void Show()
	{
		if (IsShown)
		{
			return;
		}

		IsShown = true;

		int lettersCountShow = Mathf.Min(letterOrder.Length, letters.Length);
		for (int i = 0; i < lettersCountShow; ++i)
		{
            Transform letterTransform = this.letters[i].transform;

            Vector3 localPosition = letterTransform.localPosition;
            localPosition.x = -transitionOffset;

            letterTransform.localPosition = localPosition;

            // Centres the row: 4 letters with spacing 1 land at -1.5, -0.5, 0.5 and 1.5.
            localPosition.x = -(lettersCountShow - 1) / 2f * this.spacing + (this.spacing * i);

            Go.killAllTweensWithTarget(letterTransform);
			// Tweens are killed first so a running Hide tween does not fight this one; the
			// rightmost letter starts first, 0.125 s ahead of its neighbour.
			Go.to(letterTransform, transitionDuration, new GoTweenConfig().
                    localPosition(localPosition).
                    setEaseType(GoEaseType.QuadOut).
                    setDelay((lettersCountShow - i - 1) * transitionTimeOffset));
		}
	}

    private void SetLetterMesh(tk2dTextMesh meshFilter, char character)
    {
        meshFilter.text = character.ToString();
    }

	private void OnAllLettersCollected()
	{
		if (!IsShown)
		{
			return;
		}

		int lettersCountAll = Mathf.Min(letterOrder.Length, letters.Length);

		int[] tweenOrder = new int[lettersCountAll];
		for (int i = 0; i < tweenOrder.Length; ++i)
		{
			tweenOrder[i] = i;
		}

		// Shuffling gives each success pulse a random letter order.
		HyperExtensions.Shuffle(tweenOrder);

		if (UserDetails.AudioOn && letterRewardAudioClip)
		{
			AudioSource.PlayClipAtPoint(letterRewardAudioClip, Vector3.zero);
		}

		for (int i = 0; i < tweenOrder.Length; ++i)
		{
			letters[tweenOrder[i]].GetComponent<ColourCycle>().enabled = true;

			Transform letterTransform = this.letters[tweenOrder[i]].transform;
			// The letter i-th in the shuffled order starts i × 0.25 s later, grows to successSize,
			// then shrinks back to normalSize after scaleDelay.
			Go.to(letterTransform, successDuration, new GoTweenConfig().
					 scale(successSize).
					 setEaseType(GoEaseType.BackOut).
					 setDelay(i * successTimeOffset).
					 onComplete((tween) => {
				       Go.to(letterTransform, successDuration, new GoTweenConfig().
							 scale(normalSize).
						     setEaseType(GoEaseType.BackOut).
							 setDelay(scaleDelay));
			}));
		}

		// The next round starts after one pulse slot per letter, for example 1 s with 4 letters.
		Timer.In(successDuration * tweenOrder.Length, AnimateAgain);
	}

	public void AnimateAgain()
    {
        int lettersCountAll = Mathf.Min(letterOrder.Length, letters.Length);

		int[] tweenOrder = new int[lettersCountAll];
		for (int i = 0; i < tweenOrder.Length; ++i)
		{
			tweenOrder[i] = i;
		}

		HyperExtensions.Shuffle(tweenOrder);

		for (int i = 0; i < tweenOrder.Length; ++i)
        {
            Transform letterTransform = this.letters[tweenOrder[i]].transform;
            Go.to(letterTransform, successDuration, new GoTweenConfig().
                     scale(successSize).
                     setEaseType(GoEaseType.BackOut).
                     setDelay(i * successTimeOffset).
                     onComplete((tween) => {
                   Go.to(letterTransform, successDuration, new GoTweenConfig().
                             scale(normalSize).
                             setEaseType(GoEaseType.BackOut).
                             setDelay(scaleDelay));
            }));
        }

        // The second round ends the sequence by calling StopAnimation instead of repeating.
        Timer.In(successDuration * tweenOrder.Length, StopAnimation);
    }

    public void StopAnimation()
    {
		int lettersCountAll = Mathf.Min(letterOrder.Length, letters.Length);

		int[] tweenOrder = new int[lettersCountAll];
		for (int i = 0; i < tweenOrder.Length; ++i)
		{
			tweenOrder[i] = i;
		}

		HyperExtensions.Shuffle(tweenOrder);

		for (int i = 0; i < tweenOrder.Length; ++i)
        {
          // Scale is set directly and colour cycling stops with letters fixed to black, undoing
          // the success animation at once.
          letters[tweenOrder[i]].transform.localScale = new Vector3(WordCollectionUI.normalSize, WordCollectionUI.normalSize, WordCollectionUI.normalSize);
          letters[tweenOrder[i]].GetComponent<ColourCycle>().enabled = false;
          letters[tweenOrder[i]].GetComponent<ColourCycle>().SetColourManually(Color.black);
       }
    }

	private void OnLettersSpawned(Letter[] lettersSpawned)
	{
		// Sized to the spawned count, which may differ from the number of display slots.
		letterOrder = new Letter.eCharacter[lettersSpawned.Length];
		for (int i = 0; i < lettersSpawned.Length; ++i)
		{
			letterOrder[i] = lettersSpawned[i].Character;
        }

		for (int i = 0; i < letters.Length; ++i)
		{
			// Slots beyond the spawned letters are deactivated; the rest are reset to '_'.
			letters[i].gameObject.SetActive(i < letterOrder.Length);
            if (i < letterOrder.Length)
            {
                SetLetterMesh(this.letters[i], '_');
            }
        }

		Show();
	}

    private void OnLetterCollected(Letter letter)
    {
        // Appends the character, so the session word grows in pickup order.
        this.gameManager.sessionStats.wordCollected += letter.Character;

        if (this.gameManager.sessionStats.wordCollected != null)
        {
            char[] wordCollected = this.gameManager.sessionStats.wordCollected.ToCharArray();
            // Every collected slot is refreshed and pulsed again on each pickup, not just the
            // newest one; letters past the last slot get none.
            for (int i = 0, n = Mathf.Min(wordCollected.Length, letters.Length); i < n; i++)
            {
                SetLetterMesh(this.letters[i], wordCollected[i]);

                Transform letterTransform = this.letters[i].transform;
                // Each filled slot pops to scaleSize and then settles back to normalSize.
                Go.to(letterTransform, scaleDuration, new GoTweenConfig().
                     scale(scaleSize).
                     setEaseType(GoEaseType.BackOut).
                     onComplete((tween) => {
                   Go.to(letterTransform, scaleDuration, new GoTweenConfig().
                             scale(normalSize).
                             setEaseType(GoEaseType.BackOut).
                             setDelay(scaleDelay));
                }));
            }
        }

    }

	/// <summary>
	/// Letters start off to the left at -transitionOffset, matching where Show slides them in from.
	/// </summary>
	void Awake()
	{
		for (int i = 0; i < letters.Length; ++i)
		{
			Transform letterTransform = letters[i].transform;

            Vector3 localPosition = letterTransform.localPosition;
            localPosition.x = -transitionOffset;

            letterTransform.localPosition = localPosition;
		}

        Letter.OnLetterCollected += OnLetterCollected;
		LevelController.OnLettersSpawned += OnLettersSpawned;
		LevelController.OnAllLettersCollected += OnAllLettersCollected;
		LevelController.OnLevelDespawning += Hide;
        GameManager.OnRoundEnd += Hide;
	}

    /// <summary>
    /// Tweens are killed and the static events are unsubscribed so nothing later reaches this
    /// destroyed object.
    /// </summary>
    void OnDestroy()
    {
		for (int i = 0; i < letters.Length; ++i)
		{
			Go.killAllTweensWithTarget(letters[i].transform);
		}

        Letter.OnLetterCollected -= OnLetterCollected;
		LevelController.OnLettersSpawned -= OnLettersSpawned;
		LevelController.OnAllLettersCollected -= OnAllLettersCollected;
		LevelController.OnLevelDespawning -= Hide;
        GameManager.OnRoundEnd -= Hide;
    }
}
