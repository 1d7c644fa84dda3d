/*
 * Exposes a public method that plays the assigned tk2d sprite animator.
 */
using UnityEngine;

public class tk2dAnimatorPlayer : MonoBehaviour 
{
	[SerializeField]
	private tk2dSpriteAnimator animator;
	public void PlayAnimation()
	{
		animator.Play();
	}
}
