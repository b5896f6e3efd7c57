// Stand-in for the native LZMA plug-in: reads one entry of a 7z archive held in memory, through SharpCompress.
using System.IO;
using SharpCompress.Archives;
using SharpCompress.Archives.SevenZip;

public static class lzma
{
	/// <summary>
	/// Returns the bytes of the entry named entry in the 7z archive given as fileBuffer, or null when
	/// the archive has no such entry. The archive path and the third argument are not used.
	/// </summary>
	public static byte[] decode2Buffer(string zipArchive, string entry, object unused, byte[] fileBuffer)
	{
		using (IArchive archive = SevenZipArchive.OpenArchive(new MemoryStream(fileBuffer), null))
		{
			foreach (IArchiveEntry archiveEntry in archive.Entries)
			{
				if (archiveEntry.Key == entry)
				{
					MemoryStream output = new MemoryStream();
					using (Stream input = archiveEntry.OpenEntryStream())
					{
						input.CopyTo(output);
					}
					return output.ToArray();
				}
			}
		}
		return null;
	}
}
