using System;
using System.Collections.Generic;
using System.Linq;


namespace HAL.DbManager.Interfaces
{
    /// <summary>
    /// Interface for a database manager. If a new database should be implemented,
    /// it must use this interface.
    /// </summary>
    public interface IDbManager
    {
        /// <summary>
        /// Connection string for the database connection.
        /// </summary>
        string ConnectionString { get; }
        /// <summary>
        /// State of the connection.
        /// <para><see cref="ConnectionState.OPEN"/>Connection is open.</para>
        /// <para><see cref="ConnectionState.CLOSED"/>Connection is closed.</para>
        /// </summary>
        ConnectionState ConnectionState { get; }


        /// <summary>
        /// This method opens up the connection to a database with given configuration in passed
        /// parameter.
        /// </summary>
        /// <param name="option">
        /// <para><see cref="DB_MANAGER_OPTIONS.OPEN_READ_WRITE"/>Open database as read write.</para>
        /// <para><see cref="DB_MANAGER_OPTIONS.OPEN_READ_ONLY"/>Open database as read only.</para>
        /// </param>
        /// <returns><see langword="true"/> if database connection is open; otherwise <see langword="false"/>.</returns>
        bool OpenConnection(DB_MANAGER_OPTIONS option = DB_MANAGER_OPTIONS.OPEN_READ_WRITE);

        /// <summary>
        /// This method closes the database connection.
        /// </summary>
        /// <returns><see langword="true"/> if database connection is closed; otherwise <see langword="false"/>.</returns>
        bool CloseConnection();

        /// <summary>
        /// Executes the database statement.
        /// </summary>
        /// <param name="sqlStatement">Statement that should be executed.</param>
        /// <returns><see cref="DB_MANAGER_RESULT"/></returns>
        int ExecuteStatement(string sqlStatement);

        /// <summary>
        /// Executes the database statement for one single string value.
        ///
        /// <para>
        /// Be aware if the passed statement is not legit.If it is not valid,
        /// then an exception could be thrown.
        /// </para>
        /// </summary>
        /// <param name="sqlStatement">Statement that should be executed.</param>
        /// <returns>Single string value that is returned by the statement.</returns>
        string stringForSql(string sqlStatement);

        /// <summary>
        /// Executes the database statement for multiple values.
        ///
        /// Be aware if the passed statement is not legit.If it is not valid,
        /// then an exception could be thrown.
        /// </summary>
        /// <param name="sqlStatement">Statement that should be executed.</param>
        /// <returns>Result state <see cref="DB_MANAGER_RESULT"/></returns>
        IList<IDictionary<string, DbValue>> ArrayDictForSql(string sqlStatement);

        /// <summary>
        /// Executes the database statement for multiple values.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="selectSingleTable">Statement that should be executed.</param>
        /// <returns>Result state <see cref="DB_MANAGER_RESULT"/></returns>
        IList<IDictionary<string, DbValue>> ArrayDictForSql(string tableName, string selectSingleTable);

        /// <summary>
        /// Executes the database statement for one single integer value.
        /// <para>
        /// Be aware if the passed statement is not legit.If it is not valid,
        /// then an exception could be thrown.
        /// </para>
        /// </summary>
        /// <param name="sqlStatement">Statement that should be executed.</param>
        /// <returns>Single integer value that is returned by statement.</returns>
        int intForSql(string sqlStatement);

        /// <summary>
        /// Executes the database statement for multiple string values.
        ///
        /// Be aware if the passed statement is not legit.If it is not valid,
        /// then an exception could be thrown.
        /// </summary>
        /// <param name="sqlStatement">Statement that should be executed.</param>
        /// <returns>List of string values from the executed statement.</returns>
        IList<string> stringArrayForSql(string sqlStatement);

        /// <summary>
        /// <para>
        /// Generates a database insert statement for one row with the column value pairs in the passed
        /// dictionary. 
        /// </para>
        /// <para>
        /// <b style="color:red">Be carefull using this method for binary data.</b> Not for every database the hex string representation 
        /// is the right coding. For example SQLite wants <b>X'hexstring'</b>: <br></br>
        /// For SQLite use <see cref="SQLiteHelper.GetHexStringFromHexCoding(string)"/> <br></br>
        /// For MySQL use <b>x'hexstring'</b> <br></br> <br></br>
        /// 
        /// "INSERT INTO <paramref name="tableName"></paramref> (column1,column2) VALUES (value1, value2)"
        /// </para> 
        /// <para>
        /// Caller must pay attention that it is legal sql statement. A string <b>with</b> Apostrophe is <b>not</b> legal 
        /// for binary data. <br></br>"'stringvalue'" is <b>not</b> legal for binary data! Use "stringvalue" for binary data.
        /// </para>
        /// </summary>
        /// <param name="tableName">Name of the table</param>
        /// <param name="columnValuePairs">Dictionary of key (column names) value (values for each column) pairs that should be written in the database.</param>
        /// <param name="withApostrophe">FOR INTERNAL USE!<para>Setting this flag to <see langword="false"/> will guarantee, that the values will not be put in
        /// quotation marks.</para></param>
        /// <returns>Database insert statement</returns>
        string GenerateInsertStatement(string tableName, IDictionary<string, DbValue> columnValuePairs, bool withApostrophe = true);

