/*
 * Slides up to five menu elements in from a hidden offset position and back out again, staggering
 * them a tenth of a second apart, and turns a cog to match. The first open or close calls
 * Initialize, which records each element's resting local position, moves the element by the offset
 * and records that as its hidden position, so the menu starts hidden. ToggleMenu switches between
 * OpenMenu and CloseMenu. Both ignore the call until enough unscaled time has passed since the
 * last accepted toggle, and then schedule one Timer callback per element, each tweening one fixed
 * index to its on or off position.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using System.Collections.Generic;
using Prime31;

public class OffScreenMenu : MonoBehaviour
{
    // the generic idea is a little menu-in-menu type thing, the buttons swirl in place from off screen
    private bool isOpen = false;

    /// <summary>
    /// Stagger between consecutive elements, in seconds; with five elements the last one starts 0.4
    /// seconds after the first on opening.
    /// </summary>
    private const float individualElementDelay = 0.1f;

    public GameObject SpinningCog;

    private bool initialized;

    public float menuOpenTime = 0.5f;

    /// <summary>
    /// Starts large so the very first toggle passes the cooldown check; Update keeps adding to it
    /// and an accepted toggle resets it to zero.
    /// </summary>
    private float lastOpenedTimer = 99.9f; // limit the number of times you can open/close the menu per second

    public List<Transform> menuElements = new List<Transform>();

    private List<tk2dSprite> menuElementSprites = new List<tk2dSprite>(); // we could use something more generic than sprites here

    /// <summary>
    /// These two lists run parallel to menuElements: the resting position captured before the
    /// offset is applied, and the hidden position captured after it.
    /// </summary>
    private List<Vector3> menuElementsOnPositions = new List<Vector3>();
    private List<Vector3> menuElementsOffPositions = new List<Vector3>();

    /// <summary>
    /// Applied with Transform.Translate, which by default moves along the element's own local axes,
    /// so each hidden position also depends on that element's rotation.
    /// </summary>
    public Vector3 menuOffScreenOffset = new Vector3(5, 0); // how far off screen the menu elements start

    // Use this for initialization
    void Initialize()
    {
        // Positions must be captured only once; a second pass would record the already hidden
        // positions as the resting ones.
        if(initialized)
        {
            return;
        }

        initialized = true;

        // The limit of five matches the five fixed TweenIn and TweenOut callbacks below, one per
        // index.
        if(menuElements.Count > 5)
        {
            throw new UnityException("OffScreenMenu.cs only supports 5 menu entries");
        }

        foreach(Transform element in menuElements)
        {
            menuElementSprites.Add(element.GetComponent<tk2dSprite>());
            menuElementsOnPositions.Add(element.localPosition);
            // Order matters here: the on position is read before Translate and the off position
            // after it.
            element.Translate(menuOffScreenOffset);
            menuElementsOffPositions.Add(element.localPosition);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Unscaled time keeps the cooldown running even while the game's timeScale is zero.
        lastOpenedTimer += Time.unscaledDeltaTime;
    }

    public void ToggleMenu()
    {
        if(!isOpen)
        {
            OpenMenu();
        }
        else
        {
            CloseMenu();
        }
    }

    void OpenMenu()
    {
        Initialize();

        // Cooldown example: with menuOpenTime 0.5 and five elements, a toggle is accepted only
        // once more than 0.5 + 0.5 = 1 second has passed since the previous one, by which point
        // every element's tween has finished.
        if(lastOpenedTimer > menuOpenTime + individualElementDelay * menuElements.Count)
        {
            lastOpenedTimer = 0;
            isOpen = true;

            // Element i starts after 0.1 * i seconds, so element 0 moves at once and element 4
            // after 0.4 seconds.
            for(int i = 0; i < menuElements.Count; i++)
            {
                if(i == 0)
                    Timer.In(individualElementDelay * i, TweenInElement1);
                if(i == 1)
                    Timer.In(individualElementDelay * i, TweenInElement2);
                if(i == 2)
                    Timer.In(individualElementDelay * i, TweenInElement3);
                if(i == 3)
                    Timer.In(individualElementDelay * i, TweenInElement4);
                if(i == 4)
                    Timer.In(individualElementDelay * i, TweenInElement5);
                    
            }
            // The cog turns to 180 degrees on open and back to 0 on close, each over half a
            // second.
            RotateRight();
        }

    }

    public void CloseMenu()
    {
        Initialize();

        if(lastOpenedTimer > menuOpenTime + individualElementDelay * menuElements.Count)
        {
            lastOpenedTimer = 0;
            isOpen = false;

            for(int i = 0; i < menuElements.Count; i++)
            {
                // Closing reverses the stagger: with five elements, element 0 waits 0.5 seconds
                // and element 4 only 0.1, so the last element in is the first one out.
                if(i == 0)
                    Timer.In(individualElementDelay * menuElements.Count - individualElementDelay * i, TweenOutElement1);
                if(i == 1)
                    Timer.In(individualElementDelay * menuElements.Count - individualElementDelay * i, TweenOutElement2);
                if(i == 2)
                    Timer.In(individualElementDelay * menuElements.Count - individualElementDelay * i, TweenOutElement3);
                if(i == 3)
                    Timer.In(individualElementDelay * menuElements.Count - individualElementDelay * i, TweenOutElement4);
                if(i == 4)
                    Timer.In(individualElementDelay * menuElements.Count - individualElementDelay * i, TweenOutElement5);
            }
			RotateLeft();
        }
    }

	void RotateLeft()
	{
		// Targets an absolute angle rather than adding to the current one, so repeated calls leave
		// the cog at the same rotation.
		Go.to (SpinningCog.transform, .5f, new GoTweenConfig().eulerAngles(new Vector3 (0, 0, 0)).setEaseType(GoEaseType.BackOut));
	}

	void RotateRight()
	{
		Go.to (SpinningCog.transform, .5f, new GoTweenConfig().eulerAngles(new Vector3 (0, 0, 180)).setEaseType(GoEaseType.BackOut));
	}

    void TweenInElement1()
    {
        // Each TweenIn method is the same tween with a fixed index, because the Timer callbacks
        // take no argument; BackOut easing overshoots the target slightly before settling on it.
        Go.to(menuElements[0].transform, menuOpenTime, new GoTweenConfig().localPosition(menuElementsOnPositions[0]).setEaseType(GoEaseType.BackOut));
    }

    void TweenInElement2()
    {
        Go.to(menuElements[1].transform, menuOpenTime, new GoTweenConfig().localPosition(menuElementsOnPositions[1]).setEaseType(GoEaseType.BackOut));
    }

    void TweenInElement3()
    {
        Go.to(menuElements[2].transform, menuOpenTime, new GoTweenConfig().localPosition(menuElementsOnPositions[2]).setEaseType(GoEaseType.BackOut));
    }

    void TweenInElement4()
    {
        Go.to(menuElements[3].transform, menuOpenTime, new GoTweenConfig().localPosition(menuElementsOnPositions[3]).setEaseType(GoEaseType.BackOut));
    }

    void TweenInElement5()
    {
        Go.to(menuElements[4].transform, menuOpenTime, new GoTweenConfig().localPosition(menuElementsOnPositions[4]).setEaseType(GoEaseType.BackOut));
    }

    void TweenOutElement1()
    {
        // Out tweens use the same duration and BackOut easing, so elements overshoot past the
        // hidden position before coming to rest there.
        Go.to(menuElements[0].transform, menuOpenTime, new GoTweenConfig().localPosition(menuElementsOffPositions[0]).setEaseType(GoEaseType.BackOut));
    }

    void TweenOutElement2()
    {
        Go.to(menuElements[1].transform, menuOpenTime, new GoTweenConfig().localPosition(menuElementsOffPositions[1]).setEaseType(GoEaseType.BackOut));
    }

    void TweenOutElement3()
    {
        Go.to(menuElements[2].transform, menuOpenTime, new GoTweenConfig().localPosition(menuElementsOffPositions[2]).setEaseType(GoEaseType.BackOut));
    }

    void TweenOutElement4()
    {
        Go.to(menuElements[3].transform, menuOpenTime, new GoTweenConfig().localPosition(menuElementsOffPositions[3]).setEaseType(GoEaseType.BackOut));
    }

    void TweenOutElement5()
    {
        Go.to(menuElements[4].transform, menuOpenTime, new GoTweenConfig().localPosition(menuElementsOffPositions[4]).setEaseType(GoEaseType.BackOut));
    }
}
