using System.Linq;
using System.Text.RegularExpressions;

namespace Common.MessageDictionary
{
    /// <summary>
    /// Names shown on screen for the members of the enums: the words of the member's name (split
    /// at capitals, digits and underscores).
    /// </summary>
    public class MessageDictonaryManager
    {
        private static readonly MessageDictonaryManager _instance = new MessageDictonaryManager();

        public static MessageDictonaryManager Instance()
        {
            return _instance;
        }

        /// <summary>The name shown for a member of an enum, e.g. ("CashSetting", "PrinterPathUsb") gives "Printer Path Usb".</summary>
        public string GetNameFromEnumValue(string enumName, string memberName)
        {
            var words = Regex.Matches(memberName, "[A-Z]+(?![a-z])|[A-Z]?[a-z]+|[0-9]+").Cast<Match>().Select(m => m.Value).ToList();
            return words.Count == 0 ? memberName : string.Join(" ", words);
        }
    }
}
