// Stand-in for UnityEngine.Debug (Unity engine): every log line goes to standard output (and Engine.Logged);
// the drawing calls draw nothing.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Engine.Log(LogType.Log, Text(message));
		}

		public static void LogFormat(string format, params object[] args)
		{
			Engine.Log(LogType.Log, string.Format(format, args));
		}

		public static void LogWarning(object message)
		{
			Engine.Log(LogType.Warning, Text(message));
		}

		/// <summary>
		/// The context is dropped here and in the other overloads; Unity uses it to highlight that
		/// object in the editor.
		/// </summary>
		public static void LogWarning(object message, Object context)
		{
			LogWarning(message);
		}

		public static void LogWarningFormat(string format, params object[] args)
		{
			Engine.Log(LogType.Warning, string.Format(format, args));
		}

		public static void LogWarningFormat(Object context, string format, params object[] args)
		{
			LogWarningFormat(format, args);
		}

		public static void LogError(object message)
		{
			Engine.Log(LogType.Error, Text(message));
		}

		public static void LogError(object message, Object context)
		{
			LogError(message);
		}

		public static void LogErrorFormat(string format, params object[] args)
		{
			Engine.Log(LogType.Error, string.Format(format, args));
		}

		public static void LogErrorFormat(Object context, string format, params object[] args)
		{
			LogErrorFormat(format, args);
		}

		public static void LogException(Exception exception)
		{
			Engine.Log(LogType.Exception, exception.ToString());
		}

		public static void LogException(Exception exception, Object context)
		{
			LogException(exception);
		}

		/// <summary>
		/// Draws nothing, unlike Unity, which shows the ray in the Scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f)
		{
		}

		static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}
	}
}
