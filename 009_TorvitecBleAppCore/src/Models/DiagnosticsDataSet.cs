/*
 * Gathers a device's diagnostics into lists and counters for the diagnostics screen. The
 * AddNewDiagnosticsDataSet overloads sort incoming items by kind. Errors and hints are prepended,
 * service data is appended, and known service types update counters, timestamps and learning-trip
 * entries. GetDiagnosticsDataSetModel exports the state to a DiagnosticsDataSetModel, and
 * ReadDiagnosticsDataSetModel restores it from one. Both share the same list and dictionary
 * instances rather than copying them, so a later change made through either object shows in the
 * other.
 */
using Torvitec.App.Core.Models.DiagnosticModels;
using Torvitec.Core;
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;
using System;
using System.Collections.Generic;

namespace Torvitec.BleApp.Core.Models
{
    /// <summary>
    /// Presentation model of the diagnostics screen
    /// </summary>
    public class DiagnosticsDataSet
    {
        #region PrivateAttributes

        private List<BaseDiagnosticsDataItemModel> _diagnosticsDataHints;
        private List<BaseDiagnosticsDataItemModel> _errors;
        private List<BaseDiagnosticsDataItemModel> _serviceData;
        private SortedDictionary<byte, SortedSet<short>> _settings;
        private List<BaseDiagnosticsDataItemModel> _lastLearningTrips;
        /// <summary>
        /// Set to construction time. Only ReadDiagnosticsDataSetModel replaces it.
        /// </summary>
        private DateTime _lastDataRequest = DateTime.Now;
        private uint _operatingHours;
        /// <summary>
        /// None of the add methods change this. Only the test constructor and
        /// ReadDiagnosticsDataSetModel set it.
        /// </summary>
        private uint _doorCyclesTotal = 0;
        private uint _completeDoorCycles;
        private uint _incompleteDoorCycles;
        private uint _factoryResetCounter;
        private DateTime _comissioning;
        private DateTime _lastFactoryReset;
        #endregion

        #region PublicProperties
        public DateTime LastDataRequest { get => _lastDataRequest; }
        public DateTime Comissioning { get => _comissioning; }
        /// <summary>
        /// Formatted for display, so a value of 10 becomes "10 h".
        /// </summary>
        public string OperatingHours { get => _operatingHours.ToString() + " h";}
        public uint IncompleteDoorCycles { get => _incompleteDoorCycles; }
        public uint CompleteDoorCycles { get => _completeDoorCycles; }
        public uint FactoryResetCounter { get => _factoryResetCounter; }
        public DateTime LastFactoryReset { get => _lastFactoryReset; }
        /// <summary>
        /// The two software version strings are not part of DiagnosticsDataSetModel, so export and
        /// restore leave them out.
        /// </summary>
        public string SoftwareVersionControlUnit { get; set; }
        public string SoftwareVersionDisplay { get; set; }
        public List<BaseDiagnosticsDataItemModel> Errors { get => _errors; }
        public List<BaseDiagnosticsDataItemModel> ServiceData { get => _serviceData; }
        public List<BaseDiagnosticsDataItemModel> DiagnosticsDataHints { get => _diagnosticsDataHints; }
        public SortedDictionary<byte, SortedSet<short>> Settings { get => _settings; }
        public List<BaseDiagnosticsDataItemModel> LastLearningTrips { get => _lastLearningTrips; }
        #endregion

        #region Constructor        
        /// <summary>
        /// for Testing only
        /// </summary>
        public DiagnosticsDataSet(bool noErrors)
        {
            // This constructor leaves _serviceData, _lastLearningTrips and _settings null. The
            // overloads that append to service data or learning trips then have no list to add to
            // until ReadDiagnosticsDataSetModel supplies one.
            _comissioning = new DateTime(2019, 10, 2);
            _operatingHours = 10;
            _doorCyclesTotal = 100005;
            _completeDoorCycles = 50;
            _incompleteDoorCycles = 1000005;
            _factoryResetCounter = 50;
            _lastFactoryReset = new DateTime(2019, 10, 2);
            // The flag selects between an empty error list and three sample errors. Each case gets
            // one sample hint, with a last argument of 7 or 9.
            if (noErrors)
            {
                _errors = new List<BaseDiagnosticsDataItemModel>();
                _diagnosticsDataHints = new List<BaseDiagnosticsDataItemModel>();
                _diagnosticsDataHints.Add(new DiagnosticsDataHintItemModel(480, 3988, 7));
            }
            else
            {
                _errors = new List<BaseDiagnosticsDataItemModel>();
                _errors.Add(new DiagnosticsServiceErrorDataItemModel("Unbekannter Fehler", "12.10.2019 um 15:54 Uhr", DiagnosticsDataRepresentationType.ERROR));
                _errors.Add(new DiagnosticsServiceErrorDataItemModel("Unbekannter Fehler", "12.10.2019 um 15:54 Uhr", DiagnosticsDataRepresentationType.ERROR));
                _errors.Add(new DiagnosticsServiceErrorDataItemModel("Unbekannter Fehler:Dieser Fehler ist uns nicht bekannt.", "12.10.2019 um 15:54 Uhr", DiagnosticsDataRepresentationType.ERROR));

                _diagnosticsDataHints = new List<BaseDiagnosticsDataItemModel>();
                _diagnosticsDataHints.Add(new DiagnosticsDataHintItemModel(480, 3988, 9));
            }

        }

