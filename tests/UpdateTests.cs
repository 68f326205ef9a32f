/*
 * Tests Update.CheckUpdate against a local server folder reached through file URIs. Each test
 * builds server, game and work folders, then checks what appears under the game folder and in the
 * working directory's lastUpdate file.
 */
using System;
using System.IO;
using System.IO.Compression;
using UpdateGame;
using Xunit;

namespace UpdateGame.Tests
{
    // One class: every test changes the working directory, so none may run in parallel.
    public class UpdateTests
    {
        string server, game, exe;

        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets a fresh random directory
        /// and the static Update fields are reset to point at it.
        /// </summary>
        public UpdateTests()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            server = Directory.CreateDirectory(Path.Combine(dir, "server")).FullName;
            game = Directory.CreateDirectory(Path.Combine(dir, "game")).FullName;
            exe = Path.Combine(game, "Game.exe");
            Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(dir, "work")).FullName);
            Update.lastUpdate = new Uri(Path.Combine(server, "LastUpdate")).AbsoluteUri;
            Update.linkForDownload = new string[] { new Uri(Path.Combine(server, "RU.zip")).AbsoluteUri,
                                                    new Uri(Path.Combine(server, "DATA.zip")).AbsoluteUri };
        }

        void Date(string date)
        {
            // The date goes on the first line, and the trailing line checks that extra text after
            // the date is accepted.
            File.WriteAllText(Path.Combine(server, "LastUpdate"), date + "\nnotes");
        }

        void Serve(string date, string[] ru, string[] data)
        {
            Date(date);
            Zip("RU.zip", ru);
            Zip("DATA.zip", data);
        }

        void Zip(string name, string[] entries)
        {
            // Entries are created empty, and a name ending in a slash, such as Sub/, becomes a
            // directory entry.
            using (ZipArchive zip = ZipFile.Open(Path.Combine(server, name), ZipArchiveMode.Create))
                foreach (string entry in entries) zip.CreateEntry(entry);
        }

        [Fact]
        public void UpdateReplacesTextFoldersAndRecordsDates()
        {
            Serve("2024.06.01 12:00", new[] { "Sub/", "Sub/a.txt" }, new[] { "b.txt" });
            Update.CheckUpdate("1.0", exe);
            // Takes the single folder created under the game folder, whatever its name.
            string text = Directory.GetDirectories(game)[0] + "/Extern/Text/";
            // This file must be gone after the next update, which shows that RU is replaced rather
            // than merged.
            File.WriteAllText(text + "RU/stale.txt", "");
            Date("2024.07.01 12:00");

            Update.CheckUpdate("1.1", exe);

            Assert.Equal(new[] { text + "RU/Sub/a.txt" }, Directory.GetFiles(text + "RU", "*", SearchOption.AllDirectories));
            Assert.Equal(new[] { text + "DATA/b.txt" }, Directory.GetFiles(text + "DATA", "*", SearchOption.AllDirectories));
            Assert.Equal(new[] { "2024.07.01 12:00", "1.1" }, File.ReadAllLines("lastUpdate"));
            Assert.False(File.Exists("RU.zip") || File.Exists("DATA.zip"));
        }

        [Fact]
        public void UpToDateDownloadsNothing()
        {
            Date("2024.06.01 12:00");
            // The stored date matches the server's, so nothing is fetched and the stored 1.0 stays
            // even though 1.1 is passed.
            File.WriteAllText("lastUpdate", "2024.06.01 12:00\n1.0\n");

            Update.CheckUpdate("1.1", exe);

            Assert.Empty(Directory.GetFileSystemEntries(game));
            Assert.Equal(new[] { "2024.06.01 12:00", "1.0" }, File.ReadAllLines("lastUpdate"));
        }

        [Fact]
        public void EntryOutsideTargetStopsTheUpdate()
        {
            Serve("2024.06.01 12:00", new[] { "../evil.txt" }, new[] { "b.txt" });

            Assert.Throws<IOException>(() => Update.CheckUpdate("1.0", exe));
            Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(game), "evil.txt", SearchOption.AllDirectories));
            Assert.False(File.Exists("lastUpdate"));
        }
    }
}
