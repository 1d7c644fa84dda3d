/*
 * Shows one slot sprite per spawned bit, in spawn order. Slots slide down when bits spawn, react
 * when a bit of their colour is collected, and pulse with particles before sliding back up once
 * all bits are collected. Hiding moves the slots to y = 8, which is also where Awake parks them.
 * bitOrder links each slot index to a colour and is rebuilt on every spawn event.
 */
using UnityEngine;

/// <summary>
/// Represents and manages the gameplay ui for collecting all the bits on a level.
/// </summary>
public class BitCollection : MonoBehaviour
{
    public bool IsShown { get; private set; }

    public const float transitionDuration = 0.4f;
    public const float transitionTimeOffset = 0.125f;
    public const float transitionOffset = 8f;

    public const float scaleDuration = 0.3f;
    public const float scaleDelay = 0.05f;
    public const float scaleSize = 2f;

    public const float successDuration = 0.25f;
    public const float successTimeOffset = 0.25f;
    public const float successSize = 2f;

    /// <summary>
    /// Slot i displays bitOrder[i]. The two arrays can differ in length, so most loops stop at the
    /// shorter one.
    /// </summary>
    [SerializeField] private tk2dSprite[] bits = default;
    [SerializeField] private ParticleSystem particleEffect = default;

    /// <summary>
    /// Stays null until OnBitsSpawned runs. Show, ParticleParty and the collection handlers read
    /// its Length, so the spawn event must come first.
    /// </summary>
    private Bit.eColor[] bitOrder;

    public void Hide()
    {
        // The IsShown guards keep repeated calls from restarting the slide tweens.
        if (!IsShown) return;
        IsShown = false;

        for (var i = 0; i < bits.Length; i++)
        {
            var bit = bits[i].transform;
            var position = bit.localPosition;
            position.y = transitionOffset;

            // Killing existing tweens stops an unfinished Show tween from competing with this one.
            Go.killAllTweensWithTarget(bit);
            Go.to(bit, transitionDuration, new GoTweenConfig().localPosition(position).setEaseType(GoEaseType.BackIn));
        }
    }

    public void Show()
    {
        if (IsShown) return;
        IsShown = true;

        // Each slot's slide is delayed by i × 0.125 s, so slot 3 starts 0.375 s after slot 0.
        for (int i = 0, n = Mathf.Min(bitOrder.Length, bits.Length); i < n; i++)
        {
            var tr = bits[i].transform;
            var position = tr.localPosition;
            position.y = 0;

            Go.killAllTweensWithTarget(tr);
            Go.to(tr, transitionDuration,
                new GoTweenConfig().localPosition(position).setEaseType(GoEaseType.BackOut)
                                   .setDelay(i * transitionTimeOffset)
            );
        }
    }

    private void ParticleParty()
    {
        for (int i = 0, n = Mathf.Min(bitOrder.Length, bits.Length); i < n; i++)
        {
            var color = bitOrder[i];
            var bit = bits[i].transform;

            // Passing a null parent with instantiateInWorldSpace true creates the clone at the
            // scene root, placed at the slot's world position.
            var clone = Instantiate(particleEffect, null, true);
            clone.transform.position = bit.position;
            Bit.SetBitParticleSystem(clone, color);
        }
    }

    private void OnAllBitsCollected()
    {
        // Ignored while hidden.
        if (!IsShown) return;

        var ids = new int[Mathf.Min(bitOrder.Length, bits.Length)];
        for (var i = 0; i < ids.Length; i++)
            ids[i] = i;

        // ids holds each slot index once. After Shuffle, the slots pulse in the order ids holds,
        // each 0.25 s after the one before.
        ids.Shuffle();

        ParticleParty();

        for (var i = 0; i < ids.Length; i++)
        {
            var bit = bits[ids[i]].transform;

            Go.to(bit, successDuration,
                new GoTweenConfig().scale(successSize).setEaseType(GoEaseType.BackOut).setDelay(i * successTimeOffset)
                                   .onComplete(tween =>
                                   {
                                       // Runs once for every slot that finishes growing, and each
                                       // run spawns an effect at every slot. With 4 slots that
                                       // makes 5 runs, counting the one above, and 20 clones.
                                       ParticleParty();
                                       Go.to(bit, successDuration, new GoTweenConfig().scale(1).setEaseType(GoEaseType.BackOut).setDelay(scaleDelay));
                                   })
            );
        }

        // Example: with 4 slots, Hide runs after 0.25 × 4 + 0.25 = 1.25 s.
        Timer.In(successDuration * ids.Length + successDuration, Hide);
    }

    private void OnBitsSpawned(Bit[] bitsSpawned)
    {
        bitOrder = new Bit.eColor[bitsSpawned.Length];
        for (var i = 0; i < bitsSpawned.Length; i++)
            bitOrder[i] = bitsSpawned[i].Color;

        for (var i = 0; i < bits.Length; i++)
        {
            // Slots past the spawned count are disabled, so a level with fewer bits shows fewer
            // slots.
            bits[i].gameObject.SetActive(i < bitOrder.Length);
            if (i < bitOrder.Length)
                Bit.SetBitSprite(bits[i], bitOrder[i]);
        }

        Show();
    }

    private void OnBitCollected(Bit bit)
    {
        for (int i = 0, n = Mathf.Min(bitOrder.Length, bits.Length); i < n; i++)
        {
            // Only the first slot with a matching colour is updated before the loop breaks, so
            // each collected bit is recorded at most once.
            if (bitOrder[i] != bit.Color) continue;

            var color = bitOrder[i];
            var tr = bits[i].transform;

            Bit.SetBitSprite(bits[i], color, false);

            var clone = Instantiate(particleEffect, null, true);
            clone.transform.position = tr.position;
            Bit.SetBitParticleSystem(clone, color);

            Go.to(tr, scaleDuration, new GoTweenConfig().scale(scaleSize).setEaseType(GoEaseType.BackOut).onComplete(tween =>
            {
                Go.to(tr, scaleDuration, new GoTweenConfig().scale(1).setEaseType(GoEaseType.BackOut).setDelay(scaleDelay));
            }));

            // The colour is stored as its int value in the session stats.
            GameManager.Instance.sessionStats.bitColoursCollected.Add((int)color);

            break;
        }
    }

    private void Awake()
    {
        // Parking every slot at y = 8 and inactive means the first Show slides the slots down from
        // there.
        for (int i = 0; i < bits.Length; i++)
        {
            var tr = bits[i].transform;
            var position = tr.localPosition;
            position.y = transitionOffset;
            tr.localPosition = position;
            tr.gameObject.SetActive(false);
        }

        Bit.OnBitCollected += OnBitCollected;
        LevelController.OnBitsSpawned += OnBitsSpawned;
        LevelController.OnAllBitsCollected += OnAllBitsCollected;
        LevelController.OnLevelDespawning += Hide;
    }

    private void OnDestroy()
    {
        // Stops any slot tweens still running once this object is destroyed.
        for (var i = 0; i < bits.Length; i++)
            Go.killAllTweensWithTarget(bits[i].transform);

        Bit.OnBitCollected -= OnBitCollected;
        LevelController.OnBitsSpawned -= OnBitsSpawned;
        LevelController.OnAllBitsCollected -= OnAllBitsCollected;
        LevelController.OnLevelDespawning -= Hide;
    }
}
