/*
 * Appends text to emergency.log in the working directory, opening it on the first write. Every
 * call compiles away unless ENABLE_EMERG_LOG is defined.
 */
using System.IO;
using System.Diagnostics;

public static class EmergencyLog
{
	private const string FILENAME = "emergency.log";

	private static TextWriter writer;

	private static void Open()
	{
		if (writer is null)
		{
			// FileMode.Create truncates any older log, FileShare.Read lets other programs read it
			// while open, and AutoFlush pushes each write to the file.
			var stream = File.Open(FILENAME, FileMode.Create, FileAccess.Write, FileShare.Read);
			writer = new StreamWriter(stream) { AutoFlush = true };
		}
	}

	[Conditional("ENABLE_EMERG_LOG")]
	public static void Write(string text)
	{
		Open();

		writer.Write(text);
	}

	[Conditional("ENABLE_EMERG_LOG")]
	public static void Write(string format, params object[] args)
	{
		Open();

		writer.Write(format, args);
	}


	[Conditional("ENABLE_EMERG_LOG")]
	public static void WriteLine(string text)
	{
		Open();

		writer.WriteLine(text);
	}

	[Conditional("ENABLE_EMERG_LOG")]
	public static void WriteLine(string format, params object[] args)
	{
		Open();

		writer.WriteLine(format, args);
	}
}
