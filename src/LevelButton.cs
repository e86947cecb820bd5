/*
 * Sets up one level-select button from the save at startup. It tints the button with its world's
 * colour and labels it with its number inside that world. It fills the medal icons and level
 * sprite from the stored level record, and makes the button start the level through the shared
 * loading screen.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class LevelButton : MonoBehaviour
{
	public int level;

	public Outline outline;
	public Text text;
	public Image completed;
	public Image score;
	public Image time;
	public Image availableStateImage;
	public Image otherStatesImage;
	public Image giftImage;
	public Sprite emptyMedalSprite;
	public Sprite medalSprite;
	public Sprite emptyLevelSprite;
	public Color[] levelColors;
	public Sprite[] completeLevelSprites;

	private Button button;

	private void Start()
	{
		// Level numbers are 1-based. (level - 1) / LEVEL_COUNT_PER_WORLD gives the 0-based world
		// index into levelColors, and subtracting that many full worlds gives the label; so with N
		// levels per world, level N+1 is world index 1, labelled "1.".
		outline.effectColor = levelColors[(level - 1) / Save.LEVEL_COUNT_PER_WORLD];
		text.text = (level - ((level - 1) / Save.LEVEL_COUNT_PER_WORLD * Save.LEVEL_COUNT_PER_WORLD)).ToString(CultureInfo.InvariantCulture) + ".";
		availableStateImage.gameObject.SetActive(false);
		otherStatesImage.gameObject.SetActive(true);
		button = GetComponent<Button>();
		button.interactable = true;

		LevelData levelData = Save.instance.GetLevel(level);

		// No record means the level was never completed: all medals are empty, and the button is
		// either shown as playable or locked and non-interactive.
		if (levelData == null)
		{
			SetMedalSprite(completed, true);
			SetMedalSprite(score, true);
			SetMedalSprite(time, true);

			if (Save.instance.IsLevelAvailable(level))
			{
				availableStateImage.gameObject.SetActive(true);
				otherStatesImage.gameObject.SetActive(false);
			}
			else
			{
				button.interactable = false;

				SetLevelSprite(0);
			}
		}
		else
		{
			SetMedalSprite(completed, false);
			SetMedalSprite(score, !levelData.hasScoreMedal);
			SetMedalSprite(time, !levelData.hasTimeMedal);

			// medalCount indexes completeLevelSprites from 1, so the array needs one sprite for
			// each possible non-zero count.
			SetLevelSprite(levelData.medalCount);
		}

		otherStatesImage.SetNativeSize();

		button.onClick.AddListener(StartLevel);
	}

	private void StartLevel()
	{
		// Load returns false while another load is running, so the sound plays only for an
		// accepted request.
		if (LoadingScreen.instance.Load("level" + level))
		{
			// Sound
			FMODUtils.Play(Sounds.uiBtnLevel, false, transform);
		}
	}

	private void SetMedalSprite(Image img, bool empty)
	{
		if (empty)
		{
			img.sprite = emptyMedalSprite;
			img.color = levelColors[(level - 1) / Save.LEVEL_COUNT_PER_WORLD];
		}
		else
		{
			img.sprite = medalSprite;
			img.color = Color.white;
		}
	}

	private void SetLevelSprite(int medalCount)
	{
		giftImage.gameObject.SetActive(false);

		if (medalCount == 0)
		{
			otherStatesImage.sprite = emptyLevelSprite;
			otherStatesImage.color = levelColors[(level - 1) / Save.LEVEL_COUNT_PER_WORLD];

			// The last level of each world shows a gift in the world colour while it has no
			// medals.
			if (level % Save.LEVEL_COUNT_PER_WORLD == 0)
			{
				giftImage.gameObject.SetActive(true);
				giftImage.color = levelColors[(level - 1) / Save.LEVEL_COUNT_PER_WORLD];
			}
		}
		else
		{
			otherStatesImage.sprite = completeLevelSprites[medalCount - 1];
			otherStatesImage.color = Color.white;
		}
	}
}
