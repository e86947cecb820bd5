/*
 * Picks the locked or unlocked sprite for a world's image at startup: world numbers above 4 are
 * checked against the endless level, the rest against the save's world availability.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelAvailableSpriteSwitch : MonoBehaviour
{
	public Sprite availableSprite;
	public Sprite unavailableSprite;
	public int world;

	private void Start()
	{
		if (world > 4)
		{
			GetComponent<Image>().sprite = Save.instance.IsInfiniteLevelAvailable() ? availableSprite : unavailableSprite;
		}
		else
		{
			GetComponent<Image>().sprite = Save.instance.IsWorldAvailable(world) ? availableSprite : unavailableSprite;
		}
	}
}
