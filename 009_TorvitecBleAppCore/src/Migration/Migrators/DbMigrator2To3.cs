/*
 * Schema step from version 2 to 3 that rewrites stored date strings into
 * PersistanceConfiguration.DateTimeFormat. It handles ValidUntil of the user authentication table,
 * and CreatedAt and RetrievableUntil of each shared key row. Each value is read as text and parsed
 * by trying the current culture, then a fixed list of cultures, then the known exact formats. It
 * is written back only when parsing succeeds. The multi-row variant first reads row IDs, then
 * handles each row by its ID through the single-row method.
 */
using Torvitec.App.Core.Exceptions;
using HAL.DbManager.Interfaces;
using Torvitec.App.Core.Models;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Models.Persistance;
using Torvitec.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Torvitec.BleApp.Core.Migration.Migrators
{
    public class DbMigrator2To3 : BaseDbMigrator
    {
        private IDbManager _dbManager;

        /// <summary>
        /// Tried in list order, and only after the current culture fails. The first culture that
        /// parses wins, so an ambiguous string such as 03/04/2020 takes the en-US reading, March 4,
        /// before en-GB is reached.
        /// </summary>
        private IList<CultureInfo> _cultures = new List<CultureInfo>
        {
            new CultureInfo("en-US"),
            new CultureInfo("en-GB"),
            new CultureInfo("de-DE"),
            new CultureInfo("bg-BG"),
            new CultureInfo("da-DK"),
            new CultureInfo("et-EE"),
            new CultureInfo("fi-FI"),
            new CultureInfo("fr-FR"),
            new CultureInfo("el-GR"),
            new CultureInfo("it-IT"),
            new CultureInfo("lv-LV"),
            new CultureInfo("lt-LT"),
            new CultureInfo("nl-NL"),
            new CultureInfo("nn-NO"),
            new CultureInfo("pl-PL"),
            new CultureInfo("pt-PT"),
            new CultureInfo("ru-RU"),
            new CultureInfo("sv-SE"),
            new CultureInfo("sk-SK"),
            new CultureInfo("sl-SI"),
            new CultureInfo("es-ES"),
            new CultureInfo("cs-CZ"),
            new CultureInfo("tr-TR"),
            new CultureInfo("hu-HU")
        };

        public DbMigrator2To3() : base(2, 3)
        {
        }

        public override void TryMigrate(IDbManager dbManager)
        {
            Guard.NotNull(dbManager, nameof(dbManager));
            _dbManager = dbManager;
            SetDateTimeFormatOneRow<PersistableUserAuthentication>("ValidUntil");
            SetDateTimeFormatMultipleRows<PersistableSharedKeyInformation>("CreatedAt");
            SetDateTimeFormatMultipleRows<PersistableSharedKeyInformation>("RetrievableUntil");
        }

        private void SetDateTimeFormatOneRow<T>(string columnName, string rowId = null)
        {
            // Without rowId the select has no where clause, so only the single value that
            // stringForSql yields is converted.
            var selectStatement = $"Select {columnName} from {typeof(T).Name}";
            if (rowId != null)
            {
                selectStatement += $" where RowId = '{rowId.Replace("'", "''")}'";
            }

            var dateTimeOld = _dbManager.stringForSql(selectStatement);
            // Null or empty values are left as they are and nothing is written.
            if (string.IsNullOrEmpty(dateTimeOld)) return;

            if (TryParseDateTime(dateTimeOld, out var dateTime))
            {
                string sqlStatement;
                if (rowId is null)
                {
                    // Without a row ID the update matches on the old text, so every row holding
                    // that same string gets the new format. Single quotes are doubled to keep the
                    // literal intact.
                    sqlStatement =
                        $"Update {typeof(T).Name} Set {columnName} = '{dateTime.ToString(PersistanceConfiguration.DateTimeFormat)}' where {columnName} =  '{dateTimeOld.Replace("'", "''")}'";
                }
                else
                {
                    sqlStatement =
                        $"Update {typeof(T).Name} Set {columnName} = '{dateTime.ToString(PersistanceConfiguration.DateTimeFormat)}' where RowId =  '{rowId.Replace("'", "''")}'";
                }

                Execute(sqlStatement);
            }
        }

        private void SetDateTimeFormatMultipleRows<T>(string columnName)
        {
            var sqlMultipleRows = $"Select RowID, {columnName} from {typeof(T).Name}";
            var dictionaryMultipleRows = _dbManager.ArrayDictForSql(sqlMultipleRows);
            foreach (var row in dictionaryMultipleRows)
            {
                // Row IDs are collected first, and each row then costs one select and at most one
                // update.
                var rowid = row["RowID"].ToString();
                SetDateTimeFormatOneRow<T>(columnName, rowid);
            }
        }

        private bool TryParseDateTime(string dateTimeString, out DateTime dateTime)
        {
            var dateTimeResult = new DateTime();
            var success = DateTime.TryParse(dateTimeString, out dateTimeResult);

            // Try parsing using all known cultures
            if (!success)
            {
                // Any stops at the first culture that parses. The lambda writes into
                // dateTimeResult, so the value from that culture is kept.
                success = _cultures.Any((arg) => DateTime.TryParse(dateTimeString, arg.DateTimeFormat, DateTimeStyles.None, out dateTimeResult));
                    
            }

            if (!success)
            {
                // As a last resort, exact formats are tried with the invariant culture.
                success = PersistanceConfiguration.DateTimeFormats.Any((f) =>
                    DateTime.TryParseExact(dateTimeString, f, CultureInfo.InvariantCulture, DateTimeStyles.None,
                        out dateTimeResult));
            }

            // If every attempt fails, this holds default(DateTime), and the caller skips the
            // update because success is false.
            dateTime = dateTimeResult;
            return success;
        }

        private void Execute(string sql)
        {
            var affectedRows = _dbManager.ExecuteStatement(sql);
            if (affectedRows < 0)
            {
                throw new MigrationException($"Failed to execute statement {sql}");
            }
        }
    }
}
