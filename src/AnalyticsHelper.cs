/*
 * Sends each analytics event to both Unity Analytics and the Metrics service. The static
 * constructor builds the single instance and sets up Metrics with device details once, before any
 * call can run. Transaction records the purchase with Unity and then logs a matching named event
 * to both backends.
 */
using System.Collections.Generic;
using RentaLia.BI;
using RentaLia.BI.Endpoints;
using Newtonsoft.Json.Linq;
using UnityCommon;
using UnityEngine;

public class AnalyticsHelper
{
    public static readonly AnalyticsHelper Instance;

    /// <summary>
    /// A static constructor runs once, before Instance is first read, so Metrics is always
    /// initialized before any Event call.
    /// </summary>
    static AnalyticsHelper()
    {
        Instance = new AnalyticsHelper();

        Metrics.SetDeviceInformation(Device.Platform, Device.OSVersion, Device.Model, Application.version, Application.identifier, Device.Language, Device.IDs);
        Metrics.Init(Device.ID, new HTTPMetricsEndpoint(Metrics.ArtemisEndpoint("short_fused")), new JObject(), null);
    }

    public void Event(string eventName)
    {
        UnityEngine.Analytics.Analytics.CustomEvent(eventName);
        Metrics.LogEvent(eventName, (JObject)null, MetricsPriority.Normal);
    }

    public void Event(string eventName, IDictionary<string, object> eventData)
    {
        UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);
        Metrics.LogEvent(eventName, (object)eventData, MetricsPriority.Normal);
    }

    public void Transaction(string productID, decimal cost, string currency)
    {
        UnityEngine.Analytics.Analytics.Transaction(productID, cost, currency, null, null, false);
        // For example, productID "coins_100" also logs "Purchased_coins_100" through both
        // backends.
        Event("Purchased_" + productID);
    }
}
