/*
 * Every frame, including in edit mode, this scales the transform in x and y between min and max
 * according to how much narrower than 9:12 the screen is.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraScaler : MonoBehaviour
{
    [SerializeField] private float min;
    [SerializeField] private float max;
    [SerializeField] private float distance;

    private void Update()
    {
        var ratioA = 9f / 12;
        var ratioB = (float) Screen.width / Screen.height;
        // Example: a 0.5625 ratio screen with distance 0.25 gives (0.75 − 0.5625) / 0.25 = 0.75.
        var scale = Mathf.Clamp(ratioA - ratioB, 0, distance) / distance;
        scale = Mathf.Lerp(min, max, scale);
        transform.localScale = new Vector3(scale, scale, 1);
    }
}
