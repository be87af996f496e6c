using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Runs keyframes in order, each only if its flag is set. A pausing keyframe waits for Continue
/// before its delay and trigger.
/// </summary>
public class Timeline : MonoBehaviour {
  [SerializeField]
  Keyframe[] keyframes;

  bool paused;
  int keyframeI = -1;
  Coroutine routine;

  [System.Serializable]
  private struct Keyframe {
    public string comment;
    [Tooltip("Will only run if flag is set")]
    public GlobalFlags.Flag flag;
    [Tooltip("Will pause before running keyframe")]
    public bool pause;
    [Tooltip("Seconds to wait before running keyframe")]
    public float delay;
    public UnityEvent trigger;
  }

  private void Start() {
    keyframeI = 0;
    routine = StartCoroutine(RunTimeline());
  }

  IEnumerator RunTimeline() {
    int keyframeCount = keyframes.Length;
    while (keyframeI < keyframeCount) {
      Keyframe keyframe = keyframes[keyframeI];
      // An unflagged keyframe is skipped outright, along with its pause and delay.
      if (GlobalFlags.IsSet(keyframe.flag)) {
        if (keyframe.pause) {
          paused = true;
        }
        // An outside Pause takes effect only here, before the next flagged keyframe runs.
        while (paused) {
          yield return null;
        }

        if (keyframe.delay > 0) {
          yield return new WaitForSeconds(keyframe.delay);
        }

        keyframe.trigger.Invoke();
      }
      keyframeI++;
    }
  }

  public int GetCurrentIndex() {
    return keyframeI;
  }

  /// <summary>
  /// Continue after a pause
  /// </summary>
  public void Continue() {
    paused = false;
  }

  /// <summary>
  /// Pause the timeline progression
  /// </summary>
  public void Pause() {
    paused = true;
  }

  /// <summary>
  /// Goto a specific keyframe
  /// </summary>
  /// <param name="frame">The new index</param>
  public void GotoFrame(int frame) {
    // Stop the old run first so two loops never advance keyframeI together.
    StopCoroutine(routine);
    int keyFrameLength = keyframes.Length;
    // Negative frames count from the end. With 5 keyframes, -1 gives 4 and -9 clamps to 0, while
    // large positive values clamp to 4.
    if (frame < 0) {
      keyframeI = Mathf.Max(keyFrameLength + frame, 0);
    } else {
      keyframeI = Mathf.Min(frame, keyFrameLength - 1);
    }
    routine = StartCoroutine(RunTimeline());
  }

  /// <summary>
  /// Jumps ahead from the current keyframe
  /// </summary>
  /// <param name="count">Amount of frames to skip</param>
  public void SkipFrames(int count) {
    // A negative sum counts from the end: at index 1 with 5 keyframes, -3 lands on 3.
    GotoFrame(keyframeI + count);
  }

  /// <summary>
  /// Stops the timeline, can't be resumed.
  /// </summary>
  public void Stop() {
    StopCoroutine(routine);
  }
}
