using DarkTonic.MasterAudio;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Slides puzzle pieces into their end slots one by one, then sends the whole group off screen once
/// enough pieces are placed.
/// </summary>
public class PuzzleAnimation : MonoBehaviour
{
    [SerializeField]
    AudioSource audiosource;

    bool shownAd;

    [SerializeField]
    List<Transform> PuzzlePieces = new List<Transform>();

    [SerializeField]
    List<Transform> PuzzlePiecesEnd = new List<Transform>();

    [SerializeField]
    List<Vector3> StartPositions = new List<Vector3>();

    [SerializeField]
    List<int> activepieces = new List<int>() { 0, 1, 2, 3 };

    void Awake()
    {
        for(int i = 0; i < PuzzlePieces.Count; i++)
        {
            // StartPositions is serialized, so entries set in the inspector come before the
            // captured ones and indices can shift.
            StartPositions.Add(PuzzlePieces[i].localPosition);
        }
        transform.localPosition = new Vector3(1, -1, 0);
        // Disabled until needed; enabling resets the pieces through OnEnable.
        enabled = false;
        shownAd = false;
    }

    void OnEnable()
    {
        shownAd = false;
        for(int i = 0; i < PuzzlePieces.Count; i++)
        {
            PuzzlePieces[i].localPosition = StartPositions[i];
        }
        transform.localPosition = new Vector3(1, -1, 0);
    }

    public void SetPiecesActive(List<int> active)
    {
        for(int i = 0; i < active.Count; i++)
        {
            // Indices in active must be valid for both piece lists; pieces are staggered 0.1
            // seconds apart.
            Go.to(PuzzlePieces[active[i]], .2f, new GoTweenConfig().localPosition(PuzzlePiecesEnd[active[i]].localPosition).setEaseType(GoEaseType.SineIn).setDelay(i * .1f).onComplete(EndTween));
        }
        // With 8 pieces the group leaves after 8 * 0.25 = 2 seconds, once the last 0.2 second
        // slide started at 0.7 has finished.
        if(active.Count >= 8)
        {
            Timer.In(active.Count * .25f, TweenOffScreen);
        }
    }

    public void EndTween(AbstractGoTween tween)
    {
	    if(UserDetails.AudioOn)
		    audiosource.Play();
        ScreenShake.Shake(.25f,.1f);
    }

    public void TweenOffScreen()
    {
        // shownAd makes repeated calls do nothing until OnEnable clears it.
        if(!shownAd)
        {
            shownAd = true;
            Go.to(transform, .3f, new GoTweenConfig().localPosition(new Vector3(20, -1, 0)).setEaseType(GoEaseType.SineIn));
            // Disabling leaves the finished puzzle whole while it slides away (see OnDisable); the
            // next enable puts the pieces back to their start positions.
            enabled = false;
        }
    }

    void OnDisable()
    {
        // The slide off screen disables this as it starts; the pieces stay put until OnEnable.
        if(shownAd)
            return;
        // Snaps the group back so the next showing starts from the same layout.
        transform.localPosition = new Vector3(1, -1, 0);
        shownAd = false;
        for(int i = 0; i < PuzzlePieces.Count; i++)
        {
            PuzzlePieces[i].localPosition = StartPositions[i];
        }
    }
}
