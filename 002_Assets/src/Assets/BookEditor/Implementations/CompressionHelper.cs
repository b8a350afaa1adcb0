using System.IO;
using System.IO.Compression;

/// <summary>
/// Packs a save folder into one file and back, for the cloud save (SaveRequestManager). A zip archive.
/// </summary>
public static class CompressionHelper
{
    public static void CompressDirectory(string dir, string outFile)
    {
        if (File.Exists(outFile))
        {
            File.Delete(outFile);
        }
        ZipFile.CreateFromDirectory(dir, outFile);
    }

    public static void DecompressToDirectory(string file, string dir)
    {
        ZipFile.ExtractToDirectory(file, dir, true);
    }
}
