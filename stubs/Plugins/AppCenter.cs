// Stand-in for Microsoft.AppCenter (.Analytics, .Crashes), which no registry here serves: start
// does nothing, and each tracked event or error prints one line instead of being sent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            Console.WriteLine($"[analytics] {name}");
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            var where = properties == null ? "" : string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}"));
            Console.WriteLine($"[crash] {where} {exception.GetType().Name}: {exception.Message}");
        }
    }
}
