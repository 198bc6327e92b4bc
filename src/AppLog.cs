using System;

namespace TorteTra
{
    /*To visual debugging on android studio*/
    public static class AppLog
    {
        public static void writeLog(string classTag, string message)
        {
            // Written to stderr with a fixed prefix so the app's lines can be filtered in the
            // device log.
            Console.Error.WriteLine("TORTETRA:::" + classTag + ": " + message);
        }
    }
}
