// Stand-in for Unity's uGUI: Selectable, Button and InputField without visuals or input handling;
// the host invokes onClick and onEndEdit itself.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public virtual void OnSelect(BaseEventData eventData)
        {
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string>
        {
        }

        private string m_Text = "";

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        public string text
        {
            get
            {
                return m_Text;
            }
            set
            {
                m_Text = value ?? "";
                // The shown Text is the first one found under the field's children, searched depth
                // first, whereas Unity's InputField writes to its assigned textComponent.
                Text shown = FindText(transform);
                if (shown != null)
                {
                    shown.text = m_Text;
                }
            }
        }

        private static Text FindText(Transform parent)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                Text found = child.GetComponent<Text>();
                if (found == null)
                {
                    found = FindText(child);
                }
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
