/*
 * Drives the world-select screen, a horizontally scrolled strip of pages, the fifth holding the
 * endless screen. Each LateUpdate turns the content position into a 0..1 scroll value and then
 * into one weight per world. Those weights fade backgrounds and fixed level panels, slide decors
 * vertically, hide unreachable worlds and record the centred world in the static startOnWorld,
 * which Start uses to reopen on the same page. The screen also cycles through four characters,
 * saving the choice only for unlocked ones, and sends the home button and Escape back to the title
 * scene.
 */
using Code.utils;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class Levels : MonoBehaviour
{
	public RectTransform decor1;
	public RectTransform decor2;
	public RectTransform decor3;
	public RectTransform decor4;
	public RectTransform decor5;
	public RectTransform content;
	public RectTransform world1;
	public RectTransform world2;
	public RectTransform world3;
	public RectTransform world4;
	public RectTransform world5;
	public Button button1;
	public Button button2;
	public Button button3;
	public Button button4;
	public Button button5;
	public Button previousKtButton;
	public Button nextKtButton;
	public Button homeButton;
	public RectTransform ktPlaceHolder;
	public RectTransform questionMark;
	public Animator pouf;
	public Image bg1;
	public Image bg2;
	public Image bg3;
	public Image bg4;
	public Image bg5;
	public GlobalAlpha fixedLevel1;
	public GlobalAlpha fixedLevel2;
	public GlobalAlpha fixedLevel3;
	public GlobalAlpha fixedLevel4;
	public GlobalAlpha fixedLevel5;
	public ScrollRectSnap scrollRectSnap;
	public Text medalText;
	public Image allMedalsSprite;
	public Image giftSprite;

	private Vector3 position;

	/// <summary>
	/// Decor positions captured in Start; SetPosition offsets from these every frame instead of
	/// accumulating.
	/// </summary>
	private Vector3 position1;

	private Vector3 position2;

	private Vector3 position3;

	private Vector3 position4;

	private Vector3 position5;

	/// <summary>
	/// Per-world weights from LateUpdate: 1 when that world is centred, 0 when it is a page or more
	/// away.
	/// </summary>
	private float ratio1;

	private float ratio2;

	private float ratio3;

	private float ratio4;

	private float ratio5;

	private int selectedKt;

	private int availableWorlds;

	[Range(0f, 1f)]
	public float tween = 0.25f;
	/// <summary>
	/// Static, so it survives scene reloads; 0 means unset, and LateUpdate keeps it equal to the
	/// centred world.
	/// </summary>
	public static int startOnWorld;

	private void Start()
	{
		Haapi.Unpause();

		position1 = decor1.transform.localPosition;
		position2 = decor2.transform.localPosition;
		position3 = decor3.transform.localPosition;
		position4 = decor4.transform.localPosition;
		position5 = decor5.transform.localPosition;

		medalText.text = Save.instance.GetMedalCount() + "/" + Save.instance.GetNextRewardMedalCount();

		if (Save.instance.GetMedalCount() == Save.TOTAL_MEDAL)
		{
			allMedalsSprite.gameObject.SetActive(true);
			giftSprite.gameObject.SetActive(false);
		}
		else
		{
			allMedalsSprite.gameObject.SetActive(false);
			giftSprite.gameObject.SetActive(true);
		}

		selectedKt = Save.instance.GetPreferredPlayer();
		availableWorlds = Save.instance.GetAvailableWorldCount();

		// The endless level counts as one more scrollable page after the unlocked worlds.
		if (Save.instance.IsInfiniteLevelAvailable())
		{
			availableWorlds++;
		}

		if (startOnWorld == 0)
		{
			startOnWorld = availableWorlds;
		}

		// The content spans one page width per reachable page, and the snapper is told the same
		// count.
		content.sizeDelta = new Vector2(availableWorlds * decor1.sizeDelta.x, content.sizeDelta.y);
		scrollRectSnap.SetScreenCount(availableWorlds);

		// Tablet resize, since ipad is too wide for the level buttons
		if (IPhoneX.isWideScreen)
		{
			foreach (LevelButton levelButton in content.GetComponentsInChildren<LevelButton>())
			{
				levelButton.transform.localScale *= 0.8f;
			}
			foreach (GridLayoutGroup grid in content.GetComponentsInChildren<GridLayoutGroup>())
			{
				grid.cellSize *= 0.8f;
			}

			InfiniteScreen infiniteScreen = world5.gameObject.GetComponentInChildren<InfiniteScreen>();
			infiniteScreen.transform.localScale *= 0.8f;
		}

		button1.onClick.AddListener(() => GoTo(1));
		button2.onClick.AddListener(() => GoTo(2));
		button3.onClick.AddListener(() => GoTo(3));
		button4.onClick.AddListener(() => GoTo(4));
		button5.onClick.AddListener(() => GoTo(5));

		previousKtButton.onClick.AddListener(PreviousKT);
		nextKtButton.onClick.AddListener(NextKT);

		homeButton.onClick.AddListener(OnHome);

		UpdateSelectedKt(false);

		// Centres page startOnWorld with x = width * (0.5 - startOnWorld), so world 1 sits at -0.5
		// widths and world 3 at -2.5.
		Vector3 pos = content.transform.localPosition;
		pos.x = decor1.sizeDelta.x * (0.5f - startOnWorld);
		content.transform.localPosition = pos;

		// Runs the layout once now so weights, alphas and visibility are right before the first
		// frame is drawn.
		LateUpdate();
	}

	private void GoTo(int world)
	{
		// Pages beyond the reachable count get the refusal sound, and the current page does
		// nothing; ScrollRectSnap takes a 0-based index.
		if (world <= availableWorlds)
		{
			if (startOnWorld != world)
			{
				scrollRectSnap.SetTargetH(world - 1);

				// Sound
				FMODUtils.Play(Sounds.uiBtnScroll);
			}
		}
		else
		{
			// Sound
			FMODUtils.Play(Sounds.uiBtnScrollNo);
		}
	}

	private void OnHome()
	{
		// Sound
		FMODUtils.Play(Sounds.uiBtnHome, false, homeButton.transform);

		LoadingScreen.instance.Load("Main");

		KPI.ScreenVisit(ScreenName.Title);
	}

	private void PreviousKT()
	{
		selectedKt--;

		// Wraps through the four character indices 0..3.
		if(selectedKt < 0)
		{
			selectedKt = 3;
		}

		UpdateSelectedKt();
	}

	private void NextKT()
	{
		selectedKt++;

		if(selectedKt == 4)
		{
			selectedKt = 0;
		}

		UpdateSelectedKt();
	}

	private void UpdateSelectedKt(bool addPouf = true)
	{
		if(addPouf == true)
		{
			FMODUtils.Play(Sounds.uiKingSelection);
		}

		// Expects one existing child in the placeholder, the previous character, which is replaced
		// by the prefab for the new index.
		Destroy(ktPlaceHolder.GetChild(0).gameObject);

		GameObject kt = Instantiate(Resources.Load("Prefabs/LevelSelect/kt" + selectedKt)) as GameObject;

		kt.transform.SetParent(ktPlaceHolder, false);

		// A locked character is shown as a black silhouette with the question mark and is not
		// saved as preferred.
		if(Save.instance.IsPlayerAvailable(selectedKt) == false)
		{
			kt.GetComponent<Image>().color = Color.black;
			questionMark.gameObject.SetActive(true);
		}
		else
		{
			Save.instance.SetPreferredPlayer(selectedKt);
			questionMark.gameObject.SetActive(false);
		}

		// Start passes false, so the first display has no sound and no pouf effect.
		pouf.gameObject.SetActive(addPouf);

		if(addPouf == true)
		{
			pouf.SetTrigger("pouf");
		}
	}

	private void Update()
	{
		// Escape, which Unity also reports for the Android back button, acts like the home button.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnHome();
		}
	}

	private void LateUpdate()
	{
		// Maps content x to 0..1 with a quarter per page: x = -0.5 width gives 0 (world 1), and
		// -2.5 widths gives (2.5 - 0.5) / 4 = 0.5 (world 3).
		float visibleScreenPosition = (-content.transform.localPosition.x - (decor1.sizeDelta.x * 0.5f)) / (4f * decor1.sizeDelta.x);

		// Triangular weights peak at 0, 0.25, 0.5, 0.75 and 1, and each falls to 0 one page away.
		// The first and last are one-sided, so overscrolling keeps them at 1. Example: position
		// 0.3 gives ratio2 0.8 and ratio3 0.2.
		ratio1 = Mathf.Clamp01(1 - ((visibleScreenPosition - 0) / 0.25f));
		ratio2 = Mathf.Clamp01(1 - (Mathf.Abs(visibleScreenPosition - 0.25f) / 0.25f));
		ratio3 = Mathf.Clamp01(1 - (Mathf.Abs(visibleScreenPosition - 0.5f) / 0.25f));
		ratio4 = Mathf.Clamp01(1 - (Mathf.Abs(visibleScreenPosition - 0.75f) / 0.25f));
		ratio5 = Mathf.Clamp01((visibleScreenPosition - 0.75f) / 0.25f);

		// The first weight above 0.5 names the centred world; if none is above 0.5, startOnWorld
		// keeps its previous value.
		if (ratio1 > 0.5f)
		{
			startOnWorld = 1;
		}
		else if (ratio2 > 0.5f)
		{
			startOnWorld = 2;
		}
		else if (ratio3 > 0.5f)
		{
			startOnWorld = 3;
		}
		else if (ratio4 > 0.5f)
		{
			startOnWorld = 4;
		}
		else if (ratio5 > 0.5f)
		{
			startOnWorld = 5;
		}

		SetPosition(decor1, ratio1, tween, position1);
		SetPosition(decor2, ratio2, tween, position2);
		SetPosition(decor3, ratio3, tween, position3);
		SetPosition(decor4, ratio4, tween, position4);
		SetPosition(decor5, ratio5, tween, position5, true);

		SetAlpha(bg1, ratio1);
		SetAlpha(bg2, ratio2);
		SetAlpha(bg3, ratio3);
		SetAlpha(bg4, ratio4);
		SetAlpha(bg5, ratio5);
		SetAlpha(fixedLevel1, ratio1);
		SetAlpha(fixedLevel2, ratio2);
		SetAlpha(fixedLevel3, ratio3);
		SetAlpha(fixedLevel4, ratio4);
		SetAlpha(fixedLevel5, ratio5);

		// These calls override the decor activation from SetPosition and keep worlds beyond
		// availableWorlds hidden whatever their weight.
		decor1.gameObject.SetActive(!Mathf.Approximately(ratio1, 0));
		world1.gameObject.SetActive(!Mathf.Approximately(ratio1, 0));

		decor2.gameObject.SetActive(availableWorlds > 1 && !Mathf.Approximately(ratio2, 0));
		world2.gameObject.SetActive(availableWorlds > 1 && !Mathf.Approximately(ratio2, 0));

		decor3.gameObject.SetActive(availableWorlds > 2 && !Mathf.Approximately(ratio3, 0));
		world3.gameObject.SetActive(availableWorlds > 2 && !Mathf.Approximately(ratio3, 0));

		decor4.gameObject.SetActive(availableWorlds > 3 && !Mathf.Approximately(ratio4, 0));
		world4.gameObject.SetActive(availableWorlds > 3 && !Mathf.Approximately(ratio4, 0));

		decor5.gameObject.SetActive(availableWorlds > 4 && !Mathf.Approximately(ratio5, 0));
		world5.gameObject.SetActive(availableWorlds > 4 && !Mathf.Approximately(ratio5, 0));
	}

	private static void SetPosition(RectTransform decor, float ratio, float tween, Vector3 basePosition, bool reverse = false)
	{
		// Turns the weight into distance from focus. A decor at weight 0.6 with tween 0.25 is
		// raised 0.4 * 0.25 = 0.1 of its height; the reverse flag, used for the last decor, lowers
		// it instead.
		ratio = 1 - ratio;

		if (Mathf.Approximately(ratio, 1))
		{
			decor.gameObject.SetActive(false);
		}
		else
		{
			decor.gameObject.SetActive(true);
			decor.transform.localPosition = (reverse) ? basePosition - Vector3.up * ratio * decor.rect.height * tween : basePosition + Vector3.up * ratio * decor.rect.height * tween;
		}
	}

	private static void SetAlpha(Image bg, float ratio)
	{
		// Alpha follows the weight directly, and the object is disabled once it is fully
		// transparent.
		bg.color = new Color(bg.color.r, bg.color.g, bg.color.b, ratio);
		bg.gameObject.SetActive(!Mathf.Approximately(ratio, 0));
	}

	private static void SetAlpha(GlobalAlpha fixedLevel, float ratio)
	{
		fixedLevel.Apply(ratio);
		fixedLevel.gameObject.SetActive(!Mathf.Approximately(ratio, 0f));
	}
}
