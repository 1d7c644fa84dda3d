/*
 * Shows one bonus-level tile in one of three states: locked, unlocked but still counting down, or
 * available. SetLevel stores the index, lock flag and UTC unlock time. It then sets the tile
 * scale, star position, material and timer, and enables the component only while the unlock time
 * is still ahead. While enabled, Update checks the clock each frame and redraws the countdown.
 * Once the time passes, it switches to the available look and disables itself.
 */
using System;
using UnityEngine;

public class OverworldBonusLevel : MonoBehaviour
{
	public static readonly Vector3 tileScaleLocked = new Vector3(1f, 0.1f, 1f);
	public static readonly Vector3 tileScaleUnlocked = new Vector3(1f, 1f, 1f);

	public static readonly Vector3 starOffsetLocked = new Vector3(-0.4f, 0.15f, -0.4f);
	public static readonly Vector3 starOffsetUnlocked = new Vector3(-0.4f, 0.6f, -0.4f);

	[SerializeField]
	private Renderer tile;
	[SerializeField]
	private tk2dTextMesh timer;
	[SerializeField]
	private Transform star;

	[Header("Materials")]
	[SerializeField]
	private Material locked;
	[SerializeField]
	private Material unlocked;

	private DateTime unlockTime;

	public bool IsAvailable { get; private set; }
	public bool IsUnlocked { get; private set; }
	public int Level { get; private set; }

	public void SetLevel(int level, bool isUnlocked, DateTime unlockTime) {
		this.Level = level;
		this.IsUnlocked = isUnlocked;
		this.unlockTime = unlockTime;

		if (IsUnlocked) {
			// DateTime.MinValue, which Overworld passes when no saved time exists, makes the level
			// available at once.
			IsAvailable = unlockTime <= DateTime.UtcNow;
			star.gameObject.SetActive(IsAvailable);
			star.localPosition = starOffsetUnlocked;
			tile.transform.parent.localScale = IsAvailable ? tileScaleUnlocked : tileScaleLocked;
			tile.material = unlocked;
			timer.gameObject.SetActive(!IsAvailable);
			base.enabled = !IsAvailable;
			
			if(!IsAvailable)
			{
				// Runs once right away so the timer text is filled before the first frame.
				Update();
			}			
		}
		else {
			base.enabled = false;
			star.gameObject.SetActive(true);
			star.localPosition = starOffsetLocked;
			tile.transform.parent.localScale = tileScaleLocked;
			tile.material = locked;
			timer.gameObject.SetActive(false);
		}
	}

	private void Update() {
		IsAvailable = unlockTime <= DateTime.UtcNow;

		if (IsAvailable) {
			this.enabled = false;
			star.gameObject.SetActive(true);
			star.localPosition = starOffsetUnlocked;
			tile.transform.parent.localScale = tileScaleUnlocked;
			timer.gameObject.SetActive(false);
			return;
		}

		TimeSpan span = unlockTime - DateTime.UtcNow;
		// Only the Hours and Minutes parts are shown, so a wait of 25h 5m reads 01:05.
		timer.text = string.Format("{0:00}:{1:00}", span.Hours, span.Minutes);
	}
}
