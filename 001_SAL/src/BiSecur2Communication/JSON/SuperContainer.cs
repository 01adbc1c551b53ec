/*
 * Serializes a container object to JSON through ToString. A contract resolver can rename the
 * property called Parameter, so one container shape can emit different key names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Reflection;

namespace SAL.BiSecur2Communication.JSON
{
    public class SuperContainer
    {
        protected PropertyRenameSerializerContractResovler ContractResovler { get; set; }

        public override string ToString()
        {
            return ToJSON();
        }

        private string ToJSON()
        {
            var jsonSerializerSettings = new JsonSerializerSettings();
            // If a derived class never sets ContractResovler, it stays null, Json.NET uses its
            // default resolver and Parameter keeps its name.
            jsonSerializerSettings.ContractResolver = ContractResovler;

            // Passing this serializes the runtime type, so properties declared in derived
            // containers are included.
            return JsonConvert.SerializeObject(this, jsonSerializerSettings);
        }
    }

    public class PropertyRenameSerializerContractResovler : DefaultContractResolver
    {
        private string _parameterName;

        public PropertyRenameSerializerContractResovler(string parameterName)
        {
            _parameterName = parameterName;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);

            // Compares the name after base processing, so a property already renamed by a
            // JsonProperty attribute does not match. For example, with parameterName "Data",
            // Parameter is written as "Data".
            if (property.PropertyName == "Parameter")
            {
                property.PropertyName = _parameterName;
            }

            return property;
        }
    }
}
