/*
 * Starts a new process for the given file or program path.
 */
using System.Diagnostics;

namespace UpdateGame
{
    public class Launch
    {
        public static void RunGame(string path)
        {
            Process.Start(path);
        }
    }
}
