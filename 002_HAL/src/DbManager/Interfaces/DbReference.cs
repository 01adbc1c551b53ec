/*
 * Describes a reference from local columns to columns of a named table, together with an action
 * and an action type, while subclasses supply the text through ToString and ActionString. Column
 * pairs accumulate in _references through AddColumnReference, kept in the order they were added.
 * The one-argument constructor defaults the action to NO_ACTION and the type to NO_ACTION_TYPE.
 */
using System;
using System.Collections.Generic;

namespace HAL.DbManager.Interfaces
{
    public abstract class DbReference
    {
        private string _referenceTable;

        private ACTION _action;

        private ACTIONTYPE _actionType;

        /// <summary>
        /// Declared protected internal, so subclasses and code in this assembly can read the pairs
        /// directly.
        /// </summary>
        protected internal IList<DbReferenceCombination> _references;
        public abstract override string ToString();

        internal abstract string ActionString();

        public DbReference(string referenceTable)
        {
            _referenceTable = referenceTable;
            _action = ACTION.NO_ACTION;
            _actionType = ACTIONTYPE.NO_ACTION_TYPE;
            _references = new List<DbReferenceCombination>();
        }

        public DbReference(string referenceTable, ACTION action, ACTIONTYPE actionType)
        {
            _referenceTable = referenceTable;
            _action = action;
            _actionType = actionType;
            _references = new List<DbReferenceCombination>();
        }

        public string ReferenceTable => _referenceTable;

        public ACTION Action
        {
            get => _action;
            set => _action = value;
        }
    
        public ACTIONTYPE ActionType
        {
            get => _actionType;
            set => _actionType = value;
        }

        /// <summary>
        /// Returns false without adding anything when either name is null or empty. Duplicate pairs
        /// are not checked and are added again, and any exception thrown by the list is caught and
        /// reported as false.
        /// </summary>
        public virtual bool AddColumnReference(string localColumn, string referenceColumn)
        {
            if (String.IsNullOrEmpty(localColumn) || String.IsNullOrEmpty(referenceColumn))
                return false;

            bool success = false;
            try
            {
                _references.Add(new DbReferenceCombination(localColumn, referenceColumn));
                success = true;
            } catch (Exception e)
            {
                success = false;
            }
            return success;
        }
    }

    /// <summary>
    /// Pairs one local column with the column it refers to, exposed as LocalField and
    /// ReferenceField.
    /// </summary>
    public class DbReferenceCombination
    {
        private string _localColumn;

        private string _referenceColumn;

        public string LocalField => _localColumn;

        public string ReferenceField => _referenceColumn;

        public DbReferenceCombination(string localColumn, string referenceColumn)
        {
            _localColumn = localColumn;
            _referenceColumn = referenceColumn;
        }
    }
}
