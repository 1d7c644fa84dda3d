/*
 * Animates a floating text "Z" that drifts upward while swinging left and right, fades, and then
 * destroys itself. Start opens with a tween to x = 3; each leg's completion then starts the
 * opposite leg between x = -1 and x = 1. A separate 15 s colour tween ends by calling the Destroy
 * overload. Update removes the object at once when the menu leaves Menu_Main.
 */
using UnityEngine;
using System;

public class ZFloating : MonoBehaviour {

	private MenuManager Manager;

	// Use this for initialization
	void Start ()
	{
		// This needs a GameObject named "MenuManager" that has a MenuManager component; Update
		// reads it every frame.
		Manager = GameObject.Find ("MenuManager").GetComponent<MenuManager> ();
		// Each leg targets the current y plus 1, so the text rises one unit per leg.
		Go.to (transform, 1.75f, new GoTweenConfig ().localPosition (new Vector3 (3, transform.localPosition.y + 1, transform.localPosition.z)).setEaseType (GoEaseType.QuadInOut).onComplete (new Action<AbstractGoTween> (MoveLeft)));
		Go.to (GetComponent<tk2dTextMesh>(), 15f, new GoTweenConfig().colorProp ("color", new Color (1, 1, 1, 0.33f)).setEaseType (GoEaseType.QuadInOut).onComplete (new Action<AbstractGoTween> (Destroy)));
	}

	public void MoveLeft(AbstractGoTween tween)
	{
		Go.to (transform, 2f, new GoTweenConfig ().localPosition (new Vector3 (-1, transform.localPosition.y + 1, transform.localPosition.z)).setEaseType (GoEaseType.QuadInOut).onComplete (new Action<AbstractGoTween> (MoveRight)));
	}

	public void MoveRight(AbstractGoTween tween)
	{
		Go.to (transform, 2f, new GoTweenConfig ().localPosition (new Vector3 (1, transform.localPosition.y + 1, transform.localPosition.z)).setEaseType (GoEaseType.QuadInOut).onComplete (new Action<AbstractGoTween> (MoveLeft)));
	}

	/// <summary>
	/// This overload takes the tween argument and differs from Object.Destroy; killing the
	/// transform tweens first ends the MoveLeft/MoveRight chain.
	/// </summary>
	public void Destroy(AbstractGoTween tween)
	{
		Go.killAllTweensWithTarget (transform);
		Destroy (gameObject);
	}

    private void Update()
    {
        if (this.Manager.MenuState != MenuManager.MenuStateEnum.Menu_Main)
        {
            Go.killAllTweensWithTarget(transform);
            Go.killAllTweensWithTarget(GetComponent<tk2dTextMesh>());
            Destroy(gameObject);
        }
    }
}
