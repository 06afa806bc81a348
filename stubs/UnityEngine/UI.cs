// Stands in for Unity's UnityEngine.UI: the controls hold their state; the host's frame runner
// (Frames) presses buttons and drags sliders and scroll bars as Unity's event system does.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class Text : Graphic
	{
		public string text = string.Empty;
		public int fontSize = 14;
		public TextAnchor alignment;

		// characters taken as half as wide as the font is high
		public float preferredWidth { get { return (text ?? string.Empty).Length * fontSize * 0.5f; } }
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;

		public Image image { get { return GetComponent<Image>(); } }

		public bool IsInteractable() { return interactable; }
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }

		[NonSerialized] public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Slider : Selectable
	{
		public float minValue = 0f;
		public float maxValue = 1f;
		public RectTransform handleRect;
		float sliderValue;

		public float value
		{
			get { return sliderValue; }
			set { sliderValue = Mathf.Clamp(value, minValue, maxValue); }
		}
	}

	public class Scrollbar : Selectable
	{
		public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

		public Direction direction = Direction.BottomToTop;
		public float size = 0.2f;
		float barValue;

		public float value
		{
			get { return barValue; }
			set { barValue = Mathf.Clamp01(value); }
		}
	}

	public class InputField : Selectable
	{
		public class SubmitEvent : UnityEvent<string> { }

		public string text = string.Empty;
		[NonSerialized] public SubmitEvent onEndEdit = new SubmitEvent();

		public void ActivateInputField() { }
	}

	/// <summary>
	/// Stacks the active children of its object from the top, each as high as its own size.
	/// </summary>
	public class VerticalLayoutGroup : MonoBehaviour
	{
		public float spacing;
	}
}