        /// <summary>
        /// Creates all four lists empty so every add overload can run. _settings stays null until
        /// AddDeviceSettings or ReadDiagnosticsDataSetModel sets it.
        /// </summary>
        public DiagnosticsDataSet()
        {
            _errors = new List<BaseDiagnosticsDataItemModel>();
            _serviceData = new List<BaseDiagnosticsDataItemModel>();
            _diagnosticsDataHints = new List<BaseDiagnosticsDataItemModel>();
            _lastLearningTrips = new List<BaseDiagnosticsDataItemModel>();
        }
        #endregion

        #region PublicMethods

        /// <summary>
        /// List&lt;T&gt; is invariant, so the compiler picks among the overloads by the list's
        /// static element type. This overload only receives lists typed as the base model. ERRORS
        /// items that are not DiagnosticsServiceErrorDataItemModel are dropped, and every
        /// non-ERRORS item goes to service data.
        /// </summary>
        public void AddNewDiagnosticsDataSet(List<BaseDiagnosticsDataItemModel> baseDiagnosticsDataItemModel)
        {
            foreach(BaseDiagnosticsDataItemModel item in baseDiagnosticsDataItemModel)
            {
                if(item.DiagnosticsDataType == DiagnosticsDataType.ERRORS)
                {
                    if(item is DiagnosticsServiceErrorDataItemModel)
                    {
                        // Inserting at index 0 reverses the batch. Adding [e1, e2] leaves _errors
                        // as [e2, e1, older entries].
                        _errors.Insert(0, item);
                    }
                }
                else
                {
                    _serviceData.Add(item);
                }
            }
        }

        /// <summary>
        /// Appends every item to service data and copies recognised service types into the counters
        /// and timestamps. If a type occurs twice, the later item wins. Items of other types are
        /// kept only in service data.
        /// </summary>
        public void AddNewDiagnosticsDataSet(List<DiagnosticsServiceDataItemModel> serviceData)
        {
            // These defaults survive when the batch lacks the matching items. A missing force trip
            // gets DateTime.MaxValue, a missing position trip gets DateTime.MinValue, and both get
            // 0 cycles.
            DateTime tmpLastForceLearningTrip = DateTime.MaxValue;
            uint tmpLastForceLearningTripDoorCycles = 0;
            DateTime tmpLastPosLearningTrip = DateTime.MinValue;
            uint tmpLastPosLearningTripDoorCycles = 0;

            foreach (DiagnosticsServiceDataItemModel item in serviceData)
            {
                
                _serviceData.Add(item);
                switch (item.GetServiceType())
                {
                    case ServiceType.OperationTime:
                        {
                            _operatingHours = item.GetServiceDataValue();
                            break;
                        }
                    case ServiceType.CompleteDoorCycles:
                        {
                            _completeDoorCycles = item.GetServiceDataValue();
                            break;
                        }
                    case ServiceType.IncompleteDoorCycles:
                        {
                            _incompleteDoorCycles = item.GetServiceDataValue();
                            break;
                        }
                    case ServiceType.TimeCommissioning:
                        {
                            _comissioning = item.GetTimestamp();
                            break;
                        }
                    case ServiceType.FactoryReset:
                        {
                            _lastFactoryReset = item.GetTimestamp();
                            break; 
                        }
                    case ServiceType.FactoryResetCounter:
                        {
                            _factoryResetCounter = item.GetServiceDataValue();
                            break;
                        }
                    case ServiceType.DoorCyclesLastLearningTripForce:
                        {
                            tmpLastForceLearningTripDoorCycles = item.GetServiceDataValue();
                            break;
                        }
                    case ServiceType.TimeLastLearningTripForce:
                        {
                            tmpLastForceLearningTrip = item.GetTimestamp();
                            break;
                        }
                    case ServiceType.DoorCyclesLastLearningTripPosition:
                        {
                            tmpLastPosLearningTripDoorCycles = item.GetServiceDataValue();
                            break;
                        }
                    case ServiceType.TimeLastLearningTripPosition:
                        {
                            tmpLastPosLearningTrip = item.GetTimestamp();
                            break;
                        }
                }
            }
            // Each call appends exactly one force entry and then one position entry. Repeated
            // calls add another pair rather than replacing the earlier ones.
            _lastLearningTrips.Add(new DiagnosticsLearningTripItemModel(tmpLastForceLearningTripDoorCycles, tmpLastForceLearningTrip, LearningTripType.FORCE));
            _lastLearningTrips.Add(new DiagnosticsLearningTripItemModel(tmpLastPosLearningTripDoorCycles, tmpLastPosLearningTrip, LearningTripType.POSITION));
        }

