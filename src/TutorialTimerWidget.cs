/*
 * Fuse-style countdown display: Awake lays out fuseCount elements in steps from the character with
 * the fire one step past them, and Update drains CurrentTime, shows the elements for the remaining
 * fraction, tints them and moves the fire to the end.
 */
using UnityEngine;

public class TutorialTimerWidget : MonoBehaviour {

	[SerializeField] private int fuseCount;
	[SerializeField] private GameObject fuseElement;
	[SerializeField] private Transform character;
	[SerializeField] private Transform fire;
	private GameObject[] fuseInstances;

	/// <summary>
	/// Each step moves 0.25 on x and -0.001 on z, so elements don't share one depth.
	/// </summary>
	private static readonly Vector3 fuseSpacing = new Vector3 (0.25f, 0.0f, -0.001f);

	public bool Paused { get; set; }

	public float TotalTime { get; set; }
	public float CurrentTime { get; set; }

	void Awake() {
		fuseInstances = new GameObject[fuseCount];
		for(int i = 0; i < fuseInstances.Length; i++) {
			fuseInstances[i] = Instantiate<GameObject>(fuseElement, transform, false);
			fuseInstances[i].transform.localPosition = character.localPosition + (fuseSpacing * (i + 1));
		}
		if(fuseInstances.Length > 0) {
			fire.localPosition = fuseInstances[Mathf.Max(0, fuseInstances.Length-1)].transform.localPosition + fuseSpacing;
		}
	}

	void Update() {
		if(Paused == false) {
			// Unscaled time, so the countdown runs regardless of Time.timeScale; CurrentTime can
			// drop below zero, which the Clamp01 below absorbs.
			CurrentTime -= Time.unscaledDeltaTime;
		}
		var color = 
			(Paused ? Color.green :
				(CurrentTime / TotalTime < 0.2f) ? Color.red : Color.white);
		// Capped at the length, so a full timer shows every element; with 10 elements and 55% left
		// count is 5. The flame sits one step past the last lit element.
		var count = Mathf.Clamp(Mathf.FloorToInt(fuseCount * Mathf.Clamp01(CurrentTime / TotalTime)), 0, fuseInstances.Length);
		for(int i = 0; i < fuseInstances.Length; i++) {
			fuseInstances [i].SetActive (i < count);
			fuseInstances [i].GetComponent<tk2dSprite> ().color = color;
		}
		fire.localPosition = character.localPosition + (fuseSpacing * (count + 1));
	}
}
