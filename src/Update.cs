/*
 * Keeps a local set of text files in step with a server. CheckUpdate reads a timestamp line from a
 * remote file and compares it with the one recorded locally. When they differ, it downloads two
 * zip archives and unpacks each into its own folder under the data directory next to the given
 * path. UnpackZip empties each target folder, then extracts entries while rejecting any that would
 * land outside it. The local "lastUpdate" file in the working directory keeps the server timestamp
 * and the caller's value across runs.
 */
using System;
using System.IO;
using System.Net;
using System.IO.Compression;

namespace UpdateGame
{
    public class Update
    {
        public static string runGameStr = @"start steam://rungameid/1342330";

        static string dateLastUpdateClient;
        static string dateLastUpdateServer;
        static string dateLastUpdateDLLClient;

        public static string lastUpdate = "https://updates.example/UpdateMDG2/1111521964/LastUpdate";
        
        public static string[] linkForDownload = new string[]{ @"https://updates.example/UpdateMDG2/1111521964/RU.zip",
                                                                     @"https://updates.example/UpdateMDG2/1111521964/DATA.zip" };
        static void UnpackZip(string zipName, string pathTo)
        {
            DirectoryInfo di = new DirectoryInfo(pathTo);


            // Earlier contents are removed recursively, so files from an older archive do not
            // survive the update.
            if (di.Exists)
            {

                di.Delete(true);

                Directory.CreateDirectory(pathTo);

            }
            else
            {
                Directory.CreateDirectory(pathTo);
            }

            string baseDir = Path.GetFullPath(pathTo);
            // The trailing separator makes the prefix check exact: without it, a target ending in
            // RU would also accept a sibling folder such as RU2.
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseDir += Path.DirectorySeparatorChar;

            using (ZipArchive archive = ZipFile.OpenRead(zipName))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    string destination = Path.GetFullPath(Path.Combine(baseDir, entry.FullName));

                    if (!destination.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                        throw new IOException("Archive entry is outside the target directory: " + entry.FullName);

                    Directory.CreateDirectory(Path.GetDirectoryName(destination));

                    // A folder entry has an empty Name and only makes its folder.
                    if (entry.Name != "") entry.ExtractToFile(destination);

                }
            }
        }


        public static void CheckUpdate(string last, string path)
        {
            string text;
            using (WebClient webClient = new WebClient())
                text = webClient.DownloadString(lastUpdate);
            // Only the first line of the response is used as the server timestamp.
            dateLastUpdateServer = text.Split('\n')[0];

            dateLastUpdateDLLClient = last;

            try
            {
                StreamReader r = new StreamReader("lastUpdate");

                dateLastUpdateClient = r.ReadLine();

                r.Close();
            }
            catch
            {
                dateLastUpdateClient = "0000.00.00 00:00";
            }

            // A missing, unreadable or empty local record falls back to a placeholder timestamp.
            if (String.IsNullOrEmpty(dateLastUpdateClient)) dateLastUpdateClient = "0000.00.00 00:00";

            StreamWriter write;

            // This uses Contains, not equality, so any server line that includes the stored text
            // counts as current and nothing is downloaded.
            if (!dateLastUpdateServer.Contains(dateLastUpdateClient))
            {
                string pathDATA = Path.GetDirectoryName(path);

                pathDATA = pathDATA + @"\Mad Games Tycoon 2_Data\Extern\Text";

                using (WebClient webClient = new WebClient())
                {
                    webClient.DownloadFile(linkForDownload[0], "RU.zip");

                    UnpackZip("RU.zip", pathDATA + @"\RU");

                    File.Delete("RU.zip");

                    webClient.DownloadFile(linkForDownload[1], "DATA.zip");

                    UnpackZip("DATA.zip", pathDATA + @"\DATA");

                    File.Delete("DATA.zip");
                }

                // The record is written only after both archives unpack, so an exception midway
                // leaves the old record and the next call tries again.
                write = new StreamWriter("lastUpdate");

                write.WriteLine(dateLastUpdateServer);
                write.WriteLine(dateLastUpdateDLLClient);
                write.Close();
            }
        }

    }

}
