/*
 * Marker attribute for classes or fields, inherited, at most one per target, carrying no data.
 */
using System;

[AttributeUsage(
  AttributeTargets.Class |
  AttributeTargets.Field,
  Inherited = true,
  AllowMultiple = false
)]
public class IgnoreSaveValidatorAttribute : Attribute {
}
