/*
 * A sorted observable collection of appliance item view models, with a copy constructor and
 * in-place replacement of an item.
 */
using System.Collections;
using System.Collections.Generic;
using Torvitec.App.Core.Collections;
using Torvitec.App.Core.Extensions;
using Torvitec.BleApp.Core.Extensions;
using Torvitec.BleApp.Core.ViewModels;

namespace Torvitec.BleApp.Core.Collections
{
    public class SortedApplianceViewModelCollection :
        SortedObservableCollection<ApplianceItemViewModel>
    {
        #region Constructors

        public SortedApplianceViewModelCollection() : base()
        {
        }

        public SortedApplianceViewModelCollection(
            IEnumerable<ApplianceItemViewModel> items) : base(items)
        {

        }

        public SortedApplianceViewModelCollection(SortedApplianceViewModelCollection viewModelCollection)
            : this(viewModelCollection.Items)
        {

        }

        #endregion

        /// <summary>
        /// Puts the new item in the place of the old one.
        /// </summary>
        public void ReplaceItem(ApplianceItemViewModel oldItem, ApplianceItemViewModel newItem)
        {
            // Writes the new item at the old item's index. IndexOf yields -1 when oldItem is
            // absent, so callers must pass an item that is in the collection.
            this[IndexOf(oldItem)] = newItem;
        }
    }
}
