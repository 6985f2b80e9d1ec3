/*
 * Loads a flat key=value settings file into a dictionary when constructed; any read or parse
 * failure is rethrown as ArgumentException so start-up stops.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SocketTest
{
    class ConfigurationData
    {
        internal Dictionary<String, String> data;

        internal ConfigurationData(String filePath) {
            data = new Dictionary<String, String>();
            // Missing file is reported before reading, with the path in the message.
            if (!File.Exists(filePath)) {
                throw new ArgumentException("Unable to locate configuration file at '" + filePath + "'.");
            }
            try
            {
                using (StreamReader reader = new StreamReader(filePath))
                {
                    String line = "";
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Empty lines and lines starting with # are skipped.
                        if (line.Length < 1 || line.StartsWith("#"))
                        { }
                        else
                        {
                            // Splits at the first '=' only, so "a=b=c" gives key "a" and value
                            // "b=c"; lines without '=' are ignored and surrounding spaces are
                            // kept.
                            int index = line.IndexOf('=');
                            if (index != -1)
                            {
                                String key = line.Substring(0, index);
                                String value = line.Substring(index + 1);

                                // Add throws on a repeated key, which the catch turns into
                                // ArgumentException, so duplicate keys abort loading.
                                data.Add(key, value);
                            }
                        }
                    }
                    reader.Close();
                }
            }
            //If there are any problems, throw an exception to stop initialization.
            catch (Exception e) { throw new ArgumentException("Could not process configuration file: " + e.Message); }
        }

        /// <summary>
        /// Parses on every call; throws if the key is absent or the value is not a whole number.
        /// </summary>
        internal int getInt(string p)
        {
            return int.Parse(data[p]);
        }
    }
}
