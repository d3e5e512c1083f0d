// Stand-in for BelneLia.ATULogger.HtmlHelp, the help viewer, which is a host program: it writes
// the help topic number to standard output.
using System;

namespace BelneLia.ATULogger
{
    public static class HtmlHelp
    {
        private static int overrideTopic = -1;

        public static void ShowHelp(int topic)
        {
            Console.WriteLine("Help topic " + (overrideTopic >= 0 ? overrideTopic : topic));
        }

        /// <summary>The topic that help shows instead, until this is called with -1.</summary>
        public static void overrideHelp(int topic)
        {
            overrideTopic = topic;
        }
    }
}
