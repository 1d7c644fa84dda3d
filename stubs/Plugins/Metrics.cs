// Stand-in for the game's private metrics library and its Device values: events printed, no server.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace RentaLia.BI
{
    public enum MetricsPriority { Normal }

    public static class Metrics
    {
        public static string ArtemisEndpoint(string gameName) => "https://metrics.invalid/" + gameName;

        public static void SetDeviceInformation(string platform, string osVersion, string model, string appVersion, string appIdentifier, string language, IDictionary<string, string> ids)
            => ServiceRunner.Log($"Metrics: device {platform} {osVersion} {model} app {appIdentifier} {appVersion} lang {language} ids {string.Join(", ", ids)}");

        public static void Init(string deviceId, Endpoints.HTTPMetricsEndpoint endpoint, object defaultData, object unknown)
            => ServiceRunner.Log($"Metrics: init {deviceId} -> {endpoint.Url} (not sent)");

        public static void LogEvent(string eventName, object data, MetricsPriority priority)
        {
            string text = data is IEnumerable<KeyValuePair<string, object>> pairs ? string.Join(", ", pairs) : data?.ToString() ?? "";
            ServiceRunner.Log($"Metrics: {eventName} {text}");
        }
    }
}

namespace RentaLia.BI.Endpoints
{
    public class HTTPMetricsEndpoint
    {
        public string Url { get; }

        public HTTPMetricsEndpoint(string url) => Url = url;
    }
}

namespace UnityCommon
{
    /// <summary>Values of this machine.</summary>
    public static class Device
    {
        public static string Platform => Environment.OSVersion.Platform.ToString();
        public static string OSVersion => RuntimeInformation.OSDescription;
        public static string Model => Environment.MachineName;
        public static string Language => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        public static string ID => Environment.MachineName + "/" + Environment.UserName;
        public static IDictionary<string, string> IDs => new Dictionary<string, string> { ["machine"] = Environment.MachineName, ["user"] = Environment.UserName };
    }
}
