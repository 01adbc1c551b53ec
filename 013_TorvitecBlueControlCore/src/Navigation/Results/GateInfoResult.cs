/*
 * Carries the outcome of a gate-information step: either a canceled marker or a menu-values
 * snapshot with an optional DoP number.
 */
using Torvitec.BlueControl.Core.DoP;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Navigation.Results
{
    public class GateInfoResult
    {
        /// <summary>
        /// Canceled instances leave Values and DopNumber null, so check Canceled before reading
        /// Values or ValueCount.
        /// </summary>
        private GateInfoResult(bool canceled)
        {
            Canceled = canceled;
        }

        public GateInfoResult(IMenuValuesSnapshot values, DopNumber dopNumber = null)
        {
            Guard.NotNull(values, nameof(values));
            DopNumber = dopNumber;
            Values = values;
        }

        public static GateInfoResult CanceledResult => new GateInfoResult(true);
        public bool Canceled { get; }
        public DopNumber DopNumber { get; }
        public IMenuValuesSnapshot Values { get; }
        public int ValueCount => Values.Count;
    }
}
