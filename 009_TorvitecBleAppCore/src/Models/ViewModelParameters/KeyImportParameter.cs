/*
 * Navigation argument for importing a key, storing the imported key, token, appliance name and key
 * name as given, without validation.
 */
namespace Torvitec.BleApp.Core.Models.ViewModelParameters
{
    public class KeyImportParameter
    {
        public KeyImportParameter(ImportedKey importedKey, string token, string applianceName, string keyName)
        {
            ImportedKey = importedKey;
            Token = token;
            ApplianceName = applianceName;
            KeyName = keyName;
        }

        public ImportedKey ImportedKey { get; }
        public string Token { get; }
        public string ApplianceName { get; }
        public string KeyName { get; }
    }
}
