using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Common.MessageDictionary
{
    /// <summary>
    /// Names shown on screen for the members of the enums: the words of the member's name
    /// (split at capitals, digits and underscores), in Italian where the word is known.
    /// </summary>
    public class MessageDictonaryManager
    {
        private static readonly MessageDictonaryManager _instance = new MessageDictonaryManager();

        private static readonly Dictionary<string, string> _words = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["Cash"] = "cassa", ["Printer"] = "stampante", ["Print"] = "stampa", ["Path"] = "percorso",
            ["Port"] = "porta", ["Enabled"] = "abilitato", ["Enable"] = "abilita", ["Disable"] = "disabilita",
            ["Active"] = "attivo", ["Is"] = "", ["Type"] = "tipo", ["Model"] = "modello",
            ["Connection"] = "connessione", ["Payment"] = "pagamento", ["Payments"] = "pagamenti", ["Receipt"] = "scontrino",
            ["Code"] = "codice", ["Serial"] = "seriale", ["Number"] = "numero", ["Wait"] = "attesa",
            ["Response"] = "risposta", ["Drawer"] = "cassetto", ["Automatic"] = "automatico", ["Rate"] = "velocità",
            ["Parity"] = "parità", ["Data"] = "dati", ["Machine"] = "macchina", ["Network"] = "rete",
            ["Address"] = "indirizzo", ["Listen"] = "ascolto", ["Level"] = "livello", ["Peripherals"] = "periferiche",
            ["Bypass"] = "escludi", ["All"] = "tutte", ["Test"] = "prova", ["Mode"] = "modalità",
            ["Daily"] = "giornaliera", ["Closing"] = "chiusura", ["Value"] = "valore", ["Name"] = "nome",
            ["Work"] = "lavoro", ["Show"] = "mostra", ["Customer"] = "cliente", ["Image"] = "immagine",
            ["Item"] = "articolo", ["Items"] = "articoli", ["Price"] = "prezzo", ["Group"] = "gruppo",
            ["Groups"] = "gruppi", ["Default"] = "predefinito", ["Round"] = "arrotondamento", ["Scale"] = "bilancia",
            ["Sell"] = "vendita", ["Discount"] = "sconto", ["Lines"] = "righe", ["Manage"] = "gestisci",
            ["Credits"] = "crediti", ["Generate"] = "genera", ["Invoice"] = "fattura", ["Directory"] = "cartella",
            ["Restaurant"] = "ristorante", ["Max"] = "massimo", ["Min"] = "minimo", ["Total"] = "totale",
            ["Date"] = "data", ["From"] = "da", ["To"] = "a", ["With"] = "con", ["For"] = "per",
            ["Point"] = "punti", ["Card"] = "carta", ["Limit"] = "limite", ["Found"] = "fondo",
            ["Decimal"] = "decimali", ["Comma"] = "virgola", ["Caption"] = "intestazione", ["Terminal"] = "terminale",
            ["Merchant"] = "esercente", ["Electronic"] = "elettronico", ["Department"] = "reparto", ["Departments"] = "reparti",
            ["General"] = "generale", ["Promotions"] = "promozioni", ["Hidden"] = "nascoste", ["Sound"] = "suono", ["Bank"] = "banca", ["Present"] = "presente",
            ["Ip"] = "IP", ["Id"] = "ID", ["Rt"] = "RT", ["Pos"] = "POS", ["Usb"] = "USB", ["Url"] = "URL",
            ["Xml"] = "XML", ["Db"] = "DB", ["Lan"] = "LAN", ["Http"] = "HTTP", ["Api"] = "API"
        };

        private readonly ConcurrentDictionary<string, string> _names = new ConcurrentDictionary<string, string>();

        public static MessageDictonaryManager Instance()
        {
            return _instance;
        }

        /// <summary>The name shown for a member of an enum, e.g. ("CashSetting", "PrinterPathUsb") gives "Stampante percorso USB".</summary>
        public string GetNameFromEnumValue(string enumName, string memberName)
        {
            return _names.GetOrAdd(enumName + "." + memberName, key => toText(memberName));
        }

        /// <summary>
        /// Known words in Italian, other words in lower case (those all in capitals, as "PZ",
        /// stay so), and the first letter in capitals.
        /// </summary>
        private static string toText(string memberName)
        {
            var words = Regex.Matches(memberName, "[A-Z]+(?![a-z])|[A-Z]?[a-z]+|[0-9]+")
                .Cast<Match>()
                .Select(m => _words.TryGetValue(m.Value, out var word) ? word : m.Value.Any(char.IsLower) ? m.Value.ToLowerInvariant() : m.Value)
                .Where(w => w.Length > 0)
                .ToList();
            if (words.Count == 0)
            {
                return memberName;
            }

            var text = string.Join(" ", words);
            return char.ToUpperInvariant(text[0]) + text.Substring(1);
        }
    }
}
