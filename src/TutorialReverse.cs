/*
 * Loops a reverse demo: the character walks from z 1.5 toward -1.5, the hand slides the opposite
 * way, then the character turns mirrored with BackMove and walks back; ResetTutorial restores the
 * start pose and FrontMove.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialReverse : ITutorial {
	[SerializeField] private Transform character;
	[SerializeField] private Transform hand;

	protected override IEnumerator ShowTutorial () {
		while (true) {
			ResetTutorial ();
			Go.to (character, 1.5f, new GoTweenConfig().localPosition(new Vector3(0.0f, 0.0f, -1.5f), false));
			yield return new WaitForSeconds (0.25f);
			Go.to (hand, 1.5f, new GoTweenConfig().localPosition(new Vector3(-1.5f, 0.0f, 1.0f), false).setEaseType(GoEaseType.QuadInOut));
			// 0.25 + 1.3 = 1.55s, so the 1.5s outbound tween has finished before the return tween
			// starts.
			yield return new WaitForSeconds (1.3f);
			var renderer = character.GetComponentInChildren<tk2dSpriteAnimator>();
			renderer.Sprite.scale = new Vector3 (-3.0f, 3.0f, 3.0f);
			renderer.Play ("BackMove");
			Go.to (character, 1.5f, new GoTweenConfig().localPosition(new Vector3(0.0f, 0.0f, 1.5f), false));
			yield return new WaitForSeconds (2.0f);
		}
	}

	protected override void ResetTutorial () {
		hand.localPosition = new Vector3 (-1.5f, 0.0f, -2.5f);
		character.localPosition = new Vector3 (0.0f, 0.0f, 1.5f);
		var renderer = character.GetComponentInChildren<tk2dSpriteAnimator>();
		renderer.Sprite.scale = new Vector3 (3.0f, 3.0f, 3.0f);
		renderer.Play ("FrontMove");
	}
}
