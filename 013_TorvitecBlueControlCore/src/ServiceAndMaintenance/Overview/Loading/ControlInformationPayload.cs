/*
 * Joins the stored results for CommonInformation and Statistics into one list, and puts a title
 * row before each group. GenerateResult is lazy. GetResult materializes it with ToList, so both
 * per-type results are read exactly once per call, and the title rows are always present whatever
 * the groups hold.
 */
using System.Collections.Generic;
using System.Linq;
using Torvitec.BlueControl.Core.Loading;
using Torvitec.App.Core.ViewModels;
using Torvitec.BlueControl.Core.ViewModels.ListItems;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.Overview.Loading
{
    public class ControlInformationPayload : ContentPayload<OverviewType, BaseItemViewModel>
    {
        public override IReadOnlyList<BaseItemViewModel> GetResult()
        {
            return GenerateResult().ToList();
        }

        private IEnumerable<BaseItemViewModel> GenerateResult()
        {
            yield return new PrimaryTitleViewModel(Localization.Strings.ServiceAndMaintenanceOverviewControlInformationGeneralInfo);
            foreach (var item in GetResult(OverviewType.CommonInformation))
            {
                yield return item;
            }

            yield return new PrimaryTitleViewModel(Localization.Strings.ServiceAndMaintenanceHeaderStatistics);
            foreach (var item in GetResult(OverviewType.Statistics))
            {
                yield return item;
            }
        }
    }
}
