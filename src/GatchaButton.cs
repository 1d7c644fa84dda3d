/*
 * Plays the "Flashing" animation on the gacha button when the player has over 300 coins or the
 * free gacha time has passed, and "Nothing" otherwise. It refreshes on enable and on
 * MenuManager.OnCoinsBought rather than every frame.
 */
using System;
using UnityEngine;

public class GatchaButton : MonoBehaviour 
{
    private tk2dSpriteAnimator                      sprite;

	void Awake () 
    {
        sprite = GetComponent<tk2dSpriteAnimator>();
        MenuManager.OnCoinsBought += RefreshGatchaButton;
    }

    private void OnDestroy()
    {
        MenuManager.OnCoinsBought -= RefreshGatchaButton;
    }

    private void RefreshGatchaButton()
    {
        if (UserDetails.playerdetails == null)
        {
            return;
        }

        if (sprite == null)
        {
            return;
        }

        // recharge becomes true once the stored UTC time is at or before the current UTC time.
        bool recharge = (UserDetails.playerdetails.freeGatchaTime <= DateTime.UtcNow);

        if (UserDetails.playerdetails.Currency > 300 || recharge == true)
        {
            sprite.Play("Flashing");
        }
        else
        {
            sprite.Play("Nothing");
        }
    }

    private void OnEnable()
    {
        RefreshGatchaButton();
    }
}
