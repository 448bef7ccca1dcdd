using System.Windows;
using System.Windows.Input;

namespace Common.GlobalProperties
{
    public static class GlobalStaticMethods
    {
        /// <summary>Login of the till's database; the server comes from the AddressDb app setting.</summary>
        public const string UserDb = "sa";
        public const string PswDb = "DB_PASSWORD_PLACEHOLDER";
        public const string CashDbName = "Cash";

        /// <summary>The database of the cash server when the server doesn't name one.</summary>
        private const string ServerDbName = "CashServer";

        /// <summary>The database name the server gave, or the cash server's own when it gave none.</summary>
        public static string DbNameOrDefault(string dbName)
        {
            return string.IsNullOrWhiteSpace(dbName) ? ServerDbName : dbName;
        }

        /// <summary>The database address the server gave, or <paramref name="defaultAddress"/> when it gave none.</summary>
        public static string DbAddressOrDefault(string dbAddress, string defaultAddress)
        {
            return string.IsNullOrWhiteSpace(dbAddress) ? defaultAddress : dbAddress;
        }

        /// <summary>Shows the hourglass over every window of the till until MouseStateArrow.</summary>
        public static void MouseStateWait()
        {
            setCursor(Cursors.Wait);
        }

        /// <summary>Gives every control its own pointer back.</summary>
        public static void MouseStateArrow()
        {
            setCursor(null);
        }

        private static void setCursor(Cursor cursor)
        {
            Application.Current?.Dispatcher.Invoke(() => Mouse.OverrideCursor = cursor);
        }
    }
}
