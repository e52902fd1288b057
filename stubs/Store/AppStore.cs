// Stand-in for the app store that the game buys through (Products), written for this game's calls.
// It answers every purchase unpaid and offers no prices, unless a test's own call (SetPaid,
// SetPrice) says otherwise; nothing in the game sets them.
using System.Collections.Generic;

namespace Store
{
    /// <summary>
    /// The store: prices by product id, and purchases answered in the order they were made.
    /// </summary>
    public static class AppStore
    {
        private static readonly Dictionary<string, string> prices = new Dictionary<string, string>();
        private static readonly Queue<KeyValuePair<string, bool>> answers = new Queue<KeyValuePair<string, bool>>();
        private static bool paid = false;

        /// <summary>
        /// Price texts by product id; empty unless a test has set some.
        /// </summary>
        public static IReadOnlyDictionary<string, string> Prices
        {
            get { return prices; }
        }

        /// <summary>
        /// Asks to buy productId; the answer (paid or not) waits for TryGetAnswer.
        /// </summary>
        public static void Purchase(string productId)
        {
            answers.Enqueue(new KeyValuePair<string, bool>(productId, paid));
        }

        /// <summary>
        /// Takes the oldest answer not yet taken; false when there is none.
        /// </summary>
        public static bool TryGetAnswer(out string productId, out bool wasPaid)
        {
            if (answers.Count == 0)
            {
                productId = null;
                wasPaid = false;
                return false;
            }
            KeyValuePair<string, bool> answer = answers.Dequeue();
            productId = answer.Key;
            wasPaid = answer.Value;
            return true;
        }

        // For tests only.

        /// <summary>
        /// Whether purchases made from now on are answered paid.
        /// </summary>
        public static void SetPaid(bool value)
        {
            paid = value;
        }

        public static void SetPrice(string productId, string price)
        {
            prices[productId] = price;
        }

        /// <summary>
        /// Back to the start: unpaid, no prices, no answers waiting.
        /// </summary>
        public static void Reset()
        {
            paid = false;
            prices.Clear();
            answers.Clear();
        }
    }
}
