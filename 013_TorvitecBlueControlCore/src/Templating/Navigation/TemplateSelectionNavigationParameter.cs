/*
 * Controls how the template selection page behaves: whether it returns a picked template, whether
 * creating templates is allowed, which templates are listed, and which title and header appear.
 * Two presets are provided, a shared creation instance and a per-device selection that returns a
 * result.
 */
using Torvitec.Core;
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.Extensions;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Templating.Filters;
using Torvitec.BlueControl.Core.ViewModels.Headers;

namespace Torvitec.BlueControl.Core.Templating.Navigation
{
    public class TemplateSelectionNavigationParameter
    {
        private IFilter<TemplateConfiguration> _filter;

        public TemplateSelectionNavigationParameter()
            : this(false)
        {
        }

        /// <summary>
        /// Supplies an AggregatingTemplateFilter with no child filters. Title and Header stay null
        /// because only object initializers inside this class can set them.
        /// </summary>
        public TemplateSelectionNavigationParameter(bool openForResult, bool canCreateTemplate = true)
            : this(new AggregatingTemplateFilter(), openForResult, canCreateTemplate)
        {
        }

        public TemplateSelectionNavigationParameter(ITemplateFilter filter, bool openForResult, bool canCreateTemplate = true)
        {
            Guard.NotNull(filter, nameof(filter));

            this.Filter = filter;
            this.OpenForResult = openForResult;
            this.CanCreateTemplate = canCreateTemplate;
        }

        /// <summary>
        /// One static instance is reused for every navigation. Its initializer repeats the flags
        /// and filter the parameterless constructor already set, and adds the title and header.
        /// </summary>
        public static TemplateSelectionNavigationParameter Creation { get; } = new TemplateSelectionNavigationParameter
        {
            OpenForResult = false,
            CanCreateTemplate = true,
            Filter = new AggregatingTemplateFilter(),
            Title = Strings.SelectTemplateTitle,
            Header = new HeaderViewModel(Strings.SelectTemplateTitle, Strings.SelectTemplateCaption)
        };

        public static TemplateSelectionNavigationParameter SelectTemplatesForDevice(DeviceIdentifier device)
        {
            // The device is split into its control and engine so that only templates matching the
            // engine filter combined with the control filter are offered.
            var (control, engine) = device;

            return new TemplateSelectionNavigationParameter
            {
                OpenForResult = true,
                CanCreateTemplate = false,
                Filter = new EngineFilter(engine).And(new ControlFilter(control)),
                Title = Strings.SelectTemplateSelectionTitle,
                Header = new HeaderViewModel(string.Empty, Strings.SelectTemplateSelectionCaption)
            };
        }

        public bool OpenForResult { get; private set; }

        public bool CanCreateTemplate { get; private set; }

        public HeaderViewModel Header { get; private set; }

        public string Title { get; private set; }

        public IFilter<TemplateConfiguration> Filter
        {
            get => this._filter;
            // Constructors and initializers both assign through this setter, so every path rejects
            // a null filter.
            set
            {
                Guard.NotNull(value, nameof(value));
                this._filter = value;
            }
        }
    }
}
