using UnityEngine;

public class SpriteForPlatform : MonoBehaviour
{
	[SerializeField]
	private string android;
	[SerializeField]
	private string iOS;
	[SerializeField]
	private string generic;

	private void OnEnable()
	{
#if PLATFORM_ANDROID
		string s = android;
#elif PLATFORM_IOS
		string s = iOS;
#else
		string s = generic;
#endif
		tk2dSprite sprite = GetComponent<tk2dSprite>();
		if (sprite) sprite.SetSprite(s);
	}
}
