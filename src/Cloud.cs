/*
 * Scrolls the object left at a fixed speed and wraps it back to limits.y once it passes limits.x.
 */
using UnityEngine;
using tk2dRuntime;

public class Cloud : MonoBehaviour {

	[SerializeField]
	private float movementSpeed;

	[SerializeField]
	private Vector2 limits;
	// Update is called once per frame
	void Update () 
	{
		Vector3 movement = transform.localPosition;
		movement.x -= movementSpeed * Time.deltaTime; 
		

		if(movement.x < limits.x)
		{
			movement.x = limits.y;
		}
		
		transform.localPosition = movement;
	}
}
