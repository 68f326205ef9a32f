/*
 * Checks that Launch.RunGame starts the given file. The test writes a shell script that creates a
 * marker file, makes it executable with chmod, and then runs it, so it needs /bin/sh and chmod.
 */
using System.Diagnostics;
using System.IO;
using System.Threading;
using UpdateGame;
using Xunit;

namespace UpdateGame.Tests
{
    public class LaunchTests
    {
        [Fact]
        public void RunGameStartsTheProgram()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            string exe = Path.Combine(dir, "Game.exe"), marker = Path.Combine(dir, "started");
            File.WriteAllText(exe, "#!/bin/sh\ntouch " + marker + "\n");
            Process.Start("chmod", "+x " + exe).WaitForExit();

            Launch.RunGame(exe);

            // Polls up to 100 times at 100 ms each, about ten seconds, because the started process
            // runs on its own schedule.
            for (int i = 0; i < 100 && !File.Exists(marker); i++) Thread.Sleep(100);
            Assert.True(File.Exists(marker));
        }
    }
}
