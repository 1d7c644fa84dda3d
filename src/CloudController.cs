/*
 * Drives a colour-cycling cloud material, resetting it to a near-white colour before starting any
 * burst.
 */
using UnityEngine;

public class CloudController : MonoBehaviour {
	[SerializeField]private PulseScale[] CloudScale;
	[SerializeField]private MaterialColourCycle CloudColour;
	
	public void PauseAllEffects()
	{
		CloudColour.SetColourManually(new Color(0.97f,0.97f,0.97f,1.0f));
	}

	public void MenuCycle()
	{
		PauseAllEffects();
		// Passes zero duration, a change time of two and a speed of two.
		CloudColour.ColourCycleBurst(0f,2f,2f);
	}
	public void FastColourCycle(float duration = 1f,float timeTochange = 3f,float speed = 1f)
	{
		PauseAllEffects();
		
		CloudColour.ColourCycleBurst(duration,timeTochange,speed);
	}
	public void SetColour(Color colour)
	{
		CloudColour.SetColourManually(colour);
	}
}
