// Stands in for Unity's UI and EventSystems: texts, images, buttons and the pointer events that the
// host delivers. Nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
    }

    public class Image : MonoBehaviour
    {
        public Color color = new Color(1f, 1f, 1f, 1f);
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    /// <summary>
    /// onClick as a scene sets it: the method named here is called on target, with argument when
    /// one is set.
    /// </summary>
    public class Button : MonoBehaviour, IPointerClickHandler
    {
        public MonoBehaviour target;
        public string method;
        public object argument;

        public void OnPointerClick(PointerEventData eventData) => Engine.Call(target, method, false, argument);
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}
