// Stand-in for the engine's UI (UnityEngine.UI) and event system (UnityEngine.EventSystems): the
// widgets keep the values the scripts set; nothing is drawn. A button is pressed by calling its handler.
using UnityEngine;

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public float fillAmount = 1;
	}

	public class RawImage : Graphic
	{
		public Texture texture;
	}

	public class Button : Behaviour { }

	public class InputField : Behaviour
	{
		public string text = "";
	}
}

namespace UnityEngine.EventSystems { }
