namespace UpdateGame
{
    public class Program
    {
        /// <summary>
        /// Does a launcher's part. args: the game's exe path, the client's date and, optionally,
        /// the root URL of an update server.
        /// </summary>
        public static void Main(string[] args)
        {
            if (args.Length > 2)
            {
                Update.lastUpdate = args[2] + "/LastUpdate";

                Update.linkForDownload = new string[]{ args[2] + "/RU.zip", args[2] + "/DATA.zip" };
            }

            Update.CheckUpdate(args[1], args[0]);

            Launch.RunGame(args[0]);
        }
    }
}
