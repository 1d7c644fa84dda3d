/*
 * Loops a turn demo: the character walks from z 2.5 to -0.5, the hand slides from x 0.5 to -2.5,
 * and at 1.55s the child named Sprite is mirrored and the character heads to x -2; ResetTutorial
 * restores the start pose.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialTurn : ITutorial {
	[SerializeField] private Transform character;
	[SerializeField] private Transform hand;

	protected override IEnumerator ShowTutorial () {
		while (true) {
			ResetTutorial ();
			Go.to (character, 1.5f, new GoTweenConfig().localPosition(new Vector3(1.0f, 0.0f, -0.5f), false));
			yield return new WaitForSeconds (0.25f);
			Go.to (hand, 1.35f, new GoTweenConfig().localPosition(new Vector3(-2.5f, 0.0f, -2.5f), false).setEaseType(GoEaseType.QuadInOut));
			yield return new WaitForSeconds (1.3f);
			// Find needs a direct child named Sprite; without one this throws.
			character.Find("Sprite").localScale = new Vector3(-1.0f, 1.0f, 1.0f);
			Go.to (character, 1.5f, new GoTweenConfig().localPosition(new Vector3(-2.0f, 0.0f, -0.5f), false));
			yield return new WaitForSeconds (2.0f);
		}
	}

	protected override void ResetTutorial () {
		hand.localPosition = new Vector3 (0.5f, 0.0f, -2.5f);
		character.localPosition = new Vector3 (1.0f, 0.0f, 2.5f);
		character.Find("Sprite").localScale = Vector3.one;
	}
}
