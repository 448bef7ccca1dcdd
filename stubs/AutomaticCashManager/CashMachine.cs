// Stand-in for the drivers of the automatic cash machines (AutomaticCashManager): a machine that is
// there at the paths the settings give, without a connection being opened. Its content, the pieces
// it holds of each euro denomination, is kept over a restart in <driver>.json in the program's
// folder. Up to Level pieces of a denomination can be paid out; what exceeds it lies in the bank
// (the cash box). What a customer would insert is taken to be exactly what the till asks for: a
// payment is inserted in full with nothing owed back. A deposit, which names no amount, takes the
// pieces an operator lists, by face value ("20 20 5"), in <driver>.cashin in the program's folder;
// the file is used up, the pieces go in one a second, and a cancel gives them back. A pay-out
// gives what is asked when the content holds it, and a collect takes it all, or only what exceeds
// the level. What it does goes to the log.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Common.Helper;

namespace AutomaticCashManager
{
    public abstract class CashMachine : IAutomaticCashFull
    {
        private const int Level = 50;
        private static readonly float[] Denominations = { 500, 200, 100, 50, 20, 10, 5, 2, 1, 0.5f, 0.2f, 0.1f, 0.05f, 0.02f, 0.01f };

        private readonly string _path;
        private readonly Dictionary<float, int> _content;
        /// <summary>The pieces taken in by the cash-in under way; null when none is.</summary>
        private List<float> _cashin;

        protected CashMachine()
        {
            _path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, GetType().Name + ".json");
            _content = File.Exists(_path) ? JsonSerializer.Deserialize<Dictionary<float, int>>(File.ReadAllText(_path)) : Denominations.ToDictionary(d => d, d => 0);
        }

        public event UpdatePayment UpdatePaymentEvent;
#pragma warning disable CS0067 // never raised: the machine has no fault
        public event Action<Exception> ErrorResultEvent;
#pragma warning restore CS0067

        public bool CanceledPayment { get; set; }

        public void Init()
        {
        }

        /// <summary>The customer inserts the amount while the till waits, as at a machine.</summary>
        public Task<PaymentResult> Payment(double amount)
        {
            return Task.Run(() =>
            {
                foreach (var piece in split(amount, null))
                    _content[piece.Key] += piece.Value;
                save("Pagamento " + amount.ToString("0.00"));
                UpdatePaymentEvent?.Invoke(amount, amount, 0, 0);
                return new PaymentResult { Result = true, Insert = amount };
            });
        }

        public void CancelPayment()
        {
        }

