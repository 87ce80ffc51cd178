/*
 * Holds only a size, which starts at zero; it is a different type from System.IO.FileInfo.
 */
namespace Magister.Api.Model
{
	public class FileInfo
	{
		public long Size { get; set; }

		public FileInfo()
		{
			Size = 0L;
		}
	}
}
