/*
 * List item pairing a required model object with a changeable label. The generic subclass returns
 * the model cast to T.
 */
using Torvitec.App.Core.ViewModels;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.ViewModels.ListItems
{
    public class LabelItemViewModel<T>
        : LabelItemViewModel
    {
        public LabelItemViewModel( T model, string label )
            : base( model, label )
        {
        }

        /// <summary>
        /// Hides the base Model with a typed view. The model was passed in as T, so casting it back
        /// matches.
        /// </summary>
        public new T Model => (T)base.Model;

        /// <summary>
        /// Prints the declared type T, while the base prints the model's runtime type.
        /// </summary>
        public override string ToString() => $"Label {Label} with model {typeof( T )} {Model}";
    }

    public class LabelItemViewModel
        : BaseItemViewModel
    {
        private string _label;

        public LabelItemViewModel( object model, string label )
        {
            Guard.NotNull( model, nameof( model ) );
            Guard.NotNull( label, nameof( label ) );

            Model = model;
            Label = label;
        }

        public string Label
        {
            get => _label;
            set => SetProperty( ref _label, value );
        }

        public object Model { get; }

        public override string ToString() => $"Label {Label} with model {Model.GetType()} {Model}";
    }
}
