// Stand-in for Stan's Assets (Ultimate Mobile UM_*, Android Native permissions, SA.Common.Pattern): a store that never charges, recorded game services.
using System;
using System.Collections.Generic;
using System.Globalization;
using SA.Common.Pattern;
using UnityEngine;

namespace SA.Common.Pattern
{
    /// <summary>Lazily created DontDestroyOnLoad component; recreated after Engine.Reset.</summary>
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<T>();
                }
                return instance;
            }
        }
    }
}

public class UM_BaseResult
{
    public bool IsSucceeded { get; set; }
}

public class UM_BillingConnectionResult
{
    public bool isSuccess;
    public string message;
}

public class UM_PurchaseResult
{
    public bool isSuccess;
    public UM_InAppProduct product;
    public int ResponceCode { get; set; }
    public string TransactionId { get; set; }
}

public class UM_InAppProduct
{
    public string id;
    public float ActualPriceValue { get; set; }
    public string ActualPrice => ActualPriceValue.ToString("0.00", CultureInfo.CurrentCulture);
    public string CurrencyCode => PreciseLocale.CurrencyCode;
    public bool IsConsumable { get; set; }
}

public interface UM_InAppClient
{
    event Action<UM_BillingConnectionResult> OnServiceConnected;
    event Action<UM_PurchaseResult> OnPurchaseFinished;
    event Action<UM_BaseResult> OnRestoreFinished;
    bool IsConnected { get; }
    void Connect();
    void Purchase(string productId);
    bool IsProductPurchased(string productId);
    void Consume(string productId);
    void Consume(UM_InAppProduct product);
    void RestorePurchases();
}

/// <summary>
/// Local store: connects at once, every purchase answers unpaid (failed) unless a test called
/// TestMarkPaid for that product; a restore prints what is owned. State is cleared by Engine.Reset.
/// </summary>
public static class UM_InAppPurchaseManager
{
    static readonly Billing client = new Billing();
    static readonly Dictionary<string, UM_InAppProduct> products = new Dictionary<string, UM_InAppProduct>
    {
        ["BoomBank"] = new UM_InAppProduct { id = "BoomBank", ActualPriceValue = 1.99f, IsConsumable = true },
        ["DoubleCoins"] = new UM_InAppProduct { id = "DoubleCoins", ActualPriceValue = 2.99f },
        ["OneThousandCoins"] = new UM_InAppProduct { id = "OneThousandCoins", ActualPriceValue = 0.99f, IsConsumable = true },
    };

    static UM_InAppPurchaseManager() => ServiceRunner.SessionReset += client.Reset;

    public static UM_InAppClient Client
    {
        get { ServiceRunner.Touch(); return client; }
    }

    public static UM_InAppProduct GetProductById(string id)
    {
        // An unknown id is added as a non-consumable product priced 0.99, so every id gives a
        // product. In a real store, prices come from the store's listing.
        if (!products.TryGetValue(id, out var p)) products[id] = p = new UM_InAppProduct { id = id, ActualPriceValue = 0.99f };
        return p;
    }

    /// <summary>Test hook: later purchases of this product succeed, and it is owned from now on.</summary>
    public static void TestMarkPaid(string productId)
    {
        ServiceRunner.Touch();
        client.Paid.Add(productId);
        client.Owned.Add(productId);
    }

    sealed class Billing : UM_InAppClient
    {
        internal readonly HashSet<string> Paid = new HashSet<string>(), Owned = new HashSet<string>();
        bool connected;
        int transactions;

        public event Action<UM_BillingConnectionResult> OnServiceConnected;
        public event Action<UM_PurchaseResult> OnPurchaseFinished;
        public event Action<UM_BaseResult> OnRestoreFinished;

        public bool IsConnected
        {
            get { ServiceRunner.Touch(); return connected; }
        }

        internal void Reset()
        {
            connected = false;
            Paid.Clear();
            Owned.Clear();
        }

        /// <summary>
        /// Connects and raises OnServiceConnected before returning, with no store involved. A real
        /// store client connects to the platform store and reports later, and it may report a
        /// failure.
        /// </summary>
        public void Connect()
        {
            connected = true;
            ServiceRunner.Log("Billing: connected");
            ServiceRunner.Live(ref OnServiceConnected)?.Invoke(new UM_BillingConnectionResult { isSuccess = true, message = "connected" });
        }

        /// <summary>
        /// Answers at once with no store dialog. It succeeds only while connected for an id marked
        /// by TestMarkPaid; otherwise it fails with response code 1 and an empty transaction id.
        /// </summary>
        public void Purchase(string productId)
        {
            bool paid = connected && Paid.Contains(productId);
            if (paid) Owned.Add(productId);
            var result = new UM_PurchaseResult
            {
                isSuccess = paid,
                product = GetProductById(productId),
                ResponceCode = paid ? 0 : 1,
                TransactionId = paid ? "T" + ++transactions : "",
            };
            ServiceRunner.Log($"Billing: purchase {productId} {(paid ? "paid " + result.TransactionId : "failed (unpaid)")}");
            ServiceRunner.Live(ref OnPurchaseFinished)?.Invoke(result);
        }

