/*
 * Holds the name of a referenced object and an ordered list of pairs, each linking a local
 * property name to a property name on that object. AddReference rejects null or empty names by
 * returning false and accepts duplicates. References hands out the live list, so callers can
 * change it directly.
 */
using System;
using System.Collections.Generic;

namespace SAL.DynamicStorage
{
    public class ReferenceObject : IReferenceObject
    {
        private String _referenceObjectName;
        private IList<Tuple<String, String>> _references;

        public ReferenceObject()
        {
            _references = new List<Tuple<String, String>>();
            _referenceObjectName = "";
        }

        public ReferenceObject(String referenceObjectName)
        {
            _references = new List<Tuple<String, String>>();
            _referenceObjectName = referenceObjectName;
        }

        public IList<Tuple<String, String>> References => _references;

        public String ReferenceObjectName => _referenceObjectName;

        public bool AddReference(String localProperty, String referenceProperty)
        {
            if (String.IsNullOrEmpty(localProperty) || String.IsNullOrEmpty(referenceProperty))
                return false;
            else
            {
                _references.Add(new Tuple<String, String>(localProperty, referenceProperty));
                return true;
            }
        }
    }
}
