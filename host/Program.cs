using System;

namespace PelreRio.Host
{
    /// <summary>
    /// Runs the app headless: the first screen, then one command per line from standard input until it ends, the screen
    /// after each. Commands: show; tap TEXT-OR-NAME; type NAME-OR-PLACEHOLDER TEXT; enter NAME-OR-PLACEHOLDER (the return key); go ROUTE; back; answer TEXT;
    /// browse URL; resume. The API is the app's default, or PELRERIO_API_URL. The device keeps its state between runs in
    /// the folder pelrerio-device of the working directory.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            HeadlessPlatform platform;
            try
            {
                platform = AndroidHead.Start("pelrerio-device");
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("The app did not start: " + ex);
                return 1;
            }
            platform.RunConsole(Console.In, Console.Out);
            return 0;
        }
    }
}
