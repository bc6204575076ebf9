// Stand-in for the SimpleFileBrowser asset, which no registry here serves: only the flag the scripts read.
namespace SimpleFileBrowser
{
	public class FileBrowser
	{
		// Set by a host that opens the browser.
		public static bool IsOpen;
	}
}
