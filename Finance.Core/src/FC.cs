/*
 * Keeps a ledger of named assets and liabilities with dated balance snapshots, computes net worth
 * per date, and converts the ledger to and from a plain DTO form for JSON. Entities must be
 * registered with AddEntity before any snapshot can refer to them, because AddSnapshot and
 * AddBalanceToSnapshot look each name up in the entity list. FCSerializer.ToDto rebuilds each
 * snapshot by asking GetBalance about every entity. FCDeserializer.FromDto replays AddEntity and
 * then AddSnapshot, in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Finance.Core
{
    public class FC
    {
        /// <summary>
        /// Names are unique because AddEntity rejects duplicates, so the first-match lookups
        /// elsewhere find the only match.
        /// </summary>
        private readonly List<FinancialEntity> _entities = new();
        /// <summary>
        /// Keys stay in ascending date order. They compare the full DateTime, time included, so two
        /// times on the same day are separate snapshots.
        /// </summary>
        private readonly SortedDictionary<DateTime, List<EntityBalance>> _snapshots = new();

        public void Clear()
        {
            // Clear only the snapshots and keep the defined entities and their interest rates.
            _snapshots.Clear();
        }

        public void ClearAll()
        {
            // Clear both snapshots and defined entities (back to empty state).
            _snapshots.Clear();
            _entities.Clear();
        }

        /// <summary>
        /// The name check is case-sensitive, so "Cash" and "cash" can both be added.
        /// </summary>
        public void AddEntity(string name, EntityType type, decimal interestRatePercent = 0m)
        {
            if (_entities.Any(e => e.Name == name))
                throw new InvalidOperationException($"Entity '{name}' already exists.");

            _entities.Add(new FinancialEntity(name, type, interestRatePercent));
        }

        /// <summary>
        /// Every name is checked while bal is built, and _snapshots is written only after the loop,
        /// so an unknown name throws before anything is stored. An empty dictionary gives an empty
        /// snapshot whose total is 0.
        /// </summary>
        public void AddSnapshot(DateTime date, Dictionary<string, decimal> balances)
        {
            if (_snapshots.ContainsKey(date))
                throw new InvalidOperationException($"Snapshot for {date:d} already exists.");

            var bal = new List<EntityBalance>();
            foreach (var kv in balances)
            {
                var entity = _entities.FirstOrDefault(e => e.Name == kv.Key);
                if (entity == null)
                    throw new InvalidOperationException($"Unknown entity '{kv.Key}'.");

                bal.Add(new EntityBalance(entity, kv.Value));
            }

            _snapshots[date] = bal;
        }

        public bool RemoveSnapshot(DateTime date)
        {
            return _snapshots.Remove(date);
        }

        /// <summary>
        /// Moves the same list object to the new key. It returns false, changing nothing, if the
        /// old date is missing or the new date is taken.
        /// </summary>
        public bool ChangeSnapshotDate(DateTime oldDate, DateTime newDate)
        {
            if (!_snapshots.TryGetValue(oldDate, out var balances))
                return false;

            if (_snapshots.ContainsKey(newDate))
                return false; // New date already exists

            _snapshots.Remove(oldDate);
            _snapshots[newDate] = balances;
            return true;
        }

        public bool UpdateBalance(DateTime date, string entityName, decimal newAmount)
        {
            if (!_snapshots.TryGetValue(date, out var balances))
                return false;

            // EntityBalance is immutable, so the amount changes by swapping the record. The
            // replacement goes to the end of the list, which changes enumeration order but not
            // totals.
            var existing = balances.FirstOrDefault(b => b.Entity.Name == entityName);
            if (existing == null)
                return false;

            // Replace the EntityBalance record with new amount
            balances.Remove(existing);
            balances.Add(new EntityBalance(existing.Entity, newAmount));
            return true;
        }

        /// <summary>
        /// Unlike AddSnapshot, this returns false instead of throwing when the date is missing, the
        /// entity is already in the snapshot, or the name is unregistered.
        /// </summary>
        public bool AddBalanceToSnapshot(DateTime date, string entityName, decimal amount)
        {
            if (!_snapshots.TryGetValue(date, out var balances))
                return false;

            if (balances.Any(b => b.Entity.Name == entityName))
                return false; // Entity already exists in snapshot

            var entity = _entities.FirstOrDefault(e => e.Name == entityName);
            if (entity == null)
                return false; // Unknown entity

            balances.Add(new EntityBalance(entity, amount));
            return true;
        }

        /// <summary>
        /// Copies the keys into a new list, so a list already returned doesn't change when
        /// snapshots are later added or removed.
        /// </summary>
        public IReadOnlyList<DateTime> SnapshotDates => _snapshots.Keys.ToList().AsReadOnly();

        /// <summary>
        /// Get the total net worth for a snapshot date: assets - liabilities.
        /// </summary>
        public decimal GetTotal(DateTime date)
        {
            // Throwing keeps a missing date from being read as zero net worth. Example: an Asset
            // of 300000 and a Liability of 200000 give 300000 - 200000 = 100000.
            if (!_snapshots.TryGetValue(date, out var balances))
                throw new InvalidOperationException("Snapshot not found.");

            // Sum assets (positive) and subtract liabilities
            return balances.Sum(b => b.Entity.Type == EntityType.Asset ? b.Amount : -b.Amount);
        }

        /// <summary>
        /// Throws both for a missing date and for an entity that has no balance in the snapshot;
        /// ToDto relies on catching the second case.
        /// </summary>
        public decimal GetBalance(DateTime date, string entityName)
        {
            if (!_snapshots.TryGetValue(date, out var balances))
                throw new InvalidOperationException("Snapshot not found.");

            var balance = balances.FirstOrDefault(b => b.Entity.Name == entityName);
            if (balance == null)
                throw new InvalidOperationException($"Entity '{entityName}' not found in snapshot.");

            return balance.Amount;
        }

        public IReadOnlyList<FinancialEntity> Entities => _entities.AsReadOnly();
    }

    public class FinancialEntity
    {
        public string Name { get; }
        public EntityType Type { get; }
        /// <summary>
        /// Stored and serialized, but GetTotal doesn't use it.
        /// </summary>
        public decimal InterestRate { get; } // Interest rate in percentage (e.g., 5.25 for 5.25%)

        public FinancialEntity(string name, EntityType type, decimal interestRatePercent = 0m)
        {
            Name = name;
            Type = type;
            InterestRate = interestRatePercent;
        }
    }

    /// <summary>
    /// The sign of Amount isn't read here; GetTotal uses Entity.Type to decide whether to add or
    /// subtract it.
    /// </summary>
    public class EntityBalance
    {
        public FinancialEntity Entity { get; }
        public decimal Amount { get; }

        public EntityBalance(FinancialEntity entity, decimal amount)
        {
            Entity = entity;
            Amount = amount;
        }
    }

    // --- Serialization helpers ---

    public class LedgerDto
    {
    public List<EntityDto> Entities { get; set; } = new();
    public List<SnapshotDto> Snapshots { get; set; } = new();
    }

    public class EntityDto
    {
        public string Name { get; set; } = "";
        public EntityType Type { get; set; }
        public decimal InterestRate { get; set; } = 0m; // annual percent
    }

    public class SnapshotDto
    {
        public DateTime Date { get; set; }
        public Dictionary<string, decimal> Balances { get; set; } = new();
    }

    public static class FCSerializer
    {
        /// <summary>
        /// A snapshot gets only the entities that have a balance in it, so an absent entity is left
        /// out rather than written as 0, and a round trip keeps that difference.
        /// </summary>
        public static LedgerDto ToDto(FC fc)
        {
            var dto = new LedgerDto();

            foreach (var e in fc.Entities)
            {
                dto.Entities.Add(new EntityDto { Name = e.Name, Type = e.Type, InterestRate = e.InterestRate });
            }

            foreach (var date in fc.SnapshotDates)
            {
                var snap = new SnapshotDto { Date = date };
                foreach (var e in fc.Entities)
                {
                    try
                    {
                        snap.Balances[e.Name] = fc.GetBalance(date, e.Name);
                    }
                    catch (InvalidOperationException)
                    {
                        // Entity has no balance in this snapshot
                    }
                }
                dto.Snapshots.Add(snap);
            }

            return dto;
        }

        /// <summary>
        /// With default options, EntityType is written as its number, Asset 0 and Liability 1.
        /// </summary>
        public static byte[] SerializeLedger(LedgerDto dto)
        {
            var options = new System.Text.Json.JsonSerializerOptions { WriteIndented = true };
            return System.Text.Json.JsonSerializer.SerializeToUtf8Bytes(dto, options);
        }
    }

    public static class FCDeserializer
    {
        /// <summary>
        /// Entities go in first because AddSnapshot rejects unknown names. A duplicate entity name
        /// or date in the DTO makes AddEntity or AddSnapshot throw.
        /// </summary>
        public static FC FromDto(LedgerDto dto)
        {
            var fc = new FC();
            foreach (var e in dto.Entities)
            {
                fc.AddEntity(e.Name, e.Type, e.InterestRate);
            }

            foreach (var snap in dto.Snapshots)
            {
                fc.AddSnapshot(snap.Date, snap.Balances);
            }

            return fc;
        }
    }

    /// <summary>
    /// Only Asset adds to GetTotal; any other value is subtracted.
    /// </summary>
    public enum EntityType
    {
        Asset,
        Liability
    }
}
