/*
 * Plays a sequence of splash items over a tinted background once the engine's built-in splash has
 * finished, then hands control to the menu. Show starts the FadeIn coroutine, and Hide stops it
 * and starts FadeOut. Both are guarded by IsShown, so a repeated call does nothing. Every fade
 * uses unscaled time, so it runs even while the game's time scale is zero. OnDisable resets all
 * alphas to clear, which gives the next Show a transparent start after FadeOut deactivates the
 * object.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class SplashScreen : MonoBehaviour
{
	/// <summary>
	/// One step of the sequence: the background tint to move to, plus an optional sprite and text
	/// that fade in, stay, then fade out; either may be left unassigned.
	/// </summary>
	[System.Serializable]
	public struct SplashItem
	{
		public Color backgroundColor;
		public tk2dSprite sprite;
		public tk2dTextMesh text;
	}

	/// <summary>
	/// Total time of each fade pair, halved into two phases, e.g. 1 s gives 0.5 s for the
	/// background tint and 0.5 s for the item fade-in.
	/// </summary>
	[SerializeField]
	private float fadeDuration;
	/// <summary>
	/// Real-time seconds each item stays fully visible between fading in and fading out.
	/// </summary>
	[SerializeField]
	private float showDuration;
	[SerializeField]
	private tk2dSprite background;
	[SerializeField]
	private SplashItem[] items;

	public bool IsShown { get; private set; }

	public void Hide()
	{
		if (!IsShown) return;
		IsShown = false;
		// Stops a running FadeIn so it cannot keep raising alphas or reach the menu hand-off while
		// fading out.
		StopAllCoroutines();
		// Coroutines cannot be started on an inactive object, so a splash that is already hidden
		// is left as it is.
		if (gameObject.activeInHierarchy) StartCoroutine(FadeOut());
	}
	
	public void Show()
	{
		if (IsShown) return;
		IsShown = true;
		StopAllCoroutines();
		gameObject.SetActive(true);
		StartCoroutine(FadeIn());
	}

	private IEnumerator FadeIn()
	{
		// Waits for the engine's built-in splash to finish before touching any colours.
		yield return new WaitUntil(() => UnityEngine.Rendering.SplashScreen.isFinished);
		
		// Items from index 1 on start transparent; item 0 keeps its authored alpha.
		for (int i = 1; i < items.Length; i++)
		{
			if (items[i].sprite)
			{
				Color color = items[i].sprite.color;
				color.a = 0f;
				items[i].sprite.color = color;
			}

			if (items[i].text)
			{
				Color color = items[i].text.color;
				color.a = 0f;
				items[i].text.color = color;
			}
		}
		
		yield return new WaitUntil(() => UnityEngine.Rendering.SplashScreen.isFinished);

		float halfDuration = fadeDuration * 0.5f;
		float elapsedTime;
		for (int i = 0; i < items.Length; i++)
		{
			elapsedTime = 0f;
			// Each frame lerps from the current colour rather than a fixed start, so the change is
			// front-loaded. On the final frame t reaches at least 1 and Lerp clamps, landing
			// exactly on the target.
			while (elapsedTime < halfDuration)
			{
				yield return null;
				elapsedTime += Time.unscaledDeltaTime;
				float t = elapsedTime / halfDuration;
				background.color = Color.Lerp(background.color, items[i].backgroundColor, t);
			}

			elapsedTime = 0f;
			while (elapsedTime < halfDuration)
			{
				yield return null;
				elapsedTime += Time.unscaledDeltaTime;
				float t = elapsedTime / halfDuration;
				Color color;
				if (items[i].sprite)
				{
					color = items[i].sprite.color;
					color.a = Mathf.Lerp(color.a, 1f, t);
					items[i].sprite.color = color;
				}
				if (items[i].text)
				{
					color = items[i].text.color;
					color.a = Mathf.Lerp(color.a, 1f, t);
					items[i].text.color = color;
				}
			}

			// The hold uses real time to match the unscaled fades.
			yield return new WaitForSecondsRealtime(showDuration);

			elapsedTime = 0f;
			while (elapsedTime < halfDuration)
			{
				yield return null;
				elapsedTime += Time.unscaledDeltaTime;
				float t = elapsedTime / halfDuration;
				Color color;
				if (items[i].sprite)
				{
					color = items[i].sprite.color;
					color.a = Mathf.Lerp(color.a, 0f, t);
					items[i].sprite.color = color;
				}
				if (items[i].text)
				{
					color = items[i].text.color;
					color.a = Mathf.Lerp(color.a, 0f, t);
					items[i].text.color = color;
				}
			}
		}

		elapsedTime = 0f;
		// After the last item, the background itself fades to clear.
		while (elapsedTime < halfDuration)
		{
			yield return null;
			elapsedTime += Time.unscaledDeltaTime;
			background.color = Color.Lerp(background.color, Color.clear, elapsedTime / halfDuration);
		}

		// Players who have not seen the tutorial go through the first-play flow; everyone else
		// lands on the main menu.
		if (!UserDetails.hasShownTutorial)
		{
			MenuManager.Instance.FirstPlayThrough();
		}
		else
		{
			MenuManager.Instance.MenuState = MenuManager.MenuStateEnum.Menu_Main;
		}
	}
	
	private IEnumerator FadeOut()
	{
		float elapsedTime = 0f;
		float halfDuration = fadeDuration * 0.5f;
		// All items fade together here rather than one by one, and then the background fades.
		while (elapsedTime < halfDuration)
		{
			yield return null;
			elapsedTime += Time.unscaledDeltaTime;
			float t = elapsedTime / halfDuration;

			for (int i = 0; i < items.Length; i++)
			{
				Color color;
				if (items[i].sprite)
				{
					color = items[i].sprite.color;
					color.a = Mathf.Lerp(color.a, 0f, t);
					items[i].sprite.color = color;
				}

				if (items[i].text)
				{
					color = items[i].text.color;
					color.a = Mathf.Lerp(color.a, 0f, t);
					items[i].text.color = color;
				}
			}
		}

		elapsedTime = 0f;
		while (elapsedTime < halfDuration)
		{
			yield return null;
			elapsedTime += Time.unscaledDeltaTime;
			float t = elapsedTime / halfDuration;
			background.color = Color.Lerp(background.color, Color.clear, elapsedTime / halfDuration);
		}
		
		// Deactivating triggers OnDisable, which zeroes every alpha.
		gameObject.SetActive(false);
	}

	private void OnDisable()
	{
		// Snaps everything to clear, which covers an interrupted fade, so a later FadeIn starts
		// from transparent.
		background.color = Color.clear;
		for (int i = 0; i < items.Length; i++)
		{
			Color color;
			if (items[i].sprite)
			{
				color = items[i].sprite.color;
				color.a = 0f;
				items[i].sprite.color = color;
			}

			if (items[i].text)
			{
				color = items[i].text.color;
				color.a = 0f;
				items[i].text.color = color;
			}
		}
	}
}
