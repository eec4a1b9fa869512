// Stand-in for the ZipUtil native plugin: hands on to System.IO.Compression.
using System.IO.Compression;

public static class ZipUtil
{
    /// <summary>Extracts the zip file into the folder (made if missing), overwriting files already there.</summary>
    public static void Unzip(string zipFilePath, string location) =>
        ZipFile.ExtractToDirectory(zipFilePath, location, true);
}
