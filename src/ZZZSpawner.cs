using UnityEngine;
using System.Collections;

/// <summary>
/// Spawns a ZObject copy at this position every 2.75 real seconds while Spawn is true.
/// </summary>
public class ZZZSpawner : MonoBehaviour {

	public GameObject ZObject;

	private bool Spawn = true;

	private void OnEnable ()
	{
		StartCoroutine (SpawnZ());
	}

	public void ActivateSpawner()
	{
		// Avoids a second coroutine while one is running; a loop that DeActivateSpawner has not yet
		// ended at its next check is stopped first.
		if(!Spawn)
		{
			StopAllCoroutines ();
			StartCoroutine (SpawnZ ());
		}
	}

	public void DeActivateSpawner()
	{
		Spawn = false;
	}

	public IEnumerator SpawnZ()
	{
		Spawn = true;

		while (Spawn)
		{

			// Realtime wait, so spawning continues while Time.timeScale is 0.
			yield return new WaitForSecondsRealtime(2.75f);

			Instantiate (ZObject, transform.position, Quaternion.identity);

		}

		yield return null;
	}
}
