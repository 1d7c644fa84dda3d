// Stand-in for the Facebook SDK (Facebook.Unity): init completes, log-in answers as a user who accepts, log-out logs out.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result);

    public interface ILoginResult
    {
    }

    sealed class LoginResult : ILoginResult
    {
        readonly string permissions;

        internal LoginResult(IEnumerable<string> permissions) => this.permissions = string.Join(", ", permissions);

        public override string ToString() => $"LoginResult(accepted: {permissions})";
    }

    /// <summary>Initialised and logged-in state; cleared by Engine.Reset.</summary>
    public sealed class FB
    {
        static bool initialized, loggedIn;

        static FB() => ServiceRunner.SessionReset += () => initialized = loggedIn = false;

        public static bool IsInitialized
        {
            get { ServiceRunner.Touch(); return initialized; }
        }

        public static bool IsLoggedIn
        {
            get { ServiceRunner.Touch(); return loggedIn; }
        }

        public static void Init(InitDelegate onInitComplete)
        {
            ServiceRunner.Touch();
            initialized = true;
            ServiceRunner.Log("Facebook: initialized");
            onInitComplete();
        }

        /// <summary>
        /// Logs in and calls back before returning, as a user who accepts every permission. The
        /// real SDK shows a log-in dialog and answers later, and the answer may be a cancel or an
        /// error.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            ServiceRunner.Touch();
            loggedIn = true;
            var result = new LoginResult(permissions);
            ServiceRunner.Log("Facebook: logged in, " + result);
            callback(result);
        }

        public static void LogOut()
        {
            ServiceRunner.Touch();
            loggedIn = false;
            ServiceRunner.Log("Facebook: logged out");
        }
    }
}
