/*
 * Wraps a Unity InputField so that each keystroke is checked before it is accepted, and each
 * submission is cleaned and screened before it is announced. Value changes go through Type, which
 * either stores the text (uppercased if toUppercase) or raises OnTypingError and writes the last
 * accepted Text back into the field. End of edit goes through Submit, which resets, rejects, or
 * trims and then raises OnTextSubmitted. Both error events feed ShowMessage, which runs one
 * fade-out message at a time. While the field has focus, Update disables the Hotkeys and
 * CameraController found in the scene, and OnDisable turns them back on.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(InputField))]
public class FilteredInputField : MonoBehaviour {
    public float messageDuration = 3f;
    public float messageFadeTime = 1f;

    [Space]
    public bool toUppercase = true;
    public bool trimWhiteSpaces = true;

    public Text messageText;
    public Image messageGraphics;

    [Space]
    public GameObject selectionGraphics;

    public event Action OnTypingStarted = () => {};
    public event Action<string> OnTypingError = (string _) => {};
    public event Action<string> OnSubmittingError = (string a) => {};
    public event Action<string> OnTextChanged = (string _) => {};
    public event Action<string> OnTextSubmitted = (string _) => {};

    private InputField inputField;
    public InputField InputField {
        get {
            if (inputField == null) {
                inputField = GetComponent<InputField>();
            }
            return inputField;
        }
    }

    /// <summary>
    /// The scene lookup is repeated on every access until it yields a value, so a Hotkeys object
    /// created later is still picked up.
    /// </summary>
    private Maybe<Hotkeys> hotkeys = Maybe.Nothing;
    public Maybe<Hotkeys> Hotkeys {
        get {
            if (!hotkeys.HasValue) {
                hotkeys = Maybe.Try(FindObjectOfType<Hotkeys>);
            }
            return hotkeys;
        }
    }

    private Maybe<CameraController> cameraController = Maybe.Nothing;
    public Maybe<CameraController> CameraController {
        get {
            if (!cameraController.HasValue) {
                cameraController = Maybe.Try(FindObjectOfType<CameraController>);
            }
            return cameraController;
        }
    }

    private string text = string.Empty;
    public string Text {
        get { return text; }
        set {
            text = value;
            InputField.text = value;
            OnTextChanged(value);
        }
    }

    private Maybe<string> defaultText = Maybe.Nothing;
    public Maybe<string> DefaultText {
        get { return defaultText; }
        set {
            defaultText = value;
        }
    }

    private void Awake() {
        InputField.onEndEdit.AddListener(Submit);
        InputField.onValueChanged.AddListener(Type);

        OnTypingError += ShowMessage;
        OnSubmittingError += ShowMessage;
    }

    private void OnDestroy() {
        InputField.onEndEdit.RemoveListener(Submit);
        InputField.onValueChanged.RemoveListener(Type);

        OnTypingError -= ShowMessage;
        OnSubmittingError -= ShowMessage;
    }

    private void OnEnable() {
        SetMessageAlpha(0);
    }

    private void OnDisable() {
        // Without this, disabling the field while focused would leave the camera and hotkeys
        // switched off. The null checks cover components already destroyed, which Unity's
        // overloaded equality reports as null.
        Hotkeys.Do(h => { if (h != null) h.enabled = true; });
        CameraController.Do(c => { if (c != null) c.enabled = true; });
    }

    private void Update() {
        CameraController.Do(c => c.enabled = !InputField.isFocused);
        Hotkeys.Do(h => h.enabled = !InputField.isFocused);

        if (selectionGraphics != null) {
            selectionGraphics.SetActive(InputField.isFocused);
        }

        // This reads the backing field directly; Awake has already filled it through the
        // InputField getter. OnTypingStarted fires only on the frame focus goes from false to
        // true.
        if (!wasFocused && inputField.isFocused) {
            OnTypingStarted();
        }

        wasFocused = inputField.isFocused;
    }

    void ResetText() {
        Text = DefaultText.HasValue ? DefaultText.Value : string.Empty;
    }

    private void Submit(string text) {
        // All returns true for an empty string, so an empty submission also falls back to the
        // default text.
        if (text.All(char.IsWhiteSpace)) {
            ResetText();
        } else if (LocalizationUtility.ContainsProhibitedWords(text)) {
            ResetText();
            OnSubmittingError("Offensive language is prohibited");
        } else {
            Text = trimWhiteSpaces ?
                text.TrimSpaces() : text;
            OnTextSubmitted(Text);
        }
    }

    private void Type(string text) {
        FindTypingError(text).Do(
            () => {
                Text = toUppercase ? text.ToUpper() : text;
            },
            msg => {
                OnTypingError(msg);
                InputField.text = Text;
            });
    }

    private void ShowMessage(string text) {
        // Stopping first makes a new message restart the full display time instead of being faded
        // out by an older routine.
        StopAllCoroutines();
        StartCoroutine(MessageRoutine(text));
    }

    private IEnumerator MessageRoutine(string text) {
        SetMessageText(text);
        SetMessageAlpha(1f);

        yield return new WaitForSeconds(messageDuration);

        // Example with messageFadeTime 1: after 0.25 s of fading, alpha is 0.75, and after 0.5 s
        // it is 0.5.
        var timeStart = Time.unscaledTime;
        var timeElapsed = 0f;

        while (timeElapsed < messageFadeTime) {
            timeElapsed = Time.unscaledTime - timeStart;
            SetMessageAlpha(1f - timeElapsed / messageFadeTime);
            yield return null;
        }

        // The last loop step can leave alpha slightly above or below zero, so it is set to exactly
        // zero at the end.
        SetMessageAlpha(0);
    }

    private void SetMessageText(string text) {
        messageText.text = text;
    }

    /// <summary>
    /// Only alpha changes; the colours set on the text and image keep their RGB values.
    /// </summary>
    private void SetMessageAlpha(float alpha) {
        if (messageText != null) {
            messageText.color = new Color(
                messageText.color.r, messageText.color.g, messageText.color.b,
                alpha);
        }

        if (messageGraphics != null) {
            messageGraphics.color = new Color(
                messageGraphics.color.r, messageGraphics.color.g, messageGraphics.color.b,
                alpha);
        }
    }

    private float GetMessageAlpha() {
        return messageText.color.a;
    }

    public static Maybe<string> FindTypingError(string name) {
        // char.IsLetterOrDigit also accepts non-Latin letters. For example, "New York" passes, but
        // "St. Louis" fails on the period, and a tab fails because only the plain space is exempt.
        return name.Any(c => !char.IsLetterOrDigit(c) && c != ' ') ?
            Maybe.Just("Only letters and digits are allowed city names") : Maybe.Nothing;
    }

    /// <summary>
    /// Holds the focus state from the previous Update so the start of focus can be detected.
    /// </summary>
    private bool wasFocused = false;
}
