// Stand-in for Unity (UnityEngine.UI): graphics and controls that hold their state; nothing is drawn.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }

        public string text = "";
        public ContentType contentType;

        /// <summary>
        /// Does nothing in this stub, while Unity's ForceLabelUpdate rebuilds the displayed label
        /// from the text.
        /// </summary>
        public void ForceLabelUpdate()
        {
        }
    }

    public class Slider : Selectable
    {
        public float value;
    }
}
