// Stand-in for Karambolo.PO (not served): reads a Gettext PO file into a catalog of msgid/msgstr
// pairs. Comments and msgctxt lines are skipped, quoted continuation lines are joined and the C
// escapes \n \t \" \\ are decoded; a line it cannot read becomes a diagnostic and fails the parse.
using System.Text;

namespace Karambolo.PO
{
    public class POStringDecodingOptions
    {
        public bool KeepKeyStringsPlatformIndependent { get; set; }
    }

    public class POParserSettings
    {
        public POStringDecodingOptions StringDecodingOptions { get; set; }
    }

    public class Diagnostic
    {
        public Diagnostic(int line, string message)
        {
            Line = line;
            Message = message;
        }

        public int Line { get; }
        public string Message { get; }

        public override string ToString() => $"line {Line}: {Message}";
    }

    public readonly struct POKey
    {
        /// <summary>
        /// The key here carries only a message id, unlike Karambolo.PO's key, which also takes a
        /// plural id and a context id.
        /// </summary>
        public POKey(string id) => Id = id;

        public string Id { get; }
    }

    public class POCatalog
    {
        private readonly Dictionary<string, string> _translations = new Dictionary<string, string>(StringComparer.Ordinal);

        internal void Add(string id, string translation) => _translations[id] = translation;

        public string GetTranslation(POKey key) => _translations.TryGetValue(key.Id ?? string.Empty, out var text) ? text : null;
    }

    public class POParseResult
    {
        internal POParseResult(POCatalog catalog, IReadOnlyList<Diagnostic> diagnostics)
        {
            Catalog = catalog;
            Diagnostics = diagnostics;
        }

        public bool Success => Diagnostics.Count == 0;
        public POCatalog Catalog { get; }
        public IReadOnlyList<Diagnostic> Diagnostics { get; }
    }

    public class POParser
    {
        /// <summary>
        /// The settings argument is ignored in this stub, unlike Karambolo.PO, whose parser applies
        /// the settings it is given.
        /// </summary>
        public POParser(POParserSettings settings = null)
        {
        }

        public POParseResult Parse(Stream stream)
        {
            ArgumentNullException.ThrowIfNull(stream);
            var catalog = new POCatalog();
            var diagnostics = new List<Diagnostic>();
            string id = null, keyword = null;
            StringBuilder text = null;
            var reader = new StreamReader(stream);
            var number = 0;

            // Only plain msgid/msgstr pairs reach the catalog: msgctxt, msgid_plural and msgstr[n]
            // text is read and then dropped, so context and plural entries are missing, unlike
            // Karambolo.PO, which keeps them under their context and plural keys.
            void Complete()
            {
                if (keyword == "msgid") id = text.ToString();
                else if (keyword == "msgstr" && id != null) catalog.Add(id, text.ToString());
                keyword = null;
            }

            for (var line = reader.ReadLine(); line != null; line = reader.ReadLine())
            {
                number++;
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith('#')) continue;
                if (line.StartsWith('"') && keyword != null)
                {
                    if (!TryUnquote(line, out var part)) diagnostics.Add(new Diagnostic(number, "Invalid string."));
                    text.Append(part);
                    continue;
                }

                if (keyword != null) Complete();
                var space = line.IndexOf(' ');
                var word = space < 0 ? line : line.Substring(0, space);
                if (word != "msgid" && word != "msgstr" && word != "msgctxt" && word != "msgid_plural" && !word.StartsWith("msgstr[", StringComparison.Ordinal))
                {
                    diagnostics.Add(new Diagnostic(number, $"Unexpected keyword \"{word}\"."));
                    continue;
                }

                if (word == "msgstr" && id == null) diagnostics.Add(new Diagnostic(number, "msgstr without msgid."));
                if (!TryUnquote(space < 0 ? string.Empty : line.Substring(space + 1).Trim(), out var value)) diagnostics.Add(new Diagnostic(number, "Invalid string."));
                keyword = word;
                text = new StringBuilder(value);
            }

            if (keyword != null) Complete();
            return new POParseResult(catalog, diagnostics);
        }

        private static bool TryUnquote(string quoted, out string value)
        {
            value = string.Empty;
            if (quoted.Length < 2 || quoted[0] != '"' || quoted[^1] != '"') return false;
            var builder = new StringBuilder();
            for (var i = 1; i < quoted.Length - 1; i++)
            {
                var c = quoted[i];
                if (c == '\\' && i + 1 < quoted.Length - 1)
                {
                    c = quoted[++i] switch { 'n' => '\n', 't' => '\t', 'r' => '\r', var other => other };
                }
                builder.Append(c);
            }

            value = builder.ToString();
            return true;
        }
    }
}
