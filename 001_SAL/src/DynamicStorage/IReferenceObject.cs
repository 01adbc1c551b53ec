using System;
using System.Collections.Generic;

namespace SAL.DynamicStorage
{
    /// <summary>
    /// Interface is a kind of a join wrapper / decorator which is only valid in terms of storage object property dependencies
    /// </summary>
    public interface IReferenceObject
    {
        /// <summary>
        /// Gets a list of all references defined in the current reference object
        /// </summary>
        IList<Tuple<string, string>> References { get; }

        /// <summary>
        /// Reference object name
        /// </summary>
        string ReferenceObjectName { get; }

        /// <summary>
        /// Determines if an reference has been already added
        /// </summary>
        /// <param name="localProperty"></param>
        /// <param name="referenceProperty"></param>
        /// <returns></returns>
        bool AddReference(string localProperty, string referenceProperty);
    }
}
