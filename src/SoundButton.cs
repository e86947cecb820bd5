/*
 * A button that toggles the saved mute setting for either music or sound effects, depending on
 * type. It shows the on sprite when the sound is unmuted and the off sprite when muted. Start
 * wires the click and sets the initial sprite from the saved state.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundButton : MonoBehaviour
{
	public enum ButtonType
	{
		Sfx,
		Music
	}

	public Sprite onSprite;

	public Sprite offSprite;

	public SoundButton.ButtonType type;

	private Image image;

	private Button button;

	private void Start()
	{
		this.image = base.GetComponent<Image>();
		this.button = base.GetComponent<Button>();
		this.button.onClick.AddListener(new UnityEngine.Events.UnityAction(this.Toggle));
		this.UpdateSprite();
	}

	private void Toggle()
	{
		if (this.type == SoundButton.ButtonType.Music)
		{
			Save.instance.ToggleMuteMusic();
		}
		else
		{
			Save.instance.ToggleMuteSfx();
		}
		// The sprite is re-read from the save afterwards, so it always matches the stored setting
		// rather than a local flag.
		this.UpdateSprite();
	}

	private void UpdateSprite()
	{
		if (this.type == SoundButton.ButtonType.Music)
		{
			this.image.sprite = ((!Save.instance.IsMusicMuted()) ? this.onSprite : this.offSprite);
		}
		else
		{
			this.image.sprite = ((!Save.instance.IsSfxMuted()) ? this.onSprite : this.offSprite);
		}
	}
}
