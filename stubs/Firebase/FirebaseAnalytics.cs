// Stands in for Firebase's Unity SDK (Analytics); prints what the game reports instead of sending it.
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public const string EventAppOpen = "app_open";
        public const string ParameterScore = "score";

        // Collection is on by default; only SetAnalyticsCollectionEnabled(true) turns it back on.
        static bool collectionEnabled = true;
        static string file;

        // Non-Firebase extra: Firebase keeps the collection setting across app sessions; the host
        // keeps it in this file. With none, it lasts for the run.
        public static string settingsPath
        {
            set
            {
                file = value;
                collectionEnabled = !File.Exists(file) || File.ReadAllText(file) != "0";
            }
        }

        public static void LogEvent(string name)
        {
            LogEvent(name, new Parameter[0]);
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            if (!collectionEnabled)
            {
                return;
            }

            StringBuilder line = new StringBuilder("analytics: ").Append(name);
            foreach (Parameter parameter in parameters)
            {
                line.Append(' ')
                    .Append(parameter.name)
                    .Append('=')
                    .Append(Convert.ToString(parameter.value, CultureInfo.InvariantCulture));
            }
            Console.WriteLine(line.ToString());
        }

        public static void SetCurrentScreen(string screenName, string screenClass)
        {
            if (!collectionEnabled)
            {
                return;
            }

            Console.WriteLine("analytics: screen " + screenName + " " + screenClass);
        }

        public static void SetAnalyticsCollectionEnabled(bool enabled)
        {
            collectionEnabled = enabled;
            if (file != null) File.WriteAllText(file, enabled ? "1" : "0");
        }
    }
}
