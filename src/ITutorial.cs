/*
 * Base for looping tutorial clips: Awake renders the serialized camera into a new 256x256 texture
 * exposed as RenderTarget, enabling starts the subclass's ShowTutorial coroutine, and disabling
 * stops it and calls ResetTutorial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class ITutorial : MonoBehaviour {
	[SerializeField] private string message;
	[SerializeField] private Transform ui;
	[SerializeField] private Camera camera;

	public string Message { get { return message; } }
	public RenderTexture RenderTarget { get; private set; }

	public Transform UI { get { return ui; } }

	private void Awake() {
		// Awake runs before the first OnEnable, so the texture exists before ShowTutorial starts.
		RenderTarget = new RenderTexture (256, 256, 24, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default);
		camera.targetTexture = RenderTarget;
	}

	private void OnDestroy() {
		if(RenderTarget != null) {
			RenderTarget.Release ();
			Destroy (RenderTarget);
			RenderTarget = null;
			camera.targetTexture = null;
		}
	}

	private void OnDisable() {
		StopAllCoroutines ();
		ResetTutorial ();
	}

	void OnEnable() {
		StartCoroutine (ShowTutorial ());
	}

	protected abstract IEnumerator ShowTutorial();

	protected abstract void ResetTutorial();
}
