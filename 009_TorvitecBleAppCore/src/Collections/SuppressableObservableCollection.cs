/*
 * Makes the base collection's SuppressEvents callable from outside. Change notifications stay
 * suppressed until the returned object is disposed, so call it in a using block around bulk edits.
 */
using MvvmCross.ViewModels;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Torvitec.BleApp.Core.Collections
{
    public class SuppressableObservableCollection<T> : MvxObservableCollection<T>
    {
        #region Constructors

        public SuppressableObservableCollection() : base()
        {

        }

        public SuppressableObservableCollection(
            IEnumerable<T> items) : base(items)
        {

        }


        #endregion


        #region Interface - Public Methods
        public IDisposable SuppressEvents()
        {
            return base.SuppressEvents();
        }
        #endregion
    }
}
