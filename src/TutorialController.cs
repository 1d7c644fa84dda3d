/*
 * Runs the tutorial sequence while enabled: RunTutorials loads five tutorial prefabs in order,
 * slides each in on its own panel, slides the previous one out, and waits for a panel click before
 * the next. After the last, or on the back button, CloseTutorial returns the menu and deactivates
 * the object, and OnDisable destroys any remaining instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialController : MonoBehaviour, IBackButtonHandler {
	private List<ITutorial> instances = new List<ITutorial>();

	private IEnumerator RunTutorials() {
		yield return null;
		string[] tutorials = new string[] {
			"Tutorials/TutorialMove",
			"Tutorials/TutorialTurn",
			"Tutorials/TutorialReverse",
			"Tutorials/TutorialBits",
			"Tutorials/TutorialPowerups"
		};

		var moveNext = false;
		ITutorial previous = null;
		var tutorialPanel = Resources.Load<TutorialPanel>("Tutorials/TutorialPanel");
		// Shared by every panel; a click only sets the flag the loop polls each frame.
		Action onButtonPressed = () => {
			moveNext = true;
		};
		for (int i = 0; i < tutorials.Length; i++) {
			var tutorial = Instantiate<ITutorial>(Resources.Load<ITutorial>(tutorials[i]));
			var panel = Instantiate<TutorialPanel>(tutorialPanel, tutorial.UI, false);
			// Flags the fifth panel as last, so it gets the close icon.
			panel.SetTutorial(tutorial, i == tutorials.Length - 1);
			panel.OnClick += onButtonPressed;
			tutorial.UI.position = new Vector3(55.0f, 1.5f, -8.5f);
			Go.to(tutorial.UI, 0.5f, new GoTweenConfig().position(new Vector3(0.0f, 1.5f, -8.5f), false).setEaseType(GoEaseType.QuadInOut));
			if(previous !=  null) {
				// Copied because previous is reassigned below and the closure would otherwise see
				// the new tutorial.
				var cached = previous;
				Go.to(previous.UI, 0.5f, new GoTweenConfig().position(new Vector3(-55.0f, 1.5f, -8.5f), false).setEaseType(GoEaseType.QuadInOut))
					.setOnCompleteHandler((tween) => {
						instances.Remove(cached);
						Destroy(cached.gameObject);
					});
			}
			instances.Add(tutorial);
			previous = tutorial;
			while(moveNext == false) {
				yield return null;
			}
			moveNext = false;
		}

		CloseTutorial();
	}

	[ContextMenu("Close")]
	void CloseTutorial() {
		// Starts arcade play only when the menu is in the Tutorial state.
		if (MenuManager.Instance.MenuState == MenuManager.MenuStateEnum.Tutorial) {
			MenuManager.Instance.MenuState = MenuManager.MenuStateEnum.PreGame_Display;
			GameManager.Instance.PlayArcade ();
		}
		gameObject.SetActive(false);
		MenuManager.Instance.PopUpActivated = false;

		UserDetails.Instance.ShownTutorial();
		UnityEngine.Analytics.Analytics.CustomEvent("Tutorial_Viewed");
	}

	public bool OnBackButton() {
		CloseTutorial();
		return true;
	}

	private void OnDisable() {
		BackButtonController.RemoveHandler(this);
		StopAllCoroutines();
		foreach(var instance in instances) {
			Destroy(instance.gameObject);
		}
		instances.Clear();
		Resources.UnloadUnusedAssets();
	}

	void OnEnable() {
		BackButtonController.AddHandler(this);
		StartCoroutine(RunTutorials());
	}
}
