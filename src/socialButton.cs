/*
 * On Android, swaps this button's image to the Android sprite; other platforms keep the default.
 */
using UnityEngine;

using UnityEngine.UI;

public class SocialButton : MonoBehaviour
{
	public Sprite androidSprite;

	void Awake()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			GetComponent<Image>().sprite = androidSprite;
		}
	}
}
