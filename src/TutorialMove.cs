/*
 * Loops a swipe demo: after each reset the hand slides along z from 1 to -2, and 1.25s later the
 * character follows from 1.5 to -1.5.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialMove : ITutorial {
	[SerializeField] private Transform character;
	[SerializeField] private Transform hand;

	protected override IEnumerator ShowTutorial () {
		while (true) {
			ResetTutorial ();
			Go.to (hand, 1.5f, new GoTweenConfig().localPosition(new Vector3(-1.5f, 0.0f, -2.0f), false).setEaseType(GoEaseType.QuadInOut));
			yield return new WaitForSeconds (1.25f);
			Go.to (character, 1.5f, new GoTweenConfig().localPosition(new Vector3(0.0f, 0.0f, -1.5f), false).setEaseType(GoEaseType.QuadInOut));
			// Outlasts the 1.5s tween, holding the end pose 0.75s before the next reset.
			yield return new WaitForSeconds (2.25f);
		}
	}

	protected override void ResetTutorial () {
		hand.localPosition = new Vector3 (-1.5f, 0.0f, 1.0f);
		character.localPosition = new Vector3 (0.0f, 0.0f, 1.5f);
	}
}
