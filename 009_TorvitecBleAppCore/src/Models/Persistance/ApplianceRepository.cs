/*
 * Loads and saves appliances through four typed storage managers, one for each persistable record
 * type, behind a single IAppliance repository. Fetch and FetchAsync read every store, turn each
 * record into an appliance with ToInstance, merge the results with Union and sort them with
 * Appliance.ApplianceComparer. PersistAsync and RemoveAsync choose a store from the appliance's
 * GetKind, wrap the appliance with that type's ForInstance, and pass both to a generic helper. Any
 * kind without its own branch goes to the Rollmatic2 store.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using Torvitec.App.Core.Interfaces;
using Torvitec.Core;
using Torvitec.BleApp.Core.Exceptions;

namespace Torvitec.BleApp.Core.Models.Persistance {
    public class ApplianceRepository : IRepository<IAppliance> {
        #region Private Data Members
        /// <summary>
        /// Each store holds only its own record type, so reads must visit all four and writes must
        /// choose exactly one.
        /// </summary>
        private readonly SAL.DynamicStorage.IDynamicStorageManager<PersistableHetsbtAppliance>        _hetsbtStorage;
        private readonly SAL.DynamicStorage.IDynamicStorageManager<PersistableSupraMatic4Appliance>  _supraMatic4Storage;
        private readonly SAL.DynamicStorage.IDynamicStorageManager<PersistableRollmatic2Appliance>   _rollMatic2Storage;
        private readonly SAL.DynamicStorage.IDynamicStorageManager<PersistableSilentDrive2Appliance> _silentDrive2Storage;
        #endregion
        #region Constructors and Destructor
        public ApplianceRepository(SAL.DynamicStorage.IDynamicStorageManager<PersistableHetsbtAppliance>        hetsbtStorage,
                                   SAL.DynamicStorage.IDynamicStorageManager<PersistableSupraMatic4Appliance>  supraMatic4Storage,
                                   SAL.DynamicStorage.IDynamicStorageManager<PersistableRollmatic2Appliance>   rollMatic2Storage,
                                   SAL.DynamicStorage.IDynamicStorageManager<PersistableSilentDrive2Appliance> silentDrive2Storage) {
            Guard.NotNull(hetsbtStorage, nameof(hetsbtStorage));
            Guard.NotNull(supraMatic4Storage, nameof(supraMatic4Storage));
            Guard.NotNull(rollMatic2Storage, nameof(rollMatic2Storage));
            Guard.NotNull(silentDrive2Storage, nameof(silentDrive2Storage));
            _hetsbtStorage = hetsbtStorage;
            _supraMatic4Storage = supraMatic4Storage;
            _rollMatic2Storage = rollMatic2Storage;
            _silentDrive2Storage = silentDrive2Storage;
        }
        #endregion
        #region Public Methods and Operators
        public IReadOnlyList<IAppliance> Fetch() {
            // Union drops items that are equal under the default equality comparer, and ToList is
            // what runs the lazy Select projections from the helpers.
            var list = Fetch(_hetsbtStorage).Union(Fetch(_supraMatic4Storage))
                                            .Union(Fetch(_rollMatic2Storage))
                                            .Union(Fetch(_silentDrive2Storage))
                                            .ToList();
            // Sorting is needed because the merged list follows store order: all Hetsbt records,
            // then SupraMatic4, Rollmatic2 and SilentDrive2.
            list.Sort(new Appliance.ApplianceComparer());
            return list;
        }
        public async Task<IReadOnlyList<IAppliance>> FetchAsync(CancellationToken cancellationToken = default) {
            // The token is checked only here and is not passed to the storage calls, so cancelling
            // later does not stop the reads.
            cancellationToken.ThrowIfCancellationRequested();
            // The stores are awaited one after another, in the same order as in Fetch, so the
            // merge sees the same order in both methods.
            var list = (await FetchAsync(_hetsbtStorage).ConfigureAwait(false)).Union(
                       (await FetchAsync(_supraMatic4Storage).ConfigureAwait(false))).Union(
                       (await FetchAsync(_rollMatic2Storage).ConfigureAwait(false))).Union(
                       (await FetchAsync(_silentDrive2Storage).ConfigureAwait(false))).ToList();
            list.Sort(new Appliance.ApplianceComparer());
            return list;
        }
        public Task PersistAsync(IAppliance instance, CancellationToken cancellationToken = default) {
            cancellationToken.ThrowIfCancellationRequested();
            // HETSBT, SupraMatic4 and SilentDrive2 each have a branch; every other kind, including
            // any kind added later, is saved as a Rollmatic2 record.
            return instance.GetKind() switch {
                Torvitec.App.Core.BlueConnect.Api.Devices.DeviceKind.HETSBT               => PersistAsync(instance, PersistableHetsbtAppliance.ForInstance(instance), _hetsbtStorage),
                Torvitec.App.Core.BlueConnect.Api.Devices.DeviceKind.SupraMatic4 => PersistAsync(instance, PersistableSupraMatic4Appliance.ForInstance(instance), _supraMatic4Storage),
                Torvitec.App.Core.BlueConnect.Api.Devices.DeviceKind.SilentDrive2 => PersistAsync(instance, PersistableSilentDrive2Appliance.ForInstance(instance), _silentDrive2Storage),
                _ => PersistAsync(instance, PersistableRollmatic2Appliance.ForInstance(instance), _rollMatic2Storage)
            };
        }
        public Task RemoveAsync(IAppliance instance, CancellationToken cancellationToken = default) {
            cancellationToken.ThrowIfCancellationRequested();
            // Uses the same kind-to-store mapping as PersistAsync, so an appliance is removed from
            // the store it was saved to; the record to remove is rebuilt from the instance with
            // ForInstance.
            return instance.GetKind() switch {
                Torvitec.App.Core.BlueConnect.Api.Devices.DeviceKind.HETSBT               => RemoveAsync(instance, PersistableHetsbtAppliance.ForInstance(instance), _hetsbtStorage),
                Torvitec.App.Core.BlueConnect.Api.Devices.DeviceKind.SupraMatic4 => RemoveAsync(instance, PersistableSupraMatic4Appliance.ForInstance(instance), _supraMatic4Storage),
                Torvitec.App.Core.BlueConnect.Api.Devices.DeviceKind.SilentDrive2 => RemoveAsync(instance, PersistableSilentDrive2Appliance.ForInstance(instance), _silentDrive2Storage),
                _ => RemoveAsync(instance, PersistableRollmatic2Appliance.ForInstance(instance), _rollMatic2Storage)
            };
        }
        #endregion
        #region Private Methods and Operators
        private async Task<IEnumerable<IAppliance>> FetchAsync<T>(SAL.DynamicStorage.IDynamicStorageManager<T> storage)
            where T : class, SAL.DynamicStorage.IStorageObject, IAppliancePersistable, new() {
            // The Select is lazy, so ToInstance runs only when the caller enumerates the result.
            return (await storage.GetAsync().ConfigureAwait(false)).Select(record => { return record.ToInstance(); });
        }
        private IEnumerable<IAppliance> Fetch<T>(SAL.DynamicStorage.IDynamicStorageManager<T> storage)
            where T : class, SAL.DynamicStorage.IStorageObject, IAppliancePersistable, new() {
            // This is the blocking counterpart of the async helper; records become appliances only
            // when the caller enumerates the result.
            return storage.Get().Select(record => { return record.ToInstance(); });
        }
        private Task PersistAsync<T>(IAppliance instance, T persistable, SAL.DynamicStorage.IDynamicStorageManager<T> storage)
            where T : class, SAL.DynamicStorage.IStorageObject, new() {
            // The record is written as a batch of one through SetAsync.
            return storage.SetAsync(new T[] { persistable });
        }
        private async Task RemoveAsync<T>(IAppliance instance, T persistable, SAL.DynamicStorage.IDynamicStorageManager<T> storage)
            where T : class, SAL.DynamicStorage.IStorageObject, new() {
            // A false result from the store becomes a RepositoryException naming the appliance's
            // DeviceId, so callers see a failed removal as an exception.
            if (!await storage.RemoveAsync(persistable)
                              .ConfigureAwait(false)) {
                throw new RepositoryException($"Failed to remove device with id {instance.DeviceId} from database");
            }
        }
        #endregion
    }
}
