/*
 * Defines tab overview categories and a callback for changes in view visibility.
 */
namespace Torvitec.BleApp.Core.ViewModels.TabOverview;

public enum TabOverviewCategory
{
    ApplianceDetail,
    ApplianceSettings,
    BasicDiagnosticData   
}

public interface IViewModelVisibility
{
    void OnViewVisibleChanged(bool isVisible);
}
