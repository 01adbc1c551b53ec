/*
 * Represents one template configuration as a list row. The row is labelled with the template name,
 * has a device subtitle and a created-or-changed timestamp line, and both are fixed at
 * construction. Selection and editing mode are bindable. Every real change of editing mode is also
 * pushed to the view through an interaction. Sorting rows delegates to the configurations' own
 * comparison.
 */
using System;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Menus.Concept.Indexing;
using Torvitec.BlueControl.Core.ViewModels.ListItems;
using Torvitec.Core;
using MvvmCross.ViewModels;

namespace Torvitec.BlueControl.Core.Templating.ViewModels
{
    public class TemplateItemViewModel: LabelItemViewModel <TemplateConfiguration>, IComparable<TemplateItemViewModel>
    {
        #region private members

        private          bool                      _editingMode;

        private bool _isSelected;

        /// <summary>
        /// Kept readonly so that views always subscribe to the same interaction instance.
        /// </summary>
        private readonly MvxInteraction< bool >    _editModeChangedInteraction = new MvxInteraction< bool >();

        #endregion


        #region ctor

        public TemplateItemViewModel( TemplateConfiguration model, bool isEditingMode = false )
        : base( model, model.TemplateName )
        {
            Guard.NotNull( model, nameof( model ) );

            // Builds the device name from the control and engine, joined with ", ".
            Subtitle     = MenuConceptIndex.DeviceNameFor( model.Control, model.Engine, true, ", " );
            // For example, when Created equals LastChanged the "template_created" text is used; in
            // both cases the timestamp shown is LastChanged, converted to local time.
            string infoTextType = model.Created >= model.LastChanged ? "template_created": "template_last_changed";
            LastChanged  = Strings.LanguageBinder.GetText( infoTextType,
                                                          model.LastChanged.ToLocalTime().ToString( Strings.CommonTimestampFormatDatetime ) );
            // Assigned straight to the field, bypassing the setter, so construction raises no
            // edit-mode interaction.
            _editingMode = isEditingMode;
        }

        #endregion
        

        #region properties

        public string Subtitle { get; }

        public string LastChanged { get; }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty( ref _isSelected, value );
        }

        /// <summary>
        /// Gibt oder setzt einen Wert, der angibt, ob das Element im Bearbeitung Modus angezeigt wird.
        /// </summary>
        public bool EditingMode
        {
            get => _editingMode;
            set
            {
                // SetProperty reports true only when the value actually differed, so assigning the
                // current value raises no interaction.
                if ( SetProperty( ref _editingMode, value ) )
                {
                    _editModeChangedInteraction.Raise( _editingMode );
                }
            }
        }

        public IMvxInteraction< bool > EditModeChangedInteraction => _editModeChangedInteraction;

        #endregion


        #region IComparable

        public int CompareTo( TemplateItemViewModel other )
        {
            Guard.NotNull( other, nameof( other ) );

            // The order of rows follows TemplateConfiguration.CompareTo.
            return Model.CompareTo( other.Model );
        }

        #endregion
    }
}
