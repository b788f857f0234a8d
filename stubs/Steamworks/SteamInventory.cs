// Stand-in for the Steam client: definitions from items.txt next to the assembly, held items in <StandInFolder>/inventory.txt, purchases answered through SteamUser.OnMicroTxnAuthorizationResponse.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Steamworks.Data;

namespace Steamworks
{
    public static class SteamInventory
    {
        private sealed class Order
        {
            public AppId App;
            public int[] DefIds;
            public bool Approved;
        }

        private static InventoryDef[] definitions;
        private static bool approveNextOrder;
        private static readonly Dictionary<ulong, Order> PendingOrders = new Dictionary<ulong, Order>();

        /// <summary>
        /// The currency is fixed in this stub, while Steam reports the currency of the user's own
        /// account.
        /// </summary>
        public static string Currency => "USD";

        /// <summary>
        /// Unlike Steam, no price request is sent here. Callers get a copy of definitions cached
        /// until ResetStandIn.
        /// </summary>
        public static Task<InventoryDef[]> GetDefinitionsWithPricesAsync()
        {
            SteamClient.EnsureInitialised();
            return Task.FromResult((InventoryDef[])Definitions().Clone());
        }

        /// <summary>The items the user holds (none at first).</summary>
        public static Task<InventoryResult?> GetAllItemsAsync()
        {
            SteamClient.EnsureInitialised();
            lock (StandInStore.Gate) return Task.FromResult<InventoryResult?>(new InventoryResult(ReadInventory().ToArray()));
        }

        /// <summary>Refused as for a player's account: returns null and grants nothing.</summary>
        public static Task<InventoryResult?> GenerateItemAsync(InventoryDef target, int amount)
        {
            SteamClient.EnsureInitialised();
            return Task.FromResult<InventoryResult?>(null);
        }

        /// <summary>
        /// Opens an order and returns its id; the answer arrives later through SteamUser.OnMicroTxnAuthorizationResponse,
        /// posted to the caller's SynchronizationContext (the host's frame loop runs it).
        /// Orders are unpaid unless StandInApproveNextOrder was called first. Null for a missing or unknown definition.
        /// </summary>
        public static Task<InventoryPurchaseResult?> StartPurchaseAsync(InventoryDef[] items)
        {
            SteamClient.EnsureInitialised();
            if (items == null || items.Length == 0) return Task.FromResult<InventoryPurchaseResult?>(null);
            var defIds = new int[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i] == null || FindDefinition(items[i].Id) == null) return Task.FromResult<InventoryPurchaseResult?>(null);
                defIds[i] = items[i].Id;
            }

            ulong orderId = StandInStore.NextId("order");
            ulong transId = StandInStore.NextId("transaction");
            lock (PendingOrders)
            {
                PendingOrders[orderId] = new Order { App = SteamClient.AppIdValue, DefIds = defIds, Approved = approveNextOrder };
                approveNextOrder = false;
            }

            SynchronizationContext.Current.Post(_ => AnswerOrder(orderId), null);

            return Task.FromResult<InventoryPurchaseResult?>(new InventoryPurchaseResult { OrderID = orderId, TransID = transId });
        }

        /// <summary>Test only: the next order opened by StartPurchaseAsync is approved (its items granted). Used up by one order.</summary>
        public static void StandInApproveNextOrder()
        {
            lock (PendingOrders) approveNextOrder = true;
        }

        internal static void ResetState()
        {
            lock (PendingOrders)
            {
                PendingOrders.Clear();
                approveNextOrder = false;
                definitions = null;
            }
        }

        // Grants an approved order's items first, then raises the callback. Orders dropped by ResetStandIn, or
        // answered after Shutdown, are discarded.
        private static void AnswerOrder(ulong orderId)
        {
            Order order;
            lock (PendingOrders)
            {
                if (!PendingOrders.Remove(orderId, out order)) return;
            }
            if (!SteamClient.IsInitialised) return;
            if (order.Approved) GrantItems(order.DefIds);
            SteamUser.RaiseMicroTxnAuthorizationResponse(order.App, orderId, order.Approved);
        }

        private static InventoryDef[] Definitions()
        {
            lock (PendingOrders)
            {
                if (definitions != null) return definitions;
                var list = new List<InventoryDef>();
                foreach (string line in StandInStore.ReadAppFile("items.txt"))
                {
                    string[] f = line.Split('\t');
                    if (f.Length >= 3 && int.TryParse(f[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out int id)
                        && int.TryParse(f[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out int price))
                        list.Add(new InventoryDef(id, f[1].Trim(), price));
                }
                return definitions = list.ToArray();
            }
        }

        private static InventoryDef FindDefinition(int id)
        {
            foreach (InventoryDef def in Definitions())
                if (def.Id == id) return def;
            return null;
        }

        private static string InventoryPath => StandInStore.PathOf("inventory.txt");

        // inventory.txt: one held item a line, "<instance id>\t<definition id>".
        private static List<InventoryItem> ReadInventory()
        {
            var held = new List<InventoryItem>();
            foreach (string line in StandInStore.ReadLines(InventoryPath))
            {
                string[] f = line.Split('\t');
                if (f.Length >= 2 && ulong.TryParse(f[0], NumberStyles.None, CultureInfo.InvariantCulture, out ulong instance)
                    && int.TryParse(f[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out int def))
                    held.Add(new InventoryItem(instance, def));
            }
            return held;
        }

        private static void WriteInventory(List<InventoryItem> held)
        {
            var lines = new List<string>();
            foreach (InventoryItem item in held)
                lines.Add(item.InstanceId.ToString(CultureInfo.InvariantCulture) + "\t" + item.DefId.Value.ToString(CultureInfo.InvariantCulture));
            File.WriteAllLines(InventoryPath, lines);
        }

        private static void GrantItems(int[] defIds)
        {
            lock (StandInStore.Gate)
            {
                List<InventoryItem> held = ReadInventory();
                foreach (int def in defIds) held.Add(new InventoryItem(StandInStore.NextId("item"), def));
                WriteInventory(held);
            }
        }

        internal static bool RemoveItem(ulong instanceId)
        {
            lock (StandInStore.Gate)
            {
                List<InventoryItem> held = ReadInventory();
                int index = held.FindIndex(i => i.InstanceId == instanceId);
                if (index < 0) return false;
                held.RemoveAt(index);
                WriteInventory(held);
                return true;
            }
        }
    }
}
