// Unity UI stand-in: the widgets' values, nothing drawn.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    /// <summary>
    /// Has no onClick event, unlike Unity's Button.
    /// </summary>
    public class Button : Behaviour
    {
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }
}
