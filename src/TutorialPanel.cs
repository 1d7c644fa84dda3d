/*
 * Card for one tutorial: SetTutorial shows its message, the close or next icon, and its render
 * texture; Click raises OnClick.
 */
using System;
using UnityEngine;

public class TutorialPanel : MonoBehaviour {
	[SerializeField] private tk2dTextMesh message;
	[SerializeField] private MeshRenderer renderPlane;
	[SerializeField] private tk2dSprite buttonIcon;

	public event Action OnClick;

	public void Click() {
		if (OnClick != null) {
			OnClick.Invoke();
		}
	}

	public void SetTutorial(ITutorial tutorial, bool isLast) {
		message.text = tutorial.Message;
		buttonIcon.SetSprite(isLast ? "Close_Icon" : "NextMap_Icon");
		// A property block swaps the texture without creating a material instance.
		var block = new MaterialPropertyBlock();
		block.SetTexture("_MainTex", tutorial.RenderTarget);
		renderPlane.SetPropertyBlock(block);
	}
}
