// Stand-in for the game engine: the uGUI components (UnityEngine.UI) plus CanvasGroup, RectTransform, ICanvasRaycastFilter.
using System;
using UnityEngine.Events;

namespace UnityEngine
{
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
	}

	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Button : MonoBehaviour
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Slider : MonoBehaviour
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		/// <summary>
		/// A plain field: setting it neither clamps to a range nor raises onValueChanged, as
		/// Unity's Slider.value property does.
		/// </summary>
		public float value;
		public SliderEvent onValueChanged = new SliderEvent();
	}

	public class ToggleGroup : MonoBehaviour { }

	public class Toggle : MonoBehaviour
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public bool isOn = true;
		public ToggleGroup group;
		public ToggleEvent onValueChanged = new ToggleEvent();
	}

	public abstract class HorizontalOrVerticalLayoutGroup : MonoBehaviour
	{
		public float spacing;
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
}