        /// <summary>
        /// Each row is a SortedDictionary, so its columns are enumerated in key order. Rows that
        /// share the same column names therefore list them in the same order, which a multi-row
        /// insert needs so that every row's values line up with one column list. Rows with
        /// differing key sets get no such alignment. The binary-data and apostrophe rules described
        /// for GenerateInsertStatement are just as relevant for the values given here.
        /// </summary>
        string GenerateUnionInsertStatement(string tableName, List<SortedDictionary<string, DbValue>> rowsToInsert);


        /// <summary>
        /// Generates a database select statement for a table with the passed column to look for. 
        /// It will only take the passed columns, when no condition is specified.
        /// <para>
        /// If the list of columns is empty the statement retrieves all columns from  the whole table at once - that means a select all.
        /// </para>
        /// "SELECT 'column1','column2' FROM 'tableName'"
        /// </summary>
        /// <param name="tableName">Name of the table</param>
        /// <param name="columnNames">List of columns that belongs to the selected table</param>
        /// <param name="whereCondition">Optional - though recommended- string representation of 'WHERE' statement.
        /// It has to be done like whereCondition = "id <i>operator</i> 'idValue' <i>AND</i> previouslyUsed <i>operator</i> 'value'"</param>
        /// <returns>Select statement as string.</returns>
        string GenerateSelectStatement(string tableName, List<string> columnNames, string whereCondition = "");

        /// <summary>
        /// 
        /// Generates a database select statement for a table with the passed dictionary,
        /// which is used to generate a where condition string.
        /// <para>
        /// What you pass to the where dictionary should have this form:
        /// "{key}= '{value}' (and if multiple) AND {key2} = '{value2}'"
        /// </para>
        /// </summary>
        /// <param name="tableName">Name of the database table</param>
        /// <param name="conditionValues">Optional - though recommended- dictionary of key (columnName) value (value to look for) pairs</param>
        /// <returns>The complete sql statement as string.</returns>
        string GenerateSelectStatement(string tableName, IDictionary<string, DbValue> conditionValues);


        /// <summary>
        /// Generates a database delete statement for a table with the passed where condition.
        ///
        /// "DELETE FROM 'tableName' WHERE condition"
        /// </summary>
        /// <param name="tableName">Name of the table</param>
        /// <param name="whereCondition">Dictionary of key (column names) value (values to look for) pairs for the 'WHERE' statement</param>
        /// <returns>Generated SQL statement</returns>
        string GenerateDeleteStatement(string tableName, IDictionary<string, DbValue> whereCondition);


        /// <summary>
        /// <para>Generates and executes a database update statement for a table with the passed column value
        /// pairs in the passed dictionary and where condition string.</para>
        ///
        /// "UPDATE tableName SET " + columnValuePairs + " WHERE " + whereCondition;
        /// </summary>
        /// <param name="tableName">Name of the table</param>
        /// <param name="columnsToUpdate">Dictionary of key (column names) value (values for each column) pairs that should be written in the database.</param>
        /// <param name="whereCondition">Optional - though recommended- string representation of 'WHERE' statement.
        /// It has to be done like whereCondition = "columnNames operator 'condition' AND columnNames operator 'condition'"</param>
        /// <returns>Database update statement</returns>
        int GenerateAndExecuteUpdateStatement(string tableName, IDictionary<string, DbValue> columnsToUpdate, IDictionary<string, DbValue> whereCondition);

        /// <summary>
        /// <para>Generates and executes a database insert statement for a table with the passed column value
        /// pairs in the passed dictionary.</para>
        /// </summary>
        /// <param name="tableName">Name of the table</param>
        /// <param name="columnValuePairs">Dictionary of key (column names) value (values for each column) pairs that should be written in the database.</param>
        /// <returns>State wether the insertion succed or not.</returns>
        int GenerateAndExecuteInsertStatement(string tableName, IDictionary<string, DbValue> columnValuePairs);


        /// <summary>
        /// Creates a database value.
        /// </summary>
        /// <param name="value">Value from the database</param>
        /// <returns>Database value</returns>
        DbValue CreateDbValue(object value);

