/*
 * Shows ObjectToHide every frame unless the current session is a bonus level.
 */
using UnityEngine;

public class HideOnBonus : MonoBehaviour
{
    public GameObject ObjectToHide;

    private void Update()
    {
        if (GameManager.Instance.sessionStats.isBonusLevel)
            ObjectToHide.SetActive(false);
        else
            ObjectToHide.SetActive(true);
    }
}