        public void AddNewDiagnosticsDataSet(List<DiagnosticsServiceErrorDataItemModel> errors)
        {
            foreach(DiagnosticsServiceErrorDataItemModel item in errors)
            {
                // Prepends each error, so the batch ends up first in the list but in reverse
                // order.
                _errors.Insert(0, item);
            }
        }

        public void AddNewDiagnosticsDataSet(List<DiagnosticsDataHintItemModel> hints)
        {
            foreach (DiagnosticsDataHintItemModel item in hints)
            {
                // Same prepend rule as errors: [h1, h2] ends up as [h2, h1, older hints].
                _diagnosticsDataHints.Insert(0, item);
            }
        }

        public void AddDeviceSettings(SortedDictionary<byte, SortedSet<short>> settings)
        {
            // Keeps the caller's dictionary instance and replaces any earlier settings.
            _settings = settings;
        }

        public DiagnosticsDataSetModel GetDiagnosticsDataSetModel()
        {
            // The new model holds the same list and dictionary references as this object.
            return new DiagnosticsDataSetModel
            {
                Comissioning = _comissioning,
                CompleteDoorCycles = _completeDoorCycles,
                DoorCyclesTotal = _doorCyclesTotal,
                Errors = _errors,
                FactoryResetCounter = _factoryResetCounter,
                IncompleteDoorCycles = _incompleteDoorCycles,
                LastDataRequest = _lastDataRequest,
                LastFactoryReset = _lastFactoryReset,
                LastLearningTrips = _lastLearningTrips,
                OperatingHours = _operatingHours,
                ServiceData = _serviceData,
                Settings = _settings,
                DiagnosticsDataHints = _diagnosticsDataHints
            };
        }

        public void ReadDiagnosticsDataSetModel(DiagnosticsDataSetModel diagnosticsDataSetModel)
        {
            // The argument is checked before any field is touched, so the state is never half
            // overwritten by this check.
            Guard.NotNull(diagnosticsDataSetModel, nameof(diagnosticsDataSetModel));

            _lastDataRequest = diagnosticsDataSetModel.LastDataRequest;
            _comissioning = diagnosticsDataSetModel.Comissioning;
            // The restored lists become this object's working lists. Later adds go into the
            // model's instances, and null lists in the model stay null here.
            _diagnosticsDataHints = diagnosticsDataSetModel.DiagnosticsDataHints;
            _errors = diagnosticsDataSetModel.Errors;
            _serviceData = diagnosticsDataSetModel.ServiceData;
            _settings = diagnosticsDataSetModel.Settings;
            _lastLearningTrips = diagnosticsDataSetModel.LastLearningTrips;
            _operatingHours = diagnosticsDataSetModel.OperatingHours;
            _doorCyclesTotal = diagnosticsDataSetModel.DoorCyclesTotal;
            _completeDoorCycles = diagnosticsDataSetModel.CompleteDoorCycles;
            _incompleteDoorCycles = diagnosticsDataSetModel.IncompleteDoorCycles;
            _factoryResetCounter = diagnosticsDataSetModel.FactoryResetCounter;
            _comissioning = diagnosticsDataSetModel.Comissioning;
            _lastFactoryReset = diagnosticsDataSetModel.LastFactoryReset;
        }
        #endregion
    }
}
