/*
 * Gathers one device's diagnostic readings into counters, timestamps and lists, and converts them
 * to and from DiagnosticsDataSetModel. The parameterless constructor starts empty, while the bool
 * constructor fills fixed sample values. The AddNewDiagnosticsDataSet overloads sort incoming
 * items by type. Errors and service indicators are put at the front, service data is appended, and
 * service items also set the matching counters and add two learning-trip entries.
 * GetDiagnosticsDataSetModel and ReadDiagnosticsDataSetModel pass the list objects themselves, not
 * copies, so a model and a set built from it share their lists.
 */
using Torvitec.App.Core;
using Torvitec.App.Core.DiagnosticModels;
using Torvitec.App.Core.Extensions;
using Torvitec.App.Core.Models.DiagnosticModels;
using Torvitec.Core;
using AmplitudeLibrary.Api;
using System.Collections.Generic;
using System;

namespace Torvitec.BleApp.Core.Models.DiagnosticData
{
    public class DiagnosticsDataSet
    {
        public DateTime LastDataRequest { get => _lastDataRequest; }

        public DateTime Comissioning { get => _comissioning; }

        /// <summary>
        /// Formats the stored hours with a unit suffix; a value of 10 gives "10 h".
        /// </summary>
        public string OperatingHours { get => _operatingHours + " h"; }

        public uint IncompleteDoorCycles { get => _incompleteDoorCycles; }

        public uint CompleteDoorCycles { get => _completeDoorCycles; }

        public uint FactoryResetCounter { get => _factoryResetCounter; }

        public DateTime LastFactoryReset { get => _lastFactoryReset; } 

        public string SoftwareVersionControlUnit { get; set; }

        public string SoftwareVersionDisplay { get; set; }

        /// <summary>
        /// Set only from outside or by ReadDiagnosticsDataSetModel; no AddNewDiagnosticsDataSet
        /// overload changes it.
        /// </summary>
        public EngineType EngineType { get; set; }

        public IList<BaseDiagnosticsDataItemModel> Errors { get => _errors; }

        public IList<BaseDiagnosticsDataItemModel> ServiceData { get => _serviceData; }

        public IList<BaseDiagnosticsDataItemModel> ServiceIndicators { get => _serviceIndicators; }

        /// <summary>
        /// Null until AddDeviceSettings or ReadDiagnosticsDataSetModel assigns it, since neither
        /// constructor creates it; keys are bytes and each holds a sorted set of shorts.
        /// </summary>
        public SortedDictionary<Byte, SortedSet<short>> Settings { get => _settings; }

        public List<BaseDiagnosticsDataItemModel> LastLearningTrips { get => _lastLearningTrips; }

        private IList<BaseDiagnosticsDataItemModel> _serviceIndicators;

        private IList<BaseDiagnosticsDataItemModel> _errors;

        private IList<BaseDiagnosticsDataItemModel> _serviceData;

        private SortedDictionary<Byte, SortedSet<short>> _settings;

        private List<BaseDiagnosticsDataItemModel> _lastLearningTrips;
        
        private DateTime _lastDataRequest;

        private uint _operatingHours;                  // Operating hours (Betriebsstunden)

        /// <summary>
        /// No property exposes this total; it leaves the class only through
        /// GetDiagnosticsDataSetModel, and only the sample constructor and
        /// ReadDiagnosticsDataSetModel set it.
        /// </summary>
        private uint _doorCyclesTotal;                 // Complete and incomplete door cycles via radio (Anzahl Funkbetätigungen (vollständig and unvollständig))

        private uint _completeDoorCycles;              // Complete door cycles via radio (Anzahl Funkbetätigungen (vollständig))

        private uint _incompleteDoorCycles;            // Incomplete door cycles via radio (Anzahl Funkbetätigungen (unvollständig))

        private uint _factoryResetCounter;             // Factory reset counter (Anzahl Werksresets)

        private DateTime _comissioning;                // Timestamp factory setup (Zeitpunkt der Werkseinstellung)

        private DateTime _lastFactoryReset;            // Timestap last factory setup (Zeitpunkt des letzten Werksresets)

