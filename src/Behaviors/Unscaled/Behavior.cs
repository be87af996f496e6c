namespace Behaviors.Unscaled {

   public static class BehaviorExtensions {
      public static Behavior<TResult> Select<TSource, TResult>(this Behavior<TSource> source, System.Func<TSource, TResult> selector) {
         return () => selector(source());
      }
   }
}
