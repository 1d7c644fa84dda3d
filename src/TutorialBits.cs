/*
 * Loops a collection demo: the character walks a square of four 1.5s legs, and at fixed times each
 * of the eight objects in bits is hidden while the matching uiBits icon drops its _Grey sprite
 * suffix. ResetTutorial returns the character to the start corner and restores every object and
 * grey icon, and it runs at the top of each loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialBits : ITutorial {
	[SerializeField] private Transform character;

	[SerializeField] private GameObject[] bits;
	[SerializeField] private tk2dSprite[] uiBits;

	protected override IEnumerator ShowTutorial () {
		// Looked up once per coroutine start and reused by every loop.
		var animator = character.GetComponentInChildren<tk2dSpriteAnimator>();
		while (true) {
			ResetTutorial ();
			// Each leg's waits add up to its 1.5s tween, e.g. 0.75 + 0.375 + 0.375 here, so every
			// tween starts as the last ends.
			Go.to (character, 1.5f, new GoTweenConfig().localPosition(new Vector3(1.5f, 0.0f, -1.5f), false));
			yield return new WaitForSeconds (0.75f);
			bits[0].SetActive (false);
			uiBits [0].SetSprite(uiBits[0].CurrentSprite.name.Replace("_Grey", string.Empty));
			yield return new WaitForSeconds (0.375f);
			bits[1].SetActive (false);
			uiBits [1].SetSprite(uiBits[1].CurrentSprite.name.Replace("_Grey", string.Empty));
			yield return new WaitForSeconds (0.375f);
			// Negative x scale mirrors the sprite for this leg; ResetTutorial restores positive
			// scale.
			animator.Sprite.scale = new Vector3 (-3.0f, 3.0f, 3.0f);
			animator.Play ("FrontMove");

			Go.to (character, 1.5f, new GoTweenConfig().localPosition(new Vector3(-1.5f, 0.0f, -1.5f), false));
			yield return new WaitForSeconds (0.375f);
			bits[2].SetActive (false);
			uiBits [2].SetSprite(uiBits[2].CurrentSprite.name.Replace("_Grey", string.Empty));
			yield return new WaitForSeconds (0.375f);
			bits[3].SetActive (false);
			uiBits [3].SetSprite(uiBits[3].CurrentSprite.name.Replace("_Grey", string.Empty));
			yield return new WaitForSeconds (0.75f);
			animator.Sprite.scale = new Vector3 (-3.0f, 3.0f, 3.0f);
			animator.Play ("BackMove");

			Go.to (character, 1.5f, new GoTweenConfig().localPosition(new Vector3(-1.5f, 0.0f, 1.5f), false));
			yield return new WaitForSeconds (0.375f);
			bits[4].SetActive (false);
			uiBits [4].SetSprite(uiBits[4].CurrentSprite.name.Replace("_Grey", string.Empty));
			yield return new WaitForSeconds (0.375f);
			bits[5].SetActive (false);
			uiBits [5].SetSprite(uiBits[5].CurrentSprite.name.Replace("_Grey", string.Empty));
			yield return new WaitForSeconds (0.375f);
			bits[6].SetActive (false);
			uiBits [6].SetSprite(uiBits[6].CurrentSprite.name.Replace("_Grey", string.Empty));
			yield return new WaitForSeconds (0.375f);
			animator.Sprite.scale = new Vector3 (3.0f, 3.0f, 3.0f);
			animator.Play ("BackMove");
		
			Go.to (character, 1.5f, new GoTweenConfig().localPosition(new Vector3(1.5f, 0.0f, 1.5f), false));
			yield return new WaitForSeconds (0.375f);
			bits[7].SetActive (false);
			uiBits [7].SetSprite(uiBits[7].CurrentSprite.name.Replace("_Grey", string.Empty));
			yield return new WaitForSeconds (1.125f);
		}
	}

	protected override void ResetTutorial () {
		character.localPosition = new Vector3 (1.5f, 0.0f, 1.5f);
		var animator = character.GetComponentInChildren<tk2dSpriteAnimator>();
		animator.Sprite.scale = new Vector3 (3.0f, 3.0f, 3.0f);
		animator.Play ("FrontMove");
		for(int i = 0; i < bits.Length; i++) {
			bits[i].SetActive (true);
			// Strips any suffix before adding one, so repeated resets leave exactly one _Grey;
			// uiBits must be at least as long as bits, and the loop needs eight of each.
			uiBits[i].SetSprite(uiBits[i].CurrentSprite.name.Replace("_Grey", string.Empty) + "_Grey");
		}
	}
}
