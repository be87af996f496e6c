using System;
using System.Collections.Generic;
using System.Linq;

public static class EnumHelper
{
	/// <summary>
	/// Every value of the enum, in declaration order.
	/// </summary>
	public static IEnumerable<T> Values<T>()
	{
		return Enum.GetValues(typeof(T)).Cast<T>();
	}
}
