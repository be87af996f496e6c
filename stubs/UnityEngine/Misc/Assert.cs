// Stand-in for UnityEngine.Assertions.Assert (Unity engine): a failed assertion is logged as an assert, or thrown as
// AssertionException when raiseExceptions is set, as Unity does.
using System;
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
	public static class Assert
	{
		public static bool raiseExceptions { get; set; }

		static void Fail(string message, string userMessage)
		{
			if (raiseExceptions) throw new AssertionException(message, userMessage);
			Engine.Log(LogType.Assert, "Assertion failed. " + message + (string.IsNullOrEmpty(userMessage) ? "" : "\n" + userMessage));
		}

		public static void IsTrue(bool condition, string message = null)
		{
			if (!condition) Fail("Value was False", message);
		}

		public static void IsFalse(bool condition, string message = null)
		{
			if (condition) Fail("Value was True", message);
		}

		public static void IsNull(object value, string message = null)
		{
			bool isNull = value is Object o ? o == null : value == null;
			if (!isNull) Fail("Value was not Null", message);
		}

		public static void IsNotNull(object value, string message = null)
		{
			bool isNull = value is Object o ? o == null : value == null;
			if (isNull) Fail("Value was Null", message);
		}

		public static void AreEqual<T>(T expected, T actual, string message = null)
		{
			if (!EqualityComparer<T>.Default.Equals(expected, actual)) Fail("Values are not equal.\nExpected: " + expected + " == " + actual, message);
		}

		public static void AreNotEqual<T>(T expected, T actual, string message = null)
		{
			if (EqualityComparer<T>.Default.Equals(expected, actual)) Fail("Values are equal.\nExpected: " + expected + " != " + actual, message);
		}
	}

	public class AssertionException : Exception
	{
		public AssertionException(string message, string userMessage) : base(string.IsNullOrEmpty(userMessage) ? message : message + "\n" + userMessage)
		{
		}
	}
}
