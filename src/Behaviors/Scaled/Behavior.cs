/*
 * Builds time-varying values as delegates sampled on each call. Time reads the scaled game clock
 * when the property is read and yields the seconds elapsed since then. Timer clamps that at a
 * limit, Timer01 maps it onto 0..1, and the Lerp overloads feed that fraction into interpolation.
 * Select and Combine compose behaviors lazily, so nothing is evaluated until the result is
 * invoked.
 */
using UnityEngine;

namespace Behaviors.Scaled {

   public static class BehaviorExtensions {
      public static Behavior<TResult> Select<TSource, TResult>(this Behavior<TSource> source, System.Func<TSource, TResult> selector) {
         return () => selector(source());
      }
   }

   public static class Behavior {
      /// <summary>
      /// Each read of this property starts a new clock, so two reads give behaviors with different
      /// origins.
      /// </summary>
      public static Behavior<float> Time { get { float initialTime = UnityEngine.Time.time; return () => UnityEngine.Time.time - initialTime; } }

      public static Behavior<T> Constant<T>(T value) { return () => value; }

      public static Behavior<TResult> Combine<T1, T2, TResult>(Behavior<T1> b1, Behavior<T2> b2, System.Func<T1, T2, TResult> combiner) { return () => combiner(b1(), b2()); }

      public static Behavior<float> Timer(float seconds) { return Time.Select(t => Mathf.Min(t, seconds)); }

      /// <summary>
      /// A zero duration would divide by zero, so it yields 1 at once; with seconds 2, elapsed 1
      /// gives 0.5 and elapsed 5 gives 1.
      /// </summary>
      public static Behavior<float> Timer01(float seconds) { return (seconds == 0) ? Constant(1f) : Timer(seconds).Select(t => t / seconds); }

      public static Behavior<float> Lerp(float from, float to, float time) { return Timer01(time).Select(t => Mathf.Lerp(from, to, t)); }

      public static Behavior<Vector2> Lerp(Vector2 from, Vector2 to, float time) { return Timer01(time).Select(t => Vector2.Lerp(from, to, t)); }

      public static Behavior<Vector3> Lerp(Vector3 from, Vector3 to, float time) { return Timer01(time).Select(t => Vector3.Lerp(from, to, t)); }
   }
}