        public bool IsProductPurchased(string productId)
        {
            ServiceRunner.Touch();
            return Owned.Contains(productId);
        }

        public void Consume(string productId)
        {
            if (Owned.Remove(productId)) ServiceRunner.Log("Billing: consumed " + productId);
        }

        public void Consume(UM_InAppProduct product) => Consume(product.id);

        public void RestorePurchases()
        {
            ServiceRunner.Log("Billing: restore found " + (Owned.Count > 0 ? string.Join(", ", Owned) : "nothing"));
            ServiceRunner.Live(ref OnRestoreFinished)?.Invoke(new UM_BaseResult { IsSucceeded = true });
        }
    }
}

public enum UM_ConnectionState { UNDEFINED, CONNECTING, CONNECTED, DISCONNECTED }

/// <summary>Game services: connects at once; scores, achievements and shown UIs are printed.</summary>
public class UM_GameServiceManager : Singleton<UM_GameServiceManager>
{
    static Action<UM_ConnectionState> onState;

    static UM_GameServiceManager() => ServiceRunner.SessionReset += () => onState = null;

    public static event Action<UM_ConnectionState> OnConnectionStateChnaged
    {
        add { ServiceRunner.Touch(); onState += value; }
        remove { onState -= value; }
    }

    public bool IsConnected { get; private set; }

    /// <summary>
    /// Connects and reports CONNECTED at once. On a device, signing in to the platform's game
    /// service happens later and can fail.
    /// </summary>
    public void Connect()
    {
        IsConnected = true;
        ServiceRunner.Log("GameServices: connected");
        ServiceRunner.Live(ref onState)?.Invoke(UM_ConnectionState.CONNECTED);
    }

    public void SubmitScore(string LeaderboardId, long score) => ServiceRunner.Log($"GameServices: score {score} on {LeaderboardId}");

    public void UnlockAchievement(string id) => ServiceRunner.Log("GameServices: achievement " + id);

    public void ShowAchievementsUI() => ServiceRunner.Log("GameServices: shows achievements");

    public void ShowLeaderBoardsUI() => ServiceRunner.Log("GameServices: shows leaderboards");
}

/// <summary>Local notifications: scheduled ones are kept by id and printed.</summary>
public class UM_NotificationController : Singleton<UM_NotificationController>
{
    public readonly Dictionary<int, string> Scheduled = new Dictionary<int, string>();
    int lastId;

    /// <summary>
    /// Only records and prints the notification; the system never shows it after the given seconds.
    /// </summary>
    public int ScheduleLocalNotification(string title, string message, int seconds)
    {
        Scheduled[++lastId] = $"{title}: {message} (in {seconds} s)";
        ServiceRunner.Log($"Notifications: #{lastId} {Scheduled[lastId]}");
        return lastId;
    }

    public void CancelAllLocalNotifications()
    {
        if (Scheduled.Count > 0) ServiceRunner.Log("Notifications: all cancelled");
        Scheduled.Clear();
    }
}

public static class UM_ShareUtility
{
    public static readonly List<string> Shared = new List<string>();

    static UM_ShareUtility() => ServiceRunner.SessionReset += Shared.Clear;

    public static void ShareMedia(string caption, string message, Texture2D texture)
    {
        ServiceRunner.Touch();
        Shared.Add(caption + ": " + message);
        ServiceRunner.Log($"Share: {caption}: {message}{(texture != null ? " [" + texture.name + "]" : "")}");
    }
}

public enum AN_Permission { WRITE_EXTERNAL_STORAGE }

public enum AN_PermissionState { GRANTED, DENIED }

public class AN_GrantPermissionsResult
{
    public Dictionary<AN_Permission, AN_PermissionState> RequestedPermissionsState { get; } = new Dictionary<AN_Permission, AN_PermissionState>();
}

/// <summary>Permissions: not granted until requested; every request is recorded and granted at once.</summary>
public class PermissionsManager : Singleton<PermissionsManager>
{
    static readonly HashSet<AN_Permission> granted = new HashSet<AN_Permission>();

    static PermissionsManager() => ServiceRunner.SessionReset += granted.Clear;

    public static event Action<AN_GrantPermissionsResult> ActionPermissionsRequestCompleted;

    public static bool IsPermissionGranted(AN_Permission permission)
    {
        ServiceRunner.Touch();
        return granted.Contains(permission);
    }

    /// <summary>
    /// Grants every requested permission at once without asking. On Android the user is asked and
    /// may deny.
    /// </summary>
    public void RequestPermissions(params AN_Permission[] permissions)
    {
        ServiceRunner.Touch();
        var result = new AN_GrantPermissionsResult();
        foreach (var p in permissions)
        {
            granted.Add(p);
            result.RequestedPermissionsState[p] = AN_PermissionState.GRANTED;
            ServiceRunner.Log("Permissions: granted " + p);
        }
        ServiceRunner.Live(ref ActionPermissionsRequestCompleted)?.Invoke(result);
    }
}
