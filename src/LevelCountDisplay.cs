/*
 * Shows a "LEVEL n" or "BONUS n" label while a level is on screen. Show runs when a level spawns.
 * Hide runs on despawn, on round start, or on the first frame where PlayerMoved is set. The
 * handlers are added in Awake and removed in OnDestroy.
 */
using Gameplay;
using UnityEngine;

public class LevelCountDisplay : MonoBehaviour
{
    [SerializeField]
    private tk2dTextMesh text;

    public bool IsShown
    {
        get;
        private set;
    }

    public void Hide()
    {
        if (!IsShown)
        {
            return;
        }

        IsShown = false;
        gameObject.SetActive(false);
    }

    public void Show()
    {
        if (IsShown)
        {
            return;
        }

        GameManager gameManager = GameManager.Instance;
        // With no GameManager or a negative level, nothing is shown and IsShown stays false, so a
        // later Show can try again.
        if (gameManager == null || gameManager.CurrentLevel < 0)
        {
            return;
        }

        IsShown = true;

        if (gameManager.sessionStats.isBonusLevel)
        {
            // Numbers are 1-based, so CurrentLevel 0 reads "LEVEL 1".
            text.text = string.Format("BONUS {0}", gameManager.CurrentLevel + 1);
        }
        else
        {
            text.text = string.Format("LEVEL {0}", gameManager.CurrentLevel + 1);
        }

        gameObject.SetActive(true);
    }

    private void Awake()
    {
        gameObject.SetActive(false);

        LevelController.OnLevelSpawned += Show;
        LevelController.OnLevelDespawning += Hide;
        GameManager.OnRoundBegin += Hide;
    }

    private void OnDestroy()
    {
        LevelController.OnLevelSpawned -= Show;
        LevelController.OnLevelDespawning -= Hide;
        GameManager.OnRoundBegin -= Hide;
    }

    private void Update()
    {
        // Update runs only while the object is active, so this polling stops once the label is
        // hidden.
        if (UserDetails.PlayerMoved)
        {
            Hide();
        }
    }
}
