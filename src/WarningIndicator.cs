/*
 * Shows the warning arrow and exclamation mark while the level timer's GameTimer is below 6 and
 * hides them otherwise. Until a LevelTimer is found, it searches the scene each frame and keeps
 * both hidden.
 */
using UnityEngine;

public class WarningIndicator : MonoBehaviour
{
 
    public Renderer IndicationArrow;     
    public Renderer ExclamationMark;
	
	public LevelTimer timer;

	public bool TutorialOnly = false;
	
	void Update()
    {
	    if (timer == null)
	    {
		    timer = FindObjectOfType<LevelTimer>();
				    
		    if (IndicationArrow != null)
		    {
			    IndicationArrow.enabled = false;
		    }
		    if (ExclamationMark != null)
		    {
			    ExclamationMark.enabled = false;
		    }
		    return;
	    }
		
		// Both show together below 6, e.g. at 5.9; at exactly 6 they are hidden.
		if (timer.GameTimer < 6)
		{
			if (ExclamationMark != null)
			{
				ExclamationMark.enabled = true;
			}
		
			if (IndicationArrow != null)
			{
				IndicationArrow.enabled = true;
			}
		} 
		else
		{
			if (IndicationArrow != null)
			{
				IndicationArrow.enabled = false;
			}
			if (ExclamationMark != null)
			{
				ExclamationMark.enabled = false;
			}
		}
    }
}
