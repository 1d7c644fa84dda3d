/*
 * Shows a row of fruit icons that mirrors the fruits a level spawns, driven by static events
 * subscribed in Awake and removed in OnDestroy. OnFruitsSpawned records the spawned types in
 * fruitOrder, activates one icon per type and slides them up through Show. OnFruitCollected swaps
 * the first matching icon's sprite and pops it. OnAllFruitsCollected pays coins per icon and pops
 * the icons in shuffled order, and round end calls Hide. IsShown makes Show and Hide no-ops when
 * repeated and blocks the full-set payout while hidden.
 */
using UnityEngine;

public class FruitCollection : MonoBehaviour
{
    /// <summary>
    /// Hidden icons rest at y = -8. Show staggers the icons by 0.125 s, so the fourth starts rising
    /// 0.375 s after the first.
    /// </summary>
    public const float transitionDuration = 0.4f;
    public const float transitionTimeOffset = 0.125f;
    public const float transitionOffset = -8.0f;

    public const float scaleDuration = 0.3f;
    public const float scaleDelay = 0.05f;
    public const float scaleSize = 2.0f;

    /// <summary>
    /// On a full set, each icon grows to twice its size and shrinks back, with icons starting 0.25
    /// s apart.
    /// </summary>
    public const float successDuration = 0.25f;
    public const float successTimeOffset = 0.25f;
    public const float successSize = 2.0f;

    [SerializeField]
    private tk2dSprite[] fruits;

    [SerializeField]
    private AudioClip fruitRewardAudioClip;

    /// <summary>
    /// Filled by OnFruitsSpawned; later loops stop at the shorter of this array and fruits.
    /// </summary>
    private Fruit.eFruitType[] fruitOrder;

    [SerializeField]
    private int coinsToRewardPerFruitOnFullSet = 2;
    
    public bool IsShown { get; private set; }

    public void Hide()
    {
        if (IsShown == false)
        {
            return;
        }

        IsShown = false;

        for (int i = 0; i < fruits.Length; i++)
        {
            Transform transform = fruits[i].transform;

            Vector3 localPosition = transform.localPosition;
            localPosition.y = transitionOffset;
            
            // Killing tweens here also cancels any pop in progress, and scale is reset so an icon
            // cannot stay enlarged while sliding down.
            Go.killAllTweensWithTarget(transform);
            fruits[i].transform.localScale = Vector3.one;
            Go.to(transform, transitionDuration, new GoTweenConfig().localPosition(localPosition, useLocalSpace: false).setEaseType(GoEaseType.BackIn));
        }
    }

    public void Show()
    {
        if (IsShown == true)
        {
            return;
        }

        IsShown = true;

        for (int i = 0, count = Mathf.Min(fruitOrder.Length, fruits.Length); i < count; i++)
        {
            Transform transform = fruits[i].transform;

            Vector3 localPosition = transform.localPosition;
            localPosition.y = 0.0f;

            fruits[i].transform.localScale = Vector3.one;

            Go.killAllTweensWithTarget(transform);
            // Icon i waits i × 0.125 s before rising from its current height to 0.
            Go.to(transform, transitionDuration, new GoTweenConfig().localPosition(localPosition, useLocalSpace: false).setEaseType(GoEaseType.BackOut).setDelay(i * transitionTimeOffset));
        }
    }

    private void OnAllFruitsCollected()
    { 
        if (IsShown == false)
        {
            return;
        }

        int[] reshuffled = new int[Mathf.Min(fruitOrder.Length, fruits.Length)];

        for (int i = 0; i < reshuffled.Length; i++)
        {
            reshuffled[i] = i;
        }

        // The shuffled indices set which icon pops first, while the delay follows the position in
        // the shuffled order.
        HyperExtensions.Shuffle(reshuffled);
        
        if (UserDetails.AudioOn && fruitRewardAudioClip)
        {
            AudioSource.PlayClipAtPoint(fruitRewardAudioClip, Vector3.zero);
        }

        for (int i = 0; i < reshuffled.Length; i++)
        {
            Transform t = fruits[reshuffled[i]].transform;

            // Coins are paid here, not in the tween's completion, so killing the tweens first, for
            // example by Hide at round end, loses no fruit's coins.
            UserDetails.playerdetails.Currency += coinsToRewardPerFruitOnFullSet;
            UserDetails.playerdetails.PiggyBankCoins += coinsToRewardPerFruitOnFullSet;

            Go.to(t, successDuration, new GoTweenConfig().scale(scaleSize, false).setEaseType(GoEaseType.BackOut).setDelay(i * successTimeOffset).onComplete(tween =>
            {
                Go.to(t, successDuration, new GoTweenConfig().scale(1.0f, false).setEaseType(GoEaseType.BackOut).setDelay(scaleDelay));
            }));
        }
    }

    private void OnFruitsSpawned(Fruit[] fruitsSpawned)
    {
        // Construct an array of fruit types just in case duplicates of different types spawn.
        fruitOrder = new Fruit.eFruitType[fruitsSpawned.Length];

        for (int i = 0; i < fruitsSpawned.Length; i++)
        {
            fruitOrder[i] = fruitsSpawned[i].FruitType;
        }

        for (int i = 0; i < fruits.Length; i++)
        {
            // Icons beyond the number of spawned fruits are deactivated and keep whatever sprite
            // they had.
            fruits[i].gameObject.SetActive(i < fruitOrder.Length);

            if (i < fruitOrder.Length)
            {
                Fruit.SetFruitSprite(fruits[i], fruitOrder[i], true);
            }

            fruits[i].transform.localScale = Vector3.one;
        }

        Show();
    }

    private void OnFruitCollected(Fruit fruit)
    {
        for (int i = 0, count = Mathf.Min(fruitOrder.Length, fruits.Length); i < count; i++)
        {
            // Only the first icon with the collected type is updated, because the loop breaks
            // after handling it.
            if (fruitOrder[i] != fruit.FruitType)
            {
                continue;
            }

            Fruit.eFruitType type = fruitOrder[i];
            Transform t = fruits[i].transform;

            Fruit.SetFruitSprite(fruits[i], type, false);

            Go.to(t, scaleDuration, new GoTweenConfig().scale(scaleSize, false).setEaseType(GoEaseType.BackOut).onComplete(tween => {
                Go.to(t, scaleDuration, new GoTweenConfig().scale(1.0f, false).setEaseType(GoEaseType.BackOut).setDelay(scaleDelay));
            }));

            break;
        }
    }

    private void Awake()
    {
        // Parks every icon below view and inactive, so nothing shows before the first spawn event.
        for (int i = 0; i < fruits.Length; i++)
        {
            Transform t = fruits[i].transform;

            Vector3 localPosition = t.localPosition;
            localPosition.y = transitionOffset;
            t.localPosition = localPosition;

            t.gameObject.SetActive(false);
        }

        Fruit.OnFruitCollected += OnFruitCollected;
        LevelController.OnFruitsSpawned += OnFruitsSpawned;
        LevelController.OnAllFruitsCollected += OnAllFruitsCollected;

        GameManager.OnRoundEnd += Hide;
    }

    private void OnDestroy()
    {
        // Stops the icons' tweens when the component is destroyed.
        for (int i = 0; i < fruits.Length; i++)
        {
            Go.killAllTweensWithTarget(fruits[i].transform);
        }

        Fruit.OnFruitCollected -= OnFruitCollected;
        LevelController.OnFruitsSpawned -= OnFruitsSpawned;
        LevelController.OnAllFruitsCollected -= OnAllFruitsCollected;

        GameManager.OnRoundEnd -= Hide;
    }
}
