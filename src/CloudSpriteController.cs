/*
 * Cycles all child tk2d sprites through numbered cloud sprite names (the prefix plus 1 to 4), one
 * step every cycleSpeed seconds. A coroutine runs four steps, then restarts itself if StartCycle
 * or StartContinuousCycle was called while it ran, or if bonus mode is on. cloudCycle holds the
 * running coroutine, so public calls either start one or flag a continuation. StopCycle and
 * SetToNormal cancel it, and ChangeClouds swaps the name prefix and starts a slow cycle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CloudSpriteController : MonoBehaviour {

	tk2dSprite [] clouds;
	string largeCloudString;
	string smallCloudString;
	string cloudType = "cloud";
	int cloudCounter = 1;
	bool continueCloudCycle = false;
	bool bonusLevel = false;
	bool cycling = false;
	float cycleSpeed = 1.0f;
	Coroutine cloudCycle = null;

	void Awake()
	{
		clouds = GetComponentsInChildren<tk2dSprite>();
	}

	IEnumerator CloudColourCycle()
	{
		cycling = true;
		continueCloudCycle = false;
		int spriteIterator = 0;
		
		while(cycling)
		{
			spriteIterator++;

			// cloudCounter wraps from 4 back to 1, so starting at 1 the names run cloud2, cloud3,
			// cloud4, cloud1.
			if(cloudCounter != 4)
			{
				cloudCounter++;
			}
			else
			{
				cloudCounter = 1;
			}
			
			if (spriteIterator == 4)
			{
				cycling = false;
			}

			smallCloudString = cloudType + cloudCounter.ToString ();

			// The new name is applied only after the wait, so the first change lands cycleSpeed
			// seconds after the start.
			yield return new WaitForSeconds (cycleSpeed);
			
			foreach (tk2dSprite cloud in clouds)
			{
				cloud.SetSprite(smallCloudString);
			}
		}
		
		if(continueCloudCycle || bonusLevel)
		{
			cloudCycle = StartCoroutine (CloudColourCycle ());	
		}
		else
		{
			cloudCycle = null;
		}
	}

	public void StopCycle()
	{
		if(cloudCycle!=null)
		{
			StopCoroutine (cloudCycle);
			cloudCycle = null;
		}

		// Clearing bonus mode means a later StartCycle runs only four steps.
		bonusLevel = false;
	}


	public void StartCycle(float speed)
	{
		cycleSpeed = speed;
		
		if(cloudCycle == null)
		{
			cloudCycle = StartCoroutine (CloudColourCycle ());
		}
		else
		{
			continueCloudCycle = true;
		}
	}

	public void StartContinuousCycle(float speed)
	{
		cycleSpeed = speed;
		bonusLevel = true;
		
		if(cloudCycle == null)
		{
			cloudCycle = StartCoroutine (CloudColourCycle ());
		}
		else
		{
			continueCloudCycle = true;
		}
	}

	public void SetToNormal()
	{
		StopCycle();
		
		cloudCounter = 1;	
		cycling = false;
		smallCloudString = cloudType + cloudCounter.ToString ();
		foreach (tk2dSprite cloud in clouds)
		{
			cloud.SetSprite(smallCloudString);
		}
	}

	public void StartBonusCycle()
	{
		StopCycle();
		
		bonusLevel = true;
		cycleSpeed = 1.0f;
		cloudCycle = StartCoroutine (CloudColourCycle ());
	}

	public void ChangeClouds(string newCloudType = "cloud")
	{
		if(newCloudType == string.Empty)
			newCloudType = "cloud";
		 
		cloudType = newCloudType;
		smallCloudString = cloudType + cloudCounter.ToString ();
		
		if(clouds == null)
			return;
		
		foreach(var cloud in clouds)
		{
			cloud.SetSprite(smallCloudString);
		}
		
		StartCycle(2.5f);
	}
}