        /// <summary>
        /// Takes in, one a second, the pieces listed in the cash-in file, and reports the running
        /// total through UpdatePaymentEvent; a piece of no euro denomination is refused.
        /// </summary>
        public Task<CashResult> StartCashin()
        {
            var file = Path.ChangeExtension(_path, ".cashin");
            var pieces = File.Exists(file) ? File.ReadAllText(file).Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => float.Parse(p, CultureInfo.InvariantCulture)).Where(_content.ContainsKey).ToList() : new List<float>();
            File.Delete(file);
            var cashin = _cashin = new List<float>();
            Task.Run(async () =>
            {
                foreach (var piece in pieces)
                {
                    await Task.Delay(1000);
                    lock (_content)
                    {
                        if (_cashin != cashin)
                            return;
                        _content[piece]++;
                        cashin.Add(piece);
                        save("Versamento " + piece.ToString("0.00"));
                    }
                    var inserted = total(cashin.Select(p => new KeyValuePair<float, int>(p, 1)));
                    UpdatePaymentEvent?.Invoke(inserted, inserted, 0, 0);
                }
            });
            return Task.FromResult(new CashResult { Result = true });
        }

        public Task StopCashin()
        {
            lock (_content)
                _cashin = null;
            return Task.CompletedTask;
        }

        /// <summary>Gives back the pieces taken in by the cash-in under way.</summary>
        public Task CancelCashin()
        {
            lock (_content)
            {
                foreach (var piece in _cashin ?? new List<float>())
                    _content[piece]--;
                save("Versamento annullato");
                _cashin = null;
            }
            return Task.CompletedTask;
        }

        public Task<CashResult> CashoutAsync(CashOutRequest request)
        {
            var payable = part(false, null).Concat(part(true, null)).ToDictionary(p => p.Key, p => p.Value);
            var pieces = request.Pieces.Count > 0 ? request.Pieces.ToDictionary(p => (float)p.Key, p => p.Value) : split(request.TotalToSet, payable);
            var done = pieces != null && pieces.All(p => payable.TryGetValue(p.Key, out var held) && held >= p.Value);
            if (done)
            {
                foreach (var piece in pieces)
                    _content[piece.Key] -= piece.Value;
                save("Erogazione " + total(pieces).ToString("0.00"));
            }
            return Task.FromResult(new CashResult { Result = done });
        }

        public Task<TotalContentResponse> GetTotalContentAsync()
        {
            var content = new TotalContentResponse
            {
                Result = true,
                CoinPayable = part(false, false),
                NotePayable = part(true, false),
                CoinBank = part(false, true),
                NoteBank = part(true, true)
            };
            content.TotalPayableCoin = total(content.CoinPayable);
            content.TotalPayableNote = total(content.NotePayable);
            content.TotalBankCoin = total(content.CoinBank);
            content.TotalBankNote = total(content.NoteBank);
            content.TotalPayable = Math.Round(content.TotalPayableCoin + content.TotalPayableNote, 2);
            content.TotalBank = Math.Round(content.TotalBankCoin + content.TotalBankNote, 2);
            content.TotalCoin = Math.Round(content.TotalPayableCoin + content.TotalBankCoin, 2);
            content.TotalNote = Math.Round(content.TotalPayableNote + content.TotalBankNote, 2);
            content.TotalContent = Math.Round(content.TotalPayable + content.TotalBank, 2);
            return Task.FromResult(content);
        }

        public Task<CollectResult> Collect(bool onlyExceeded)
        {
            var taken = (onlyExceeded ? part(false, true).Concat(part(true, true)) : _content)
                .Where(p => p.Value > 0).ToDictionary(p => p.Key, p => p.Value);
            foreach (var piece in taken)
                _content[piece.Key] -= piece.Value;
            var result = new CollectResult
            {
                Result = true,
                CashIn = taken,
                TotalCoin = total(taken.Where(p => p.Key < 5)),
                TotalNote = total(taken.Where(p => p.Key >= 5))
            };
            result.TotalCashIn = Math.Round(result.TotalCoin + result.TotalNote, 2);
            save("Svuotamento " + result.TotalCashIn.ToString("0.00"));
            return Task.FromResult(result);
        }

        public Task<CashResult> Reset()
        {
            Logger.Info(GetType().Name + ": riavvio");
            return Task.FromResult(new CashResult { Result = true });
        }

        /// <summary>
        /// The pieces of the notes (from 5 up) or coins: those that can be paid out (bank false),
        /// those in the bank (true), or all of them (null).
        /// </summary>
        private Dictionary<float, int> part(bool notes, bool? bank)
        {
            return _content.Where(p => p.Key >= 5 == notes).ToDictionary(p => p.Key,
                p => bank == null ? p.Value : bank.Value ? Math.Max(p.Value - Level, 0) : Math.Min(p.Value, Level));
        }

        /// <summary>
        /// The amount in pieces, the largest first, out of <paramref name="held"/> (or of any
        /// number when null); null when they can't make it.
        /// </summary>
        private static Dictionary<float, int> split(double amount, Dictionary<float, int> held)
        {
            var cents = (long)Math.Round(amount * 100);
            var pieces = new Dictionary<float, int>();
            foreach (var denomination in Denominations)
            {
                var value = (long)Math.Round(denomination * 100);
                var count = (int)Math.Min(cents / value, held == null ? int.MaxValue : held.GetValueOrDefault(denomination));
                if (count > 0)
                {
                    pieces[denomination] = count;
                    cents -= count * value;
                }
            }
            return cents == 0 ? pieces : null;
        }

        private static double total(IEnumerable<KeyValuePair<float, int>> pieces)
        {
            return Math.Round(pieces.Sum(p => (double)p.Key * p.Value), 2);
        }

        private void save(string operation)
        {
            File.WriteAllText(_path, JsonSerializer.Serialize(_content));
            Logger.Info(GetType().Name + ": " + operation + ", contenuto " + total(_content).ToString("0.00"));
        }
    }
}
