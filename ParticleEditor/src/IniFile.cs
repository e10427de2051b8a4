/*
 * Keeps an INI-style settings file in memory as a case-insensitive map from section name to a
 * case-insensitive map of keys to values. The constructor parses the file once, if it exists, and
 * reads are then served only from memory. Each write updates memory first and then rewrites the
 * whole file from it. A missing file just starts empty and is created on the first write.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Ini
{
    /// <summary>
    /// A Windows-style profile file: [section] headers and key=value lines. Section and key names
    /// are case-insensitive; every write saves the whole file.
    /// </summary>
    public class IniFile
    {
        /// <summary>
        /// Path given to the constructor; every IniWriteValue overwrites this file.
        /// </summary>
        private string m_Path;
        private Dictionary<string, Dictionary<string, string>> m_Sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public IniFile(string path)
        {
            m_Path = path;
            if (!File.Exists(path))
                return;

            Dictionary<string, string> section = null;
            // A line is skipped if it comes before the first [section] header, has no '=', or has
            // '=' as its first character. A repeated header reuses the existing section, and a
            // repeated key keeps the last value read.
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = GetSection(line.Substring(1, line.Length - 2).Trim());
                }
                else if (section != null && line.IndexOf('=') > 0)
                {
                    int eq = line.IndexOf('=');
                    // Key and value are both trimmed, so spaces around '=' and at the line ends
                    // are lost. For 'Port = 80 ' the key is Port and the value is 80.
                    section[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            }
        }

        /// <summary>
        /// Returns the named section, creating and storing an empty one on first use; both the
        /// parser and writes go through here.
        /// </summary>
        private Dictionary<string, string> GetSection(string name)
        {
            Dictionary<string, string> section;
            if (!m_Sections.TryGetValue(name, out section))
            {
                section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                m_Sections.Add(name, section);
            }
            return section;
        }

        public string IniReadValueDefault(string section, string key, string defaultValue)
        {
            Dictionary<string, string> keys;
            string value;
            // A missing section and a missing key both give defaultValue, and nothing is created.
            if (m_Sections.TryGetValue(section, out keys) && keys.TryGetValue(key, out value))
                return value;
            return defaultValue;
        }

        public void IniWriteValue(string section, string key, string value)
        {
            // Memory is updated before the file is opened, so if writing fails the new value still
            // holds for later reads.
            GetSection(section)[key] = value;

            // Opening a StreamWriter on the path truncates the file, and then every section is
            // written back, each followed by a blank line.
            using (StreamWriter writer = new StreamWriter(m_Path))
            {
                foreach (KeyValuePair<string, Dictionary<string, string>> s in m_Sections)
                {
                    writer.WriteLine("[" + s.Key + "]");
                    foreach (KeyValuePair<string, string> k in s.Value)
                        writer.WriteLine(k.Key + "=" + k.Value);
                    writer.WriteLine();
                }
            }
        }
    }
}
