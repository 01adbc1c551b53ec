/*
 * Row item holding a door's operating-cycle counts since initial commissioning and since last
 * maintenance, plus two settable localized labels. It can be built from a
 * DoorOperatingCyclesInformation or from the two counts directly. Equality and hashing compare
 * both counts and both labels by value.
 */
using System;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.Core;
using Torvitec.BlueControl.Core.Device.Api.Data;
using Torvitec.App.Core.ViewModels;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance
{
    public class DoorCyclesViewModel : BaseItemViewModel, IEquatable<DoorCyclesViewModel>
    {
        /// <summary>
        /// Only the two counts are copied out; the information object itself is not kept.
        /// </summary>
        public DoorCyclesViewModel(DoorOperatingCyclesInformation doorOperatingCycles)
            : this(doorOperatingCycles.SinceInitialCommissioning,
                doorOperatingCycles.SinceLastMaintenance)
        {
        }

        public DoorCyclesViewModel(uint cyclesSinceInitialCommissioning,  uint cyclesSinceLastMaintenance)
        {
            CyclesSinceInitialCommissioning = cyclesSinceInitialCommissioning;
            CyclesSinceLastMaintenance = cyclesSinceLastMaintenance;
        }

        public uint CyclesSinceInitialCommissioning { get; }
        
        public uint CyclesSinceLastMaintenance { get; }
        
        private string _labelDoorCycles = Strings.ServiceAndMaintenanceHeaderRowOperatingCycles;
        public string LabelDoorCycles
        {
            get { return _labelDoorCycles; }
            set { SetProperty(ref _labelDoorCycles, value); }
        }

        private string _labelLastMaintenance = Strings.ServiceAndMaintenanceHeaderColumnSinceLastMaintenance;
        public string LabelLastMaintenance
        {
            get { return _labelLastMaintenance; }
            set { SetProperty(ref _labelLastMaintenance, value); }
        }

        public override string ToString()
        {
            return $"DoorCycles: {CyclesSinceInitialCommissioning} / {CyclesSinceLastMaintenance}";
        }

        public bool Equals(DoorCyclesViewModel other)
        {
            return CyclesSinceInitialCommissioning.Equals(other.CyclesSinceInitialCommissioning)
                   && CyclesSinceLastMaintenance.Equals(other.CyclesSinceLastMaintenance)
                   && LabelDoorCycles.Equals(other.LabelDoorCycles)
                   && LabelLastMaintenance.Equals(other.LabelLastMaintenance);
        }

        public override bool Equals(object obj)
        {
            DoorCyclesViewModel cycles = obj as DoorCyclesViewModel;
            // Null and objects of other types return false before the typed overload is reached.
            return cycles != null && Equals(cycles);
        }

        public override int GetHashCode()
        {
            // Shift binds tighter than XOR, so each part is shifted before the parts are combined.
            // For counts 3 and 1, the count terms are 3<<8 = 768 and 1<<16 = 65536. These are
            // XORed with the first label's hash and with the second label's hash shifted by 4.
            // Changing a label changes the hash.
            return LabelDoorCycles.GetHashCode()
                   ^ LabelLastMaintenance.GetHashCode() << 4
                   ^ CyclesSinceInitialCommissioning.GetHashCode() << 8
                   ^ CyclesSinceLastMaintenance.GetHashCode() << 16;
        }
    }
}
