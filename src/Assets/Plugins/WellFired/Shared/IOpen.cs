/*
 * Contract for opening a folder so that the given file is shown.
 */
namespace WellFired.Shared
{
	public interface IOpen
	{
		void OpenFolderToDisplayFile(string filePath);
	}
}
