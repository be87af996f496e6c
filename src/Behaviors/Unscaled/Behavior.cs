/*
 * Mirrors the scaled behaviors on the unscaled clock, so progress is not affected by
 * Time.timeScale, even when it is zero.
 */
namespace Behaviors.Unscaled {

   public static class BehaviorExtensions {
      public static Behavior<TResult> Select<TSource, TResult>(this Behavior<TSource> source, System.Func<TSource, TResult> selector) {
         return () => selector(source());
      }
   }

   public static class Behavior {
      public static Behavior<float> Time { get { float initialTime = UnityEngine.Time.unscaledTime; return () => UnityEngine.Time.unscaledTime - initialTime; } }

      /// <summary>
      /// The clamp and the division happen in one selector here; a zero duration yields 1 at once.
      /// </summary>
      static Behavior<float> Timer01(float seconds) { return (seconds == 0) ? new Behavior<float>(() => 1f) : Time.Select(t => UnityEngine.Mathf.Min(t, seconds) / seconds); }

      public static Behavior<float> Lerp(float from, float to, float time) { return Timer01(time).Select(t => UnityEngine.Mathf.Lerp(from, to, t)); }

      /// <summary>
      /// Each call moves the transform from where it is now towards the position and rotation, along the curve, arriving after time seconds.
      /// </summary>
      public static System.Action TransformLerpUpdate(UnityEngine.Transform transform, UnityEngine.Vector3 position, UnityEngine.Quaternion rotation, UnityEngine.AnimationCurve curve, float time) {
         var fromPosition = transform.position;
         var fromRotation = transform.rotation;
         // The timer starts when this method runs, not at the first call of the returned action,
         // and the start pose is captured once above. Vector3.Lerp and Quaternion.Slerp clamp
         // their factor, so curve values outside 0..1 are held at the ends.
         var progress = Timer01(time).Select(curve.Evaluate);
         return () => {
            float t = progress();
            transform.position = UnityEngine.Vector3.Lerp(fromPosition, position, t);
            transform.rotation = UnityEngine.Quaternion.Slerp(fromRotation, rotation, t);
         };
      }
   }
}
