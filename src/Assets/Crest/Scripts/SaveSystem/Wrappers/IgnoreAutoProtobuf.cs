using System;

/// <summary>
/// Used when the class has been explicitly made to be serialized. So instead of relying on
/// the auto-magic it uses this as a way to know the class is ready to go without manual
/// patching.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public class IgnoreAutoProtobufAttribute : System.Attribute
{
}
