/*
 * Loops a four-part powerup demo, each part opening with ResetTutorial and a 3s walk of the
 * character from z 3 to -3. Shield blinks the character beside an enemy, Destroy hides a pickup as
 * its icon appears on the character and then shrinks the enemy away, Timer freezes a draining
 * TutorialTimerWidget, and Score hides two coins with +1 and +2 popups. ResetTutorial kills
 * looping tweens and hides every optional object so one part's state doesn't carry into the next.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialPowerups : ITutorial {
	[SerializeField] private Transform character;
	[SerializeField] private tk2dSpriteAnimator characterAnimator;
	[SerializeField] private tk2dSprite characterPowerup;
	[SerializeField] private Transform enemy;
	[SerializeField] private tk2dSpriteAnimator enemyAnimator;
	[SerializeField] private Transform powerup;

	[Header("Shield")]
	[SerializeField] private GameObject shield;
	[SerializeField] private Transform shieldHand;

	[Header("Timer")]
	[SerializeField] private TutorialTimerWidget timerWidget;
	[SerializeField] private Transform timerHand;

	[Header("Score")]
	[SerializeField] private GameObject coin1;
	[SerializeField] private GameObject coin2;
	[SerializeField] private PopUpText popupTextPerfab;

	protected override IEnumerator ShowTutorial () {
		while (true) {
			ResetTutorial ();
			Go.to (character, 3.0f, new GoTweenConfig().localPosition(new Vector3(0.0f, 0.0f, -3.0f), false).setEaseType(GoEaseType.QuadInOut));
			// Ping-pongs the sprite's alpha to 0.5 forever (-1 iterations); only the kill in
			// ResetTutorial stops it.
			Go.to (characterAnimator.Sprite, 0.4f, new GoTweenConfig().colorProp("color", new Color(1f, 1f, 1f, 0.5f), false).setEaseType(GoEaseType.QuadInOut).setIterations(-1, GoLoopType.PingPong));
			// The character's powerup icon names the active part; each part sets its own type.
			characterPowerup.gameObject.SetActive(true);
			Powerup.SetPowerupSprite(characterPowerup, Powerup.ePowerupType.Shield);
			enemy.gameObject.SetActive(true);
			enemyAnimator.Play ("FrontMove");
			shield.SetActive(true);

			shieldHand.localPosition = new Vector3 (-2.25f, 0.0f, 0.0f);
			// Same endless ping-pong for the hand between x -2.25 and -1.25.
			Go.to (shieldHand, 0.5f, new GoTweenConfig().localPosition(new Vector3(-1.25f, 0.0f, 0.0f), false).setEaseType(GoEaseType.QuadInOut).setIterations(-1, GoLoopType.PingPong));

			// Parts last 3.5, 3.0, 3.5 and 3.5 seconds, none shorter than the 3s walk.
			yield return new WaitForSeconds (3.5f);
			ResetTutorial ();
			Go.to (character, 3.0f, new GoTweenConfig().localPosition(new Vector3(0.0f, 0.0f, -3.0f), false).setEaseType(GoEaseType.QuadInOut));
			powerup.gameObject.SetActive(true);
			Powerup.SetPowerupSprite(powerup.GetComponentInChildren<tk2dSprite>(), Powerup.ePowerupType.Destroy);
			enemy.gameObject.SetActive(true);
			enemy.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
			// ResetTutorial tints the enemy; this part shows it untinted.
			enemyAnimator.Sprite.color = Color.white;
			enemyAnimator.Play ("FrontVulnerable");

			yield return new WaitForSeconds (1.0f);
			Go.to (characterAnimator.Sprite, 0.4f, new GoTweenConfig().colorProp("color", Color.red, false).setEaseType(GoEaseType.QuadInOut).setIterations(-1, GoLoopType.PingPong));
			characterAnimator.Play ("CrazyFront");
			characterPowerup.gameObject.SetActive(true);
			Powerup.SetPowerupSprite(characterPowerup, Powerup.ePowerupType.Destroy);
			// Hiding the pickup as the icon appears on the character shows it moving onto the
			// character; Timer and Score repeat this step.
			powerup.gameObject.SetActive(false);
			yield return new WaitForSeconds (0.5f);
			// Grows the enemy to 1.5 in 0.4s, then shrinks it to 0 in 0.2s and deactivates it, all
			// within the following 1.5s wait; ResetTutorial restores its scale.
			Go.to (enemy, 0.4f, 
				new GoTweenConfig().scale(1.5f, false)
				.setEaseType(GoEaseType.BackOut)
				.onComplete((tween) => {
					Go.to (enemy, 0.2f, 
						new GoTweenConfig().scale(0.0f, false)
						.setEaseType(GoEaseType.BackOut)
						.onComplete((_) => {
							enemy.gameObject.SetActive(false);
						})
					);
				})
			);
			yield return new WaitForSeconds (1.5f);

			ResetTutorial ();
			Go.to (character, 3.0f, new GoTweenConfig().localPosition(new Vector3(0.0f, 0.0f, -3.0f), false).setEaseType(GoEaseType.QuadInOut));
			powerup.gameObject.SetActive(true);
			Powerup.SetPowerupSprite(powerup.GetComponentInChildren<tk2dSprite>(), Powerup.ePowerupType.Timer);
			timerWidget.gameObject.SetActive(true);
			// Starting full at 3s, the widget drains for 1s; pausing then turns it green and
			// freezes it at about two thirds.
			timerWidget.TotalTime = timerWidget.CurrentTime = 3.0f;
			timerWidget.Paused = false;
			// Hand ping-pongs between y -1.5 and -2.0 for the whole part.
			timerHand.localPosition = new Vector3 (0.0f, -1.5f, -1.0f);
			Go.to (timerHand, 0.5f, new GoTweenConfig().localPosition(new Vector3(0.0f, -2.0f, -1.0f), false).setEaseType(GoEaseType.QuadInOut).setIterations(-1, GoLoopType.PingPong));

			yield return new WaitForSeconds (1.0f);
			characterPowerup.gameObject.SetActive(true);
			Powerup.SetPowerupSprite(characterPowerup, Powerup.ePowerupType.Timer);
			powerup.gameObject.SetActive(false);
			timerWidget.Paused = true;

			yield return new WaitForSeconds (2.5f);

			ResetTutorial ();
			Go.to (character, 3.0f, new GoTweenConfig().localPosition(new Vector3(0.0f, 0.0f, -3.0f), false).setEaseType(GoEaseType.QuadInOut));
			powerup.gameObject.SetActive(true);
			// Overrides the z of 1 that ResetTutorial set, so this pickup starts at the origin.
			powerup.transform.localPosition = Vector3.zero;
			Powerup.SetPowerupSprite(powerup.GetComponentInChildren<tk2dSprite>(), Powerup.ePowerupType.Score);
			coin1.SetActive(true);
			coin2.SetActive(true);

			yield return new WaitForSeconds (0.5f);
			coin1.SetActive(false);
			// Spawned unparented 1 unit above the coin; ResetTutorial doesn't touch these
			// instances.
			var score1 = Instantiate<PopUpText>(popupTextPerfab, null, true);
			score1.gameObject.layer = LayerMask.NameToLayer("Tutorial5");
			score1.transform.position = coin1.transform.position + new Vector3(0.0f, 1.0f, 0.0f);
			score1.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
			score1.SetText("+1");

			yield return new WaitForSeconds (1.0f);
			characterPowerup.gameObject.SetActive(true);
			Powerup.SetPowerupSprite(characterPowerup, Powerup.ePowerupType.Score);
			powerup.gameObject.SetActive(false);

			yield return new WaitForSeconds (0.4f);
			coin2.SetActive(false);
			var score2 = Instantiate<PopUpText>(popupTextPerfab, null, true);
			score2.gameObject.layer = LayerMask.NameToLayer("Tutorial5");
			score2.transform.position = coin2.transform.position + new Vector3(0.0f, 1.0f, 0.0f);
			score2.transform.localScale = new Vector3(1.8f, 1.8f, 1.8f);
			score2.SetText("+2");

			yield return new WaitForSeconds (1.6f);
		}
	}

	protected override void ResetTutorial () {
		// Killing tweens before setting values stops endless ping-pong tweens and pending
		// callbacks from overwriting the reset state.
		Go.killAllTweensWithTarget (character.transform);
		Go.killAllTweensWithTarget (characterAnimator.Sprite);
		character.localPosition = new Vector3 (0.0f, 0.0f, 3.0f);
		characterAnimator.Play ("FrontMove");
		characterAnimator.Sprite.color = Color.white;
		characterPowerup.gameObject.SetActive(false);
		Go.killAllTweensWithTarget (enemy);
		enemy.gameObject.SetActive(false);
		enemy.localScale = Vector3.one;
		enemy.localPosition = Vector3.zero;
		// Tint used by every part except Destroy, which sets white.
		enemyAnimator.Sprite.color = new Color32(255, 210, 6, 255);
		enemyAnimator.Play ("FrontMove");
		powerup.gameObject.SetActive(false);
		powerup.transform.localPosition = new Vector3(0.0f, 0.0f, 1.0f);
		Go.killAllTweensWithTarget (shieldHand);
		shield.SetActive(false);
		Go.killAllTweensWithTarget (timerHand);
		timerWidget.gameObject.SetActive(false);
		coin1.SetActive(false);
		coin2.SetActive(false);
	}
}
