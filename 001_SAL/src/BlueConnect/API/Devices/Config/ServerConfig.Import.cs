using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace SAL.BlueConnect.API.Devices.Config
{
    public partial class ServerConfig
    {
        /// <summary>
        /// Reads the host from a JSON configuration file of the form { "Host": "https://..." }.
        /// </summary>
        private void ImportConfigFile(string jsonConfigFile)
        {
            var config = JObject.Parse(File.ReadAllText(jsonConfigFile));
            _host = new Uri((string)config[nameof(Host)]);
        }
    }
}
