/*
 * Keeps text anchored to its left, right or centre edge as the content width changes, by moving
 * the RectTransform. Awake records the starting position and preferred width, and each Update
 * shifts x by half the width change.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class TextAlign : MonoBehaviour
{
	public TextAlignment value;

	private RectTransform rectTransform;

	private Text text;

	private Vector2 initialPosition;

	private float initialTextWidth;

	private void Awake()
	{
		this.rectTransform = base.GetComponent<RectTransform>();
		this.text = base.GetComponentInChildren<Text>();
		this.initialPosition = this.rectTransform.anchoredPosition;
		this.initialTextWidth = this.text.preferredWidth;
	}

	private void Update()
	{
		float widthChange = this.text.preferredWidth - this.initialTextWidth;
		Vector2 position = this.initialPosition;
		// Center never moves. Right moves left by half the growth, and Left moves right. For
		// example, if the text grows 40 units wide, Right ends at initial x minus 20 and Left at
		// plus 20.
		position.x = this.initialPosition.x - widthChange * 0.5f * ((this.value != TextAlignment.Center) ? ((this.value != TextAlignment.Right) ? -1f : 1f) : 0f);
		this.rectTransform.anchoredPosition = position;
	}

	/// <summary>
	/// This shifts the base position permanently, and the next Update applies it.
	/// </summary>
	public void Offset(int offset)
	{
		this.initialPosition = new Vector2(this.initialPosition.x + offset, this.initialPosition.y);
	}
}
