// Stand-in for Unity's UI (UnityEngine.UI.dll) and its RectTransform: the components the
// scripts read and write. Nothing is drawn; the host lists what is on screen.
namespace UnityEngine {
	public class RectTransform : Transform {
		public Vector2 sizeDelta = new Vector2(100, 100);
	}
}

namespace UnityEngine.UI {
	public class Graphic : Behaviour {
		public Color color = new Color(1, 1, 1);
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}
	public class Text : Graphic {
		public string text = "";
	}
	public class Image : Graphic {
		public Sprite sprite;
	}
	public class RawImage : Graphic { }

	public struct ColorBlock {
		public Color normalColor;
	}
	public class Selectable : Behaviour {
		public ColorBlock colors = new ColorBlock { normalColor = new Color(1, 1, 1) };
	}
	public class Button : Selectable { }
	public class Toggle : Selectable {
		public bool isOn;
	}
	public class Slider : Selectable {
		public float value;
	}
}
