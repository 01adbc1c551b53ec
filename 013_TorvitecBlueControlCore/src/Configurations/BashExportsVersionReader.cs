/*
 * Reads an application version from a stream of shell "export KEY=VALUE" lines, taking the
 * VERSION_FULL and VERSION_CODE values and joining them into one System.Version. Lines without the
 * prefix or an equals sign are skipped. A later line overrides an earlier one with the same key,
 * and a missing key throws IOException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Configurations
{
    public class BashExportsVersionReader : IVersionReader
    {
        private const String PAIR_PREFIX = "export ";
        private const String PAIR_SEPARATOR = "=";

        private const String KEY_VERSIONCODE = "VERSION_CODE";
        private const String KEY_VERSIONFULL = "VERSION_FULL";

        /// <summary>
        /// Used to cut the key out from between the prefix and the first equals sign.
        /// </summary>
        private static readonly Int32 PAIR_PREFIX_LENGTH = PAIR_PREFIX.Length;

        private readonly TextReader _source;

        public BashExportsVersionReader(Stream stream)
        {
            // Read consumes the remaining lines of this reader, so a second call finds none and
            // throws.
            _source = new StreamReader(stream);
        }

        public Version Read()
        {
            String fullVersion = null;
            String versionCode = null;

            String line = _source.ReadLine();

            while (line != null)
            {
                if (TryParseLine(line, out var pair))
                {
                    // Key matching is exact and case-sensitive, although the "export " prefix is
                    // matched ignoring case.
                    switch (pair.Key)
                    {
                        case KEY_VERSIONCODE:
                            versionCode = pair.Value;
                            break;

                        case KEY_VERSIONFULL:
                            fullVersion = pair.Value;
                            break;
                    }
                }

                line = _source.ReadLine();
            }

            if (fullVersion is null || versionCode is null)
            {
                throw new IOException("Unable to read full version or version code from input stream");
            }

            return Version.Parse($"{fullVersion}.{versionCode}");
        }

        private Boolean TryParseLine(String line, out KeyValuePair<String, String> pair)
        {
            pair = default(KeyValuePair<String, String>);

            if (!line.StartsWith(PAIR_PREFIX, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // Only the first equals sign splits the line, so "export A=b=c" gives key "A" and
            // value "b=c".
            var separatorIndex = line.IndexOf(PAIR_SEPARATOR, StringComparison.OrdinalIgnoreCase);

            if (separatorIndex == -1)
            {
                return false;
            }

            // The key keeps any surrounding spaces, so "export  VERSION_CODE=1" yields the key "
            // VERSION_CODE", which Read ignores.
            var key = line.Substring(PAIR_PREFIX_LENGTH, separatorIndex - PAIR_PREFIX_LENGTH);
            var value = line.Substring(separatorIndex + 1);

            pair = new KeyValuePair<String, String>(key, value);

            return true;
        }
    }
}