        /// <summary>
        /// Builds a fixed sample set. With noErrors false it adds three error entries, the first
        /// marked AllFine, and one indicator due after 360 days. With noErrors true the error list
        /// is empty and the single indicator is due after 10000 door cycles. _serviceData,
        /// _lastLearningTrips and _settings stay null here, so the overloads that append to them
        /// need the parameterless constructor or a read first.
        /// </summary>
        public DiagnosticsDataSet(bool noErrors)
        {
            _lastDataRequest = DateTime.Now;
            _comissioning = new DateTime(2019, 10, 2, 0, 0, 0);
            _operatingHours = 10U;
            _doorCyclesTotal = 100005U;
            _completeDoorCycles = 50U;
            _incompleteDoorCycles = 1000005U;
            _factoryResetCounter = 50U;
            _lastFactoryReset = new DateTime(2019, 10, 2, 0, 0, 0);

            if (!noErrors)
            {
                _errors = new List<BaseDiagnosticsDataItemModel>();
                _errors.Add(new DiagnosticsServiceErrorDataItemModel("Unbekannter Fehler", "12.10.2019 um 15:54 Uhr", DiagnosticsDataRepresentationType.AllFine));
                _errors.Add(new DiagnosticsServiceErrorDataItemModel("Unbekannter Fehler", "12.10.2019 um 15:54 Uhr", DiagnosticsDataRepresentationType.Error));
                _errors.Add(new DiagnosticsServiceErrorDataItemModel("Unbekannter Fehler:Dieser Fehler ist uns nicht bekannt.", "12.10.2019 um 15:54 Uhr", DiagnosticsDataRepresentationType.Error));

                _serviceIndicators = new List<BaseDiagnosticsDataItemModel>();
                _serviceIndicators.Add(new DiagnosticsDataServiceIndicatorModel(480, 3988, new DiagnosticDataServiceIndicatorCondition()
                {
                    DiagnosticsDataServiceIndicatorType = DiagnosticsDataServiceIndicatorType.ServiceAtTimeStamp,
                    ServiceAtDays = 360U,
                    ServiceAtDoorCyles = 0L
                }));
            }
            else
            {
                _errors = new List<BaseDiagnosticsDataItemModel>();

                _serviceIndicators = new List<BaseDiagnosticsDataItemModel>();
                _serviceIndicators.Add(new DiagnosticsDataServiceIndicatorModel(480, 3988, new DiagnosticDataServiceIndicatorCondition()
                {
                    DiagnosticsDataServiceIndicatorType = DiagnosticsDataServiceIndicatorType.ServiceAtDoorCycles,
                    ServiceAtDays = 0U,
                    ServiceAtDoorCyles = 10000L
                }));
            }
        }

        /// <summary>
        /// Creates the four lists but leaves _settings null. Counters start at zero and timestamps
        /// at DateTime.MinValue.
        /// </summary>
        public DiagnosticsDataSet()
        {
            _lastDataRequest = DateTime.Now;
            _errors = new List<BaseDiagnosticsDataItemModel>();
            _serviceData = new List<BaseDiagnosticsDataItemModel>();
            _serviceIndicators = new List<BaseDiagnosticsDataItemModel>();
            _lastLearningTrips = new List<BaseDiagnosticsDataItemModel>();
        }

        /// <summary>
        /// Takes a list typed as the base model. Because List&lt;T&gt; is invariant, a List of a
        /// derived model type chooses one of the overloads below instead. Error-typed items are
        /// kept only when they are DiagnosticsServiceErrorDataItemModel, and other error-typed
        /// items are dropped. Everything else is appended to service data.
        /// </summary>
        public void AddNewDiagnosticsDataSet(List<BaseDiagnosticsDataItemModel> baseDiagnosticsDataItemModel)
        {
            foreach (var itemModel in baseDiagnosticsDataItemModel)
            {
                if (itemModel.DiagnosticsDataType == DiagnosticsDataType.Errors)
                {
                    // Inserting each item at index 0 reverses the batch: adding [E1, E2] to [X]
                    // gives [E2, E1, X].
                    if (itemModel is DiagnosticsServiceErrorDataItemModel)
                        _errors.Insert(0, itemModel);
                }
                else
                {
                    _serviceData.Add(itemModel);
                }
            }
        }

