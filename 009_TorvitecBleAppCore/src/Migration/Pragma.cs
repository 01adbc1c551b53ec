namespace Torvitec.BleApp.Core.Migration
{
    public static class Pragma
    {
        public const string Statement = @"PRAGMA";

        public const string UserVersion = @"user_version";
    }
}
