// Stand-in for the CommandLine parser library (1.9 form): fills an attributed options object
// from the arguments. Forms: --name, --name value, --name=value, -s, -abc (switches), -c value;
// other arguments go to the value list. -h/--help (the help option) writes the usage to the
// help writer and fails the parse without errors; on errors the parser state of the options
// gets them, the usage is written and the parse fails. Names are case-sensitive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace CommandLine
{
    public sealed class Parser
    {
        public Parser(TextWriter helpWriter)
        {
            HelpWriter = helpWriter;
        }

        public static Parser Default { get; } = new Parser(Console.Error);

        public TextWriter HelpWriter { get; }

        public bool ParseArguments(string[] args, object options)
        {
            args = args ?? new string[0];
            var help = GetHelpMethod(options);
            if (help != null && args.Any(a => IsName(a, help.Value.Attribute)))
            {
                WriteHelp(options, help.Value.Method);
                return false;
            }

            var errors = Parse(args, options);
            if (errors.Count == 0)
            {
                return true;
            }

            var stateProperty = options.GetType().GetProperties().FirstOrDefault(p => p.GetCustomAttribute<ParserStateAttribute>() != null);
            if (stateProperty != null)
            {
                var state = new ParserState();
                foreach (var error in errors)
                {
                    state.Errors.Add(error);
                }

                stateProperty.SetValue(options, state);
            }

            if (help != null)
            {
                WriteHelp(options, help.Value.Method);
            }

            return false;
        }

        internal static IEnumerable<(PropertyInfo Property, OptionAttribute Attribute)> GetOptions(object options)
        {
            return options.GetType().GetProperties()
                .Select(p => (Property: p, Attribute: p.GetCustomAttribute<OptionAttribute>()))
                .Where(o => o.Attribute != null);
        }

        internal static (MethodInfo Method, HelpOptionAttribute Attribute)? GetHelpMethod(object options)
        {
            foreach (var method in options.GetType().GetMethods())
            {
                var attribute = method.GetCustomAttribute<HelpOptionAttribute>();
                if (attribute != null)
                {
                    return (method, attribute);
                }
            }

            return null;
        }

        private static bool IsName(string arg, OptionAttribute attribute)
        {
            return arg == "--" + attribute.LongName || (attribute.ShortName.HasValue && arg == "-" + attribute.ShortName.Value);
        }

        private void WriteHelp(object options, MethodInfo method)
        {
            HelpWriter?.Write(method.Invoke(options, null));
        }

        private static List<ParsingError> Parse(string[] args, object options)
        {
            var errors = new List<ParsingError>();
            var known = GetOptions(options).ToList();
            var valueProperty = options.GetType().GetProperties().FirstOrDefault(p => p.GetCustomAttribute<ValueListAttribute>() != null);
            var values = new List<string>();

            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];
                if (arg.StartsWith("--", StringComparison.Ordinal) && arg.Length > 2)
                {
                    string name = arg.Substring(2);
                    string value = null;
                    int equals = name.IndexOf('=');
                    if (equals >= 0)
                    {
                        value = name.Substring(equals + 1);
                        name = name.Substring(0, equals);
                    }

                    var option = known.FirstOrDefault(o => o.Attribute.LongName == name);
                    if (option.Attribute == null)
                    {
                        errors.Add(new ParsingError(arg, "unknown option"));
                        continue;
                    }

                    Assign(option.Property, value, args, ref i, arg, errors, options);
                }
                else if (arg.StartsWith("-", StringComparison.Ordinal) && arg.Length > 1)
                {
                    for (int c = 1; c < arg.Length; c++)
                    {
                        string given = "-" + arg[c];
                        var option = known.FirstOrDefault(o => o.Attribute.ShortName == arg[c]);
                        if (option.Attribute == null)
                        {
                            errors.Add(new ParsingError(given, "unknown option"));
                            continue;
                        }

                        string value = null;
                        if (option.Property.PropertyType != typeof(bool) && c < arg.Length - 1)
                        {
                            // -cvalue: the rest of the argument is the value
                            value = arg.Substring(c + 1);
                            c = arg.Length;
                        }

                        Assign(option.Property, value, args, ref i, given, errors, options);
                    }
                }
                else
                {
                    values.Add(arg);
                }
            }

            if (values.Count > 0 || valueProperty != null)
            {
                // the value list is always set, empty when no value was given
                var attribute = valueProperty?.GetCustomAttribute<ValueListAttribute>();
                if (attribute == null)
                {
                    errors.AddRange(values.Select(v => new ParsingError(v, "unexpected value")));
                }
                else if (attribute.MaximumElements >= 0 && values.Count > attribute.MaximumElements)
                {
                    errors.Add(new ParsingError(values[attribute.MaximumElements], "too many values (at most " + attribute.MaximumElements + ")"));
                }
                else
                {
                    var list = (IList)Activator.CreateInstance(attribute.ConcreteType);
                    foreach (var value in values)
                    {
                        list.Add(value);
                    }

                    valueProperty.SetValue(options, list);
                }
            }

            return errors;
        }

        private static void Assign(PropertyInfo property, string value, string[] args, ref int i, string given, List<ParsingError> errors, object options)
        {
            if (property.PropertyType == typeof(bool))
            {
                if (value != null)
                {
                    errors.Add(new ParsingError(given, "takes no value"));
                    return;
                }

                property.SetValue(options, true);
                return;
            }

            if (value == null)
            {
                if (i + 1 >= args.Length)
                {
                    errors.Add(new ParsingError(given, "needs a value"));
                    return;
                }

                value = args[++i];
            }

            try
            {
                var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                property.SetValue(options, type.IsEnum ? Enum.Parse(type, value, false) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
            }
            catch (Exception)
            {
                errors.Add(new ParsingError(given, "has a value of the wrong format"));
            }
        }
    }
}
