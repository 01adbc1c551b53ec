/*
 * Holds the host Uri of a key server, either given directly or read through ImportConfigFile from
 * a JSON config file.
 */
using System;

namespace SAL.BlueConnect.API.Devices.Config
{
    public partial class ServerConfig : IConfig
    {
        /// <summary>
        /// Two shared instances, one for the post endpoint and one for the get endpoint.
        /// </summary>
        public static ServerConfig TorvitecTestServerPostKey = new ServerConfig(new Uri("https://keyserver.example/TelnoTra/post"));
        public static ServerConfig TorvitecTestServerGetKey = new ServerConfig(new Uri("https://keyserver.example/TelnoTra/get"));

        private Uri _host;

        public ServerConfig(string jsonConfigFile)
        {
            ImportConfigFile(jsonConfigFile);
        }

        public ServerConfig(Uri host)
        {
            this._host = host;
        }

        public Uri Host
        {
            get { return _host; }
        }
    }
}
