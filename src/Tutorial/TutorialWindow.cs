using System;
using UnityEngine;
using UnityEngine.UI;

namespace Tutorial {
    /// <summary>
    /// The window that shows the text of the current tutorial item beside its focus target.
    /// </summary>
    public class TutorialWindow : MonoBehaviour {
        public enum Alignment {
            Center,
            Left,
            Right,
            Top,
            Bottom
        }

        [SerializeField] private Text text;
        [SerializeField] private Button continueButton;
        [Tooltip("Distance between the window and its focus target.")]
        [SerializeField] private float margin = 150f;

        private Action onContinue;

        private void Awake() {
            // The action is read at click time, so this one listener serves every Show call, and
            // after Hide a click does nothing.
            continueButton.onClick.AddListener(() => {
                if (onContinue != null) { onContinue(); }
            });
        }

        /// <summary>
        /// Shows the text beside the focus (the middle of the screen without one). The continue button only shows with an action.
        /// </summary>
        public void Show(string p_text, Transform p_focus, Alignment p_alignment, Action p_onContinue) {
            text.text = p_text;
            onContinue = p_onContinue;
            continueButton.gameObject.SetActive(p_onContinue != null);
            gameObject.SetActive(true);

            // The focus position is used without conversion, in the same space as the screen
            // centre.
            Vector3 position = p_focus ? p_focus.position : new Vector3(Screen.width / 2f, Screen.height / 2f);
            // Center adds no offset. With a margin of 150 and a focus at (400, 300), Left places
            // the window at (250, 300) and Top places it at (400, 450).
            switch (p_alignment) {
                case Alignment.Left: position.x -= margin; break;
                case Alignment.Right: position.x += margin; break;
                case Alignment.Top: position.y += margin; break;
                case Alignment.Bottom: position.y -= margin; break;
            }
            transform.position = position;
        }

        public void Hide() {
            // The action is dropped so that a click after hiding cannot advance the chain.
            onContinue = null;
            gameObject.SetActive(false);
        }
    }
}
