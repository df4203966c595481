using System.Runtime.CompilerServices;
using System.Security;
using InfinityCommon;
using Xunit;

// AppData.Instance and its isolated storage are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace InfinityCommon.Tests
{
    /// <summary>
    /// Test parallelization is off, so this setup and AppData.Instance are shared by tests that run
    /// one at a time.
    /// </summary>
    internal static class TestSetup
    {
        /// <summary>Gives AppData the logger that App.OnStartup gives it before anything else runs.</summary>
        [ModuleInitializer]
        internal static void UseLogger()
        {
            // A module initializer runs before any test touches AppData. The log is capped at
            // 40960.
            AppData.Instance.SetLogger(new Log("InfinityCommon.Tests.log", 40960, LogLevel.AllMessages));
        }

        internal static SecureString Password(string text)
        {
            // The SecureString is filled one character at a time from the text.
            var password = new SecureString();
            foreach (var c in text)
            {
                password.AppendChar(c);
            }

            return password;
        }
    }
}
