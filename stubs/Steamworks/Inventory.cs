// Stand-in for the Steam client: inventory value types (definitions, held items, results, ids).
using System;
using System.Threading.Tasks;
using Steamworks.Data;

namespace Steamworks
{
    /// <summary>An item definition read from items.txt (Id, name, price in cents).</summary>
    public class InventoryDef
    {
        internal InventoryDef(int id, string name, int localPrice)
        {
            Id = id;
            Name = name;
            LocalPrice = localPrice;
        }

        public int Id { get; }
        public string Name { get; }
        /// <summary>Price in cents of SteamInventory.Currency.</summary>
        public int LocalPrice { get; }

        public override string ToString() => Id + " " + Name;
    }

    /// <summary>One held item: its own instance id and its definition.</summary>
    public struct InventoryItem
    {
        internal InventoryItem(ulong instanceId, InventoryDefId defId)
        {
            InstanceId = instanceId;
            DefId = defId;
        }

        internal ulong InstanceId { get; }
        public InventoryDefId DefId { get; }

        /// <summary>Removes this held item; the result holds the consumed item, or null when it is not held.</summary>
        public Task<InventoryResult?> ConsumeAsync(int amount = 1)
        {
            SteamClient.EnsureInitialised();
            if (amount < 1 || !SteamInventory.RemoveItem(InstanceId)) return Task.FromResult<InventoryResult?>(null);
            return Task.FromResult<InventoryResult?>(new InventoryResult(new[] { this }));
        }

        public override string ToString() => InstanceId + " (def " + DefId + ")";
    }

    public struct InventoryResult : IDisposable
    {
        private readonly InventoryItem[] items;

        internal InventoryResult(InventoryItem[] items) { this.items = items; }

        public int ItemCount => items == null ? 0 : items.Length;

        public InventoryItem[] GetItems(bool includeProperties = false)
            => items == null ? new InventoryItem[0] : (InventoryItem[])items.Clone();

        public void Dispose() { }
    }
}

namespace Steamworks.Data
{
    public struct InventoryDefId : IEquatable<InventoryDefId>
    {
        public int Value;

        public static implicit operator InventoryDefId(int value) => new InventoryDefId { Value = value };
        public static bool operator ==(InventoryDefId a, InventoryDefId b) => a.Value == b.Value;
        public static bool operator !=(InventoryDefId a, InventoryDefId b) => a.Value != b.Value;
        public bool Equals(InventoryDefId other) => Value == other.Value;
        public override bool Equals(object obj) => obj is InventoryDefId other && Equals(other);
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
    }

    public struct InventoryPurchaseResult
    {
        public ulong OrderID;
        public ulong TransID;
    }
}
