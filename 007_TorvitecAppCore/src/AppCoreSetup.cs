/*
 * Names four database files as const strings; callers compile these values in, so changing one
 * needs those callers rebuilt.
 */
using System;

namespace Torvitec.App.Core
{
    public class AppCoreSetup
    {
        public const String LibraryDatabaseName = "torvitec-ble.sqlite3";

        public const String ApplicationDatabaseName = "app.sqlite3";

        public const String EventsDatabaseName = "events.db";

        public const String InAppMessagesDatabaseName = "inapp-messages.sqlite3";
    }
}
