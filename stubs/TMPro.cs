// Stand-in for TextMesh Pro's text and input field: plain text that nothing draws.
using UnityEngine;
using UnityEngine.Events;

namespace TMPro
{
    public class TextMeshProUGUI : Component
    {
        public string text = string.Empty;
    }

    public class TMP_InputField : Component
    {
        public string text = string.Empty;

        /// <summary>
        /// Raised when an edit of the field ends; the scene wires its listeners
        /// </summary>
        public UnityEvent onEndEdit = new UnityEvent();
    }
}