        /// <summary>
        /// Appends every item to service data, then copies values into the counters and timestamps
        /// by service type. A later item of the same type overwrites an earlier one. Each call adds
        /// exactly two learning-trip entries, one force and one position, even when no
        /// learning-trip items arrive, so repeated calls grow that list by two each time.
        /// </summary>
        public void AddNewDiagnosticsDataSet(List<DiagnosticsServiceDataItemModel> serviceData)
        {
            // Defaults for the learning-trip entries when their items are absent: counts 0, force
            // timestamp DateTime.MaxValue, position timestamp DateTime.MinValue.
            DateTime lastForceLearningTripTimestamp = DateTime.MaxValue;
            UInt32 numberOfForceLearningTrips = 0U;
            DateTime lastPositionLearningTripTimestamp = DateTime.MinValue;
            UInt32 numberOfPositionLearningTrips = 0U;

            foreach (var item in serviceData)
            {
                _serviceData.Add(item);
                switch (item.GetServiceType())
                {
                    case SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces.ServiceType.OPERATING_HOURS:
                        _operatingHours = item.GetServiceDataValue();
                        break;
                    case SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces.ServiceType.COMPLETE_DOOR_CYCLES:
                        _completeDoorCycles = item.GetServiceDataValue();
                        break;
                    case SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces.ServiceType.INCOMPLETE_DOOR_CYCLES:
                        _incompleteDoorCycles = item.GetServiceDataValue();
                        break;
                    case SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces.ServiceType.INITIAL_START_UP_TIMESTAMP:
                        _comissioning = item.GetTimestamp();
                        break;
                    case SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces.ServiceType.FACTORY_RESET_TIMESTAMP:
                        _lastFactoryReset = item.GetTimestamp();
                        break;
                    case SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces.ServiceType.FACTORY_RESET_COUNTER:
                        _factoryResetCounter = item.GetServiceDataValue();
                        break;
                    case SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces.ServiceType.RE_LEARNING_TRIP_FORCE_DOOR_CYCLES:
                        numberOfForceLearningTrips = item.GetServiceDataValue();
                        break;
                    case SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces.ServiceType.RE_LEARNING_TRIP_FORCE_TIMESTAMP:
                        lastForceLearningTripTimestamp = item.GetTimestamp();
                        break;
                    case SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces.ServiceType.RE_LEARNING_TRIP_POSITION_DOOR_CYCLES:
                        numberOfPositionLearningTrips = item.GetServiceDataValue();
                        break;
                    case SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces.ServiceType.RE_LEARNING_TRIP_POSITION_TIMESTAMP:
                        lastPositionLearningTripTimestamp = item.GetTimestamp();
                        break;
                    // Items of other service types are still kept in service data; they just set
                    // no counter.
                    default:
                        break;
                }
            }

            _lastLearningTrips.Add(new DiagnosticsLearningTripItemModel(numberOfForceLearningTrips, lastForceLearningTripTimestamp, LearningTripType.Force, DiagnosticsDataType.LearningTrip));
            _lastLearningTrips.Add(new DiagnosticsLearningTripItemModel(numberOfPositionLearningTrips, lastPositionLearningTripTimestamp, LearningTripType.Position, DiagnosticsDataType.LearningTrip));
        }

        /// <summary>
        /// Each error goes to the front, so the batch ends up in reverse order ahead of older
        /// errors.
        /// </summary>
        public void AddNewDiagnosticsDataSet(List<DiagnosticsServiceErrorDataItemModel> errors)
        {
            foreach (var itemModel in errors)
            {
                _errors.Insert(0, itemModel);
            }
        }

        /// <summary>
        /// Same front insertion as errors: newest batch first, reversed within the batch.
        /// </summary>
        public void AddNewDiagnosticsDataSet(List<DiagnosticsDataServiceIndicatorModel> hints)
        {
            foreach (var itemModel in hints)
            {
                _serviceIndicators.Insert(0, itemModel);
            }
        }

        /// <summary>
        /// Replaces the previous settings with the given reference; null is stored as is.
        /// </summary>
        public void AddDeviceSettings(SortedDictionary<Byte, SortedSet<short>> settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// The model gets references to this set's lists, so changes made through the model show up
        /// here. EngineType comes from the property, not a field.
        /// </summary>
        public DiagnosticsDataSetModel GetDiagnosticsDataSetModel()
        {
            return new DiagnosticsDataSetModel()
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
                DiagnosticsDataServiceIndicators = _serviceIndicators,
                EngineType = this.EngineType
            };
        }

        /// <summary>
        /// Adopts the model's lists by reference and copies its scalars. A null list in the model
        /// becomes a null field here, and later Add calls then depend on it being non-null.
        /// </summary>
        public void ReadDiagnosticsDataSetModel(DiagnosticsDataSetModel diagnosticsDataSetModel)
        {
            Guard.NotNull(diagnosticsDataSetModel, nameof(diagnosticsDataSetModel));

            _lastDataRequest = diagnosticsDataSetModel.LastDataRequest;
            _comissioning = diagnosticsDataSetModel.Comissioning;
            _serviceIndicators = diagnosticsDataSetModel.DiagnosticsDataServiceIndicators;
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
            this.EngineType = diagnosticsDataSetModel.EngineType;
        }
    }
}
