using System;

namespace HAL.DbManager.Interfaces.SQLite
{
    /// <summary>
    /// This class inherits from <see cref="DbReference"/> and represents a reference
    /// for a SQLite database.
    /// <para>The generation of the reference happens at the time when calling the <see cref="ToString"/> method.</para>
    /// </summary>
    public class SQLiteReference : DbReference
    {
        /// <summary>
        /// Construcor without <see cref="ACTION"/> and <see cref="ACTIONTYPE"/>
        /// </summary>
        /// <param name="referenceTable">Name of the reference table.</param>
        public SQLiteReference(string referenceTable) : base(referenceTable) { }
        /// <summary>
        /// Constructor with <see cref="ACTION"/> and <see cref="ACTIONTYPE"/>
        /// </summary>
        /// <param name="referenceTable">Name of the reference table.</param>
        /// <param name="action"><see cref="ACTION"/></param>
        /// <param name="actionType"><see cref="ACTIONTYPE"/></param>
        public SQLiteReference(string referenceTable, ACTION action, ACTIONTYPE actionType) : base(referenceTable, action, actionType) { }

        /// <summary>
        /// Returns the SQLite database statement for this reference.
        /// </summary>
        /// <returns>SQLite database statement for this reference</returns>
        public override string ToString()
        {
            // Both lists are built in one pass, so the nth local field pairs with the nth
            // reference field, as SQLite requires for a composite key.
            string localFieldString = "";
            string referenceFieldString = "";
            foreach (var item in _references)
            {
                // Each field gets a trailing comma, which is cut off below. For example, pairs
                // (dept, id) and (emp, nr) give "dept,emp" and "id,nr".
                localFieldString = localFieldString + item.LocalField + ",";
                referenceFieldString = referenceFieldString + item.ReferenceField + ",";
            }
            // At least one reference pair is required. With none the string is empty and
            // Substring(0, -1) throws ArgumentOutOfRangeException.
            localFieldString = localFieldString.Substring(0, localFieldString.Length-1);
            referenceFieldString = referenceFieldString.Substring(0, referenceFieldString.Length-1);
            // When ActionString returns an empty string, the statement ends in a single trailing
            // space, e.g. "FOREIGN KEY(a) REFERENCES T(b) ".
            return $"FOREIGN KEY({localFieldString}) REFERENCES {ReferenceTable}({referenceFieldString}) {ActionString()}";
        }

        /// <summary>
        /// Returns the <see cref="ACTION"/> and <see cref="ACTIONTYPE"/> as string for the statement
        /// </summary>
        /// <returns></returns>
        internal override string ActionString()
        {
            // The result is "ON DELETE CASCADE", for example. Only one ON clause is ever produced
            // per reference.
            string actionString = "ON ";
            switch (Action)
            {
                case ACTION.DELETE:
                    actionString += "DELETE";
                    break;
                case ACTION.UPDATE:
                    actionString += "UPDATE";
                    break;
                // NO_ACTION drops the whole clause, whatever ActionType is set to.
                case ACTION.NO_ACTION:
                    return "";
                default:
                    break;
            }
            switch (ActionType)
            {
                case ACTIONTYPE.CASCADE:
                    actionString += " CASCADE";
                    break;
                // This emits SQLite's explicit "NO ACTION" keyword instead of leaving the clause
                // out.
                case ACTIONTYPE.NO_ACTION_TYPE:
                    actionString += " NO ACTION";
                    break;
                case ACTIONTYPE.SET_NULL:
                    actionString += " SET NULL";
                    break;
                case ACTIONTYPE.SET_DEFAULT:
                    actionString += " SET DEFAULT";
                    break;
                case ACTIONTYPE.RESTRICT:
                    actionString += " RESTRICT";
                    break;
                default:
                    break;
            }
            return actionString;
        }
    }
}
