using HAL.DbManager.Interfaces;
using Torvitec.Core;
using UTIL.Extensions;

namespace Torvitec.BleApp.Core.Migration
{
    public class PragmaIntAccessor : IPragmaAccessor<int>
    {
        private readonly IDbManager _dbManager;
        private readonly string pragmaStatement;

        public PragmaIntAccessor(IDbManager dbManager, string pragmaName, string schemaName = "")
        {
            Guard.NotNull(dbManager, nameof(dbManager));
            Guard.NotNull(pragmaName, nameof(pragmaName));
            Guard.NotNull(schemaName, nameof(schemaName));

            _dbManager = dbManager;

            // https://www.sqlite.org/pragma.html#syntax
            var schemaAccessDot = schemaName.Empty() ? " " : ".";
            pragmaStatement = $"PRAGMA {schemaName}{schemaAccessDot}{pragmaName}";
        }

        public int Get()
        {
            return _dbManager.intForSql(pragmaStatement);
        }

        public int Set(int value)
        {
            // Appends the assignment, for example "= 3", and returns ExecuteStatement's
            // affected-row count.
            return _dbManager.ExecuteStatement(pragmaStatement + $" = {value}");
        }
    }
}
