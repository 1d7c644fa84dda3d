/*
 * On enable, rotates the object by the Euler angles and places it distance units behind the lookAt
 * point.
 */
using UnityEngine;

public class CameraView : MonoBehaviour 
{
	[SerializeField]
	private Vector3 lookAt;

	[SerializeField]
	private float distance;

	[SerializeField]
	private Vector3 angle;

	private void OnEnable()
	{
		transform.rotation = Quaternion.Euler(angle);
		transform.position = lookAt - transform.forward * distance;
	}
}
