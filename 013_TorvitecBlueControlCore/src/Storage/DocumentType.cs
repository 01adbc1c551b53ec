using Torvitec.App.Core.Extensions;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Storage
{
    public class DocumentType
    {

        private static readonly DocumentType _template = new DocumentType("template");
        private static readonly DocumentType _pragma = new DocumentType("pragma");
        private static readonly DocumentType _eventFilter = new DocumentType("eventFilter");

        public const string Identifier = "type";

        private DocumentType(string tableName)
        {
            Guard.NotNull(tableName, nameof(tableName));
            Value = tableName;
        }

        public static DocumentType Template => _template;
        public static DocumentType Pragma => _pragma;
        public static DocumentType EventFilter => _eventFilter;


        public string Value { get; }
        
        /// <summary>
        /// Returns false for null and for objects of any other type.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is DocumentType docType && Value.Equals(docType.Value);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }
    }
}