        /// <summary>
        /// This methods creates a database reference.
        /// <para>
        /// A reference is used to bind a value from a foreign table in the current table.
        /// Used to create reference between tables.
        /// </para>
        /// For example:
        /// <para>
        /// If department W stands as reference for the column department in an employee database,
        /// it will be checked if department W exists in the referenced table. It will not be inserted
        /// in the current table if not!
        /// </para>
        /// </summary>
        /// <param name="referenceTable">Table name which is used as reference</param>
        /// <param name="action">
        /// <see cref="ACTION"/>
        /// <para>
        /// Action should be taken if data from reference should be modified or deleted.
        /// </para>
        /// </param>
        /// <param name="actionType">
        /// <see cref="ACTIONTYPE"/>
        /// <para>
        /// <para>
        /// Type of the action.
        /// </para>
        /// <para>
        /// Should the action at data modification or deletion of the reference table
        /// cascade to the current table or is it prohibited to delete or modify values of
        /// the reference values while using them in the current table.
        /// </para>
        /// </para>
        /// </param>
        /// <param name="references">
        /// List of tuple, where the first string is the referenced column and the latter one is the local one.
        /// <para>
        /// Used to identify the column from the current table to bind a column from the reference table.
        /// </para>
        /// <para>
        /// If two locations are passed a foreign key will be made from the compisite
        /// values of two database columns.
        /// </para>
        /// <para>
        /// For example:
        /// If the table department_employees has the columns "department" or "employee" as compisite key,
        /// these columns have to be passed both as reference tuples.
        /// Otherwise only the value of one column would be checked if it exists in the reference table.
        /// </para>
        /// </param>
        /// <returns></returns>
        DbReference CreateDbReference(string referenceTable, ACTION action, ACTIONTYPE actionType, IList<Tuple<string, string>> references);

        /// <summary>
        /// Creates a new Table in the database for the passed table name and column names with their types.
        /// </summary>
        /// <param name="tableName">Name of the table which should be created</param>
        /// <param name="columnsWithTypes">Table columns for the new table with their value types.</param>
        /// <param name="foreignKeyReferences">Optional - foreign keys for the new table.</param>
        /// <returns><see langword="true"/> if the table could be created; otherwise <see langword="false"/>.</returns>
        bool CreateTable(string tableName, Dictionary<string, DbValueType> columnsWithTypes, IList<DbReference> foreignKeyReferences = null);

        /// <summary>
        /// Deletion of a table from a database with the passed table name.
        /// </summary>
        /// <param name="tableName">Name of the table which should be deleted.</param>
        /// <returns><see langword="true"/> if the table could be deleted; otherwise <see langword="false"/>.</returns>
        bool DeleteTable(string tableName);

        /// <summary>
        /// <para>Adding of a column to a table with their respective type.</para>
        /// </summary>
        /// <param name="tableName">Name of the table which should be edited.</param>
        /// <param name="addColumn">Column name and type that should be added.</param>
        /// <returns><see langword="true"/> if the column could be added; otherwise <see langword="false"/>.</returns>
        bool AddColumn(string tableName, KeyValuePair<string, DbValueType> addColumn);

        /// <summary>
        /// Deletion of a column from a certain table in the database.
        /// </summary>
        /// <param name="tableName">Name of the table which should be edited.</param>
        /// <param name="deleteColumn">Column with the value type that should be deleted.</param>
        /// <returns><see langword="true"/> if the column could be deleted; otherwise <see langword="false"/>.</returns>
        bool DeleteColumn(string tableName, KeyValuePair<string, DbValueType> deleteColumn);


        /// <summary>
        /// Updating column value pair in a certain database table.
        /// </summary>
        /// <param name="tableName">Name of the table which should be edited.</param>
        /// <param name="updateColumn">Column value pair that should be updated.</param>
        /// <returns><see langword="true"/> if the update was successful; otherwise <see langword="false"/>.</returns>
        bool UpdateColumn(string tableName, KeyValuePair<string, DbValueType> updateColumn);

        /// <summary>
        /// Checks if a table exists in the database. The check operates with the passed table name.
        /// </summary>
        /// <param name="tableName">Table name which should be checked for existance in the database.</param>
        /// <returns><see langword="true"/> if the table exists; otherwise <see langword="false"/>.</returns>
        bool hasTable(string tableName);

        /// <summary>
        /// Returns the primary column indexes of a certain table.
        /// </summary>
        /// <param name="tableName">Name of the table which primary columns should be returned.</param>
        /// <returns>List of indexes of primary columns. Result value can be empty if a table has no primary index column.</returns>
        List<int> GetPrimaryColumnIndexesforTable(string tableName);

        /// <summary>
        /// Returns the primary column names of a certain table.
        /// </summary>
        /// <param name="tableName">Name of the table which primary columns should be returned.</param>
        /// <returns>List of primary column names. Result value can be empty if a table has no primary column.</returns>
        List<string> GetPrimaryColumnNamesForTable(string tableName);

        /// <summary>
        /// Returns the column names of a certain table with their native value types.
        /// </summary>
        /// <param name="tableName">Name of the table which columns names should be returned with their respective value types.</param>
        /// <returns>Dictionary of column name as key and the types as value. Result dictionary can be empty if table does not exits.</returns>
        IDictionary<string, Type> GetColumnsWithTypeForTable(string tableName);
    }
}
