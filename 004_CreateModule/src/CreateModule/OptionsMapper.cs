/*
 * Copies parsed switch values onto an object's public properties and, recursively, onto the
 * objects those properties hold. A property of type string, string[], int or int? is set when its
 * OptionProperty name has values in the dictionary. Other class-typed properties with a non-null
 * value are descended into. The static parsing set records objects currently being mapped, so a
 * reference back to an ancestor is not walked again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace CreateModule
{
    static class OptionsMapper
    {
        private static HashSet<object> parsing = new HashSet<object>();

        public static void MapToProperties(Dictionary<string, Option> options, Object instance)
        {
            if (options == null)
                throw new ArgumentNullException("options");
            if (instance == null)
                throw new ArgumentNullException("instance");

            parsing.Add(instance);

            PropertyInfo[] ps = instance.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty | BindingFlags.SetProperty);
            foreach (PropertyInfo p in ps)
            {
                // Only the first attribute is read, and attributes inherited from a base property
                // are ignored.
                OptionPropertyAttribute[] atts = ((OptionPropertyAttribute[])p.GetCustomAttributes(typeof(OptionPropertyAttribute), false));

                if (p.PropertyType == typeof(string) || p.PropertyType == typeof(string[]) || p.PropertyType == typeof(int) || p.PropertyType == typeof(int?))
                {
                    if (atts.Length > 0 &&
                        !string.IsNullOrEmpty(atts[0].OptionName) &&
                        options.HasValue(atts[0].OptionName))
                    {
                        Option o = options[atts[0].OptionName];
                        if (o != null && o.HasValue)
                        {
                            if (p.PropertyType == typeof(string))
                            {
                                // A string property takes just the first value: "-version 1.2
                                // extra" sets "1.2".
                                p.SetValue(instance, o.Values[0], null);

                            }
                            else if (p.PropertyType == typeof(string[]))
                            {
                                p.SetValue(instance, o.Values, null);
                            }
                            else if (p.PropertyType == typeof(int?) || p.PropertyType == typeof(int))
                            {
                                int val;
                                // For example, "-parallel 4" sets 4, while "-parallel x" sets an
                                // int? to null and leaves an int unchanged.
                                if (int.TryParse(o.Values[0], out val))
                                {
                                    p.SetValue(instance, val, null);
                                }
                                else if (p.PropertyType == typeof(int?))
                                {
                                    p.SetValue(instance, null, null);
                                }
                            }
                        }
                    }
                }
                else if (p.PropertyType.IsClass)
                {
                    object propValue = p.GetValue(instance, null);
                    if (propValue != null && !parsing.Contains(propValue))
                        MapToProperties(options, propValue);
                }

            }

            // Removing the instance afterwards lets the same object be mapped again by a later
            // call.
            parsing.Remove(instance);

        }
    }
}
