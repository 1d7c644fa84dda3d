/*
 * DoPulseEffect pulses the sibling ScorePulse outward at 1.3 and starts a timer. Update then waits
 * 0.85 s and pulses it back in once.
 */
using UnityEngine;

public class BonusScorePulse : MonoBehaviour 
{
    float time;
    bool DoEffect;
	void Update () 
	{
        if (DoEffect == true)
        {
            time += Time.deltaTime;
            // A second DoPulseEffect call during the wait does not restart the count, because time
            // is reset only after firing.
            if (time > 0.85f)
            {
                time = 0;
                if (GetComponent<ScorePulse>())
                {
                    GetComponent<ScorePulse>().PulseIn();
                    DoEffect = false;
                }
            }
        }
	}

    public void DoPulseEffect()
    {
        if (GetComponent<ScorePulse>())
        {
            GetComponent<ScorePulse>().PulseOut(1.3f);
            DoEffect = true;
        }
    }
}
