/*
 * One choice offered to the user: a fixed Value with an optional display Label and a selection
 * flag that can be changed.
 */
namespace Torvitec.BleApp.Core.Models.Settings.ValueSelection
{
    public class SelectableValue
    {
        /// <summary>
        /// Label defaults to null and the value starts unselected.
        /// </summary>
        public SelectableValue(object value, string label = null, bool isSelected = false)
        {
            Value = value;
            Label = label;
            IsSelected = isSelected;
        }

        public string Label { get; set; }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>The value.</value>
        public object Value { get; }

        public bool IsSelected { get; set; }
    }
}
