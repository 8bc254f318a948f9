/*
 * Defines a block type with the shared bool input and output and a data-type property, and
 * supplies helpers for numbered per-index properties. CreateProperty builds a string or a double
 * property for one index and keys it with GetPropertyKey. GetPropertyKey and GetSecondaryKey join
 * a prefix, a fixed OPS.K piece and the index. IsPropertyKey and IsSecondaryKey recognise keys by
 * those prefixes, and ParseIndex reads the number at the end of a key.
 */
using System;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
    static class IndexedPropertyBlockDescriptors
    {
        private static char separator;
        public static string FirstText;
        public static string SecondText;
        internal static string ThirdText;
        private static readonly string PropertyKeyPrefix;
        private static readonly string SecondaryKeyPrefix;
        static IndexedPropertyBlockDescriptors()
        {
            PropertyKeyPrefix = OPS.K(65766);
            SecondaryKeyPrefix = OPS.K(65779);
            // CountProperty defaults to 3 and, once the range attribute below is added, is bounded
            // to 1 through 32. Both it and TypeProperty can be edited only at design time.
            CountProperty = new Int64BlockPropertyDescriptor(OPS.K(65792), OPS.K(65813), 3L, WorkflowPropertyAccess.DesignTimeOnly, OPS.K(65846), OPS.K(65921), Array.Empty<SympholightCore.Workflow.Model.DataTypes.IBlockDataType>());
            // TypeProperty defaults to the name of the bool block data type.
            TypeProperty = new StringBlockPropertyDescriptor(OPS.K(65938), OPS.K(62010), BoolBlockDataType.Instance.Name, WorkflowPropertyAccess.DesignTimeOnly, OPS.K(65959), OPS.K(65921), Array.Empty<SympholightCore.Workflow.Model.DataTypes.IBlockDataType>());
            IPortDescriptor[] port_descriptors = new IPortDescriptor[]
            {
                BoolPortDescriptors.xn,
                BoolPortDescriptors.xo
            };
            BlockPropertyDescriptor[] property_descriptors = new BlockPropertyDescriptor[]
            {
                TypeProperty
            };
            Definition = new BlockType(OPS.K(66002), OPS.K(66027), false, port_descriptors, property_descriptors, null);
            CountProperty.AddAttributes(new BlockPropertyValueRangeAttribute(1L, 32L));
        }
        public static readonly IBlockType Definition;
        public static readonly Int64BlockPropertyDescriptor CountProperty;
        public static readonly StringBlockPropertyDescriptor TypeProperty;
        internal static IDesignTimeBlockProperty CreateProperty(int index, IDesignTimeBlock block, string value, string label = null)
        {
            if (label == null)
            {
                // Display labels are one-based while keys stay zero-based: index 0 gets a label
                // ending in 1, but its key from GetPropertyKey ends in 0.
                label = OPS.K(45532) + (index + 1).ToString();
            }
            // A new descriptor is built on each call, and only its design-time instance for the
            // given block is returned.
            return new StringBlockPropertyDescriptor(GetPropertyKey(index), OPS.K(23394) + label, value, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(65583), OPS.K(65739), Array.Empty<SympholightCore.Workflow.Model.DataTypes.IBlockDataType>()).CreateDesignTimeInstance(block);
        }
        internal static IDesignTimeBlockProperty CreateProperty(int index, IDesignTimeBlock block, double value, string label = null)
        {
            if (label == null)
            {
                label = OPS.K(45532) + (index + 1).ToString();
            }
            return new DoubleBlockPropertyDescriptor(GetPropertyKey(index), OPS.K(23394) + label, value, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(65583), OPS.K(65739), Array.Empty<SympholightCore.Workflow.Model.DataTypes.IBlockDataType>()).CreateDesignTimeInstance(block);
        }
        internal static bool IsPropertyKey(string key)
        {
            // Null or empty keys return false. The prefix test is ordinal, so it is case-sensitive
            // and ignores culture.
            return !string.IsNullOrEmpty(key) && key.StartsWith(PropertyKeyPrefix, StringComparison.Ordinal);
        }
        internal static bool IsSecondaryKey(string key)
        {
            return !string.IsNullOrEmpty(key) && key.StartsWith(SecondaryKeyPrefix, StringComparison.Ordinal);
        }
        internal static int ParseIndex(string key)
        {
            if (!string.IsNullOrEmpty(key))
            {
                string text = string.Empty;
                // Characters are collected from the end back to the last underscore. For "p_12",
                // text becomes "12" and 12 is returned. A key with no underscore is parsed whole,
                // and "p_" leaves text empty, so parsing fails.
                for (int i = key.Length - 1; i >= 0; i--)
                {
                    if (key[i] == '_')
                    {
                        break;
                    }

                    text = key[i] + text;
                }

                if (int.TryParse(text, out var result))
                {
                    return result;
                }
            }

            // Null, empty and unparsable keys all yield -1.
            return -1;
        }
        internal static string GetPropertyKey(int index)
        {
            return PropertyKeyPrefix + OPS.K(45930) + index;
        }
        internal static string GetSecondaryKey(int index)
        {
            return SecondaryKeyPrefix + OPS.K(45930) + index;
        }
    }
}
