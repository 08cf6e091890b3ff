// Stand-in for the CommandLineParser 1.9 API (NuGet serves only 2.x, whose API differs): only the
// members the configuration tool calls. It parses short (-m value) and long (--mode value) options
// into the properties marked with OptionAttribute.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace CommandLine
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class OptionAttribute : Attribute
    {
        public OptionAttribute(char shortName, string longName)
        {
            ShortName = shortName;
            LongName = longName;
        }

        public char ShortName { get; private set; }
        public string LongName { get; private set; }
        public object DefaultValue { get; set; }
        public bool Required { get; set; }
        public string HelpText { get; set; }
    }

    public sealed class ParserSettings
    {
        public ParserSettings(bool caseSensitive, bool mutuallyExclusive, bool ignoreUnknownArguments, TextWriter helpWriter)
        {
            CaseSensitive = caseSensitive;
            IgnoreUnknownArguments = ignoreUnknownArguments;
        }

        public bool CaseSensitive { get; private set; }
        public bool IgnoreUnknownArguments { get; private set; }
    }

    public sealed class Parser
    {
        private readonly ParserSettings _settings;

        public Parser(ParserSettings settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// Fills options from args: each option not given takes its DefaultValue, a bool option is a
        /// bare switch, an enum value matches its name in any letter case. Returns false when a value
        /// does not parse, a required option is missing, or (unless ignored) an argument is unknown.
        /// </summary>
        public bool ParseArguments(string[] args, object options)
        {
            var byName = new Dictionary<string, PropertyInfo>(_settings.CaseSensitive ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase);
            var given = new HashSet<PropertyInfo>();
            foreach (PropertyInfo property in options.GetType().GetProperties())
            {
                var option = (OptionAttribute)Attribute.GetCustomAttribute(property, typeof(OptionAttribute));
                if (option != null)
                {
                    byName["-" + option.ShortName] = property;
                    byName["--" + option.LongName] = property;
                    if (option.DefaultValue != null)
                    {
                        property.SetValue(options, option.DefaultValue, null);
                    }
                }
            }

            bool ok = true;
            for (int i = 0; i < args.Length; i++)
            {
                PropertyInfo property;
                if (!byName.TryGetValue(args[i], out property))
                {
                    ok &= _settings.IgnoreUnknownArguments;
                    continue;
                }

                given.Add(property);
                if (property.PropertyType == typeof(bool))
                {
                    property.SetValue(options, true, null);
                    continue;
                }

                object value;
                if (i + 1 >= args.Length || !TryConvert(args[++i], property.PropertyType, out value))
                {
                    ok = false;
                    continue;
                }
                property.SetValue(options, value, null);
            }

            foreach (var entry in byName.Values)
            {
                var option = (OptionAttribute)Attribute.GetCustomAttribute(entry, typeof(OptionAttribute));
                ok &= !option.Required || given.Contains(entry);
            }
            return ok;
        }

        private static bool TryConvert(string text, Type type, out object value)
        {
            value = null;
            try
            {
                if (type.IsEnum)
                {
                    value = Enum.Parse(type, text, true);
                    return Enum.IsDefined(type, value);
                }
                value = Convert.ChangeType(text, type);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
