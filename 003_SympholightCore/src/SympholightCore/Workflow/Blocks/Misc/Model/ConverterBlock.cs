/*
 * Holds the shared, static description of the converter block: one port descriptor for each data
 * type and direction, the properties that choose those types, the optional date and rounding
 * properties, and two tables of allowed type pairs. The static constructor builds the block type
 * with only the string ports and the two type-choice properties, then fills both tables. The
 * design-time block swaps ports and properties in and out using these descriptors. It also asks
 * the two Create…ConversionList methods which type names one side may take, given the other side's
 * choice.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using A;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model.Runtime;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    #region Design Time Model

    /// <summary>
    /// The class object that is used to describe a Conversion Block at design-time.
    /// </summary>
    public static class ConverterBlock
    {
        #region Fields

        /// <summary>
        /// Appended to the help text of DateTimeFormat. Static field initializers run in textual
        /// order, so this must stay above that descriptor.
        /// </summary>
        private static readonly string EnumerationValuesDateTime = "https://learn.microsoft.com/en-us/dotnet/standard/base-types/standard-date-and-time-format-strings";
        /// <summary>
        /// Computed once, at type initialization, from the cultures present at that moment. It is
        /// appended to the Localization help text, so it must be declared before Localization.
        /// </summary>
        private static readonly string EnumerationValues = OPS.K(61323) + CreateCultureList();

        #endregion Fields

        #region Descriptors

        /// <summary>
        /// Defines the list of available date orders
        /// </summary>
        public enum AvailableDateOrders
        {
            /// <summary>
            /// The Description texts give the readable labels; DayMonthYear is the default taken by
            /// InputDateOrder.
            /// </summary>
            [Description("Day/Month/Year")]
            DayMonthYear,
            [Description("Month/Day/Year")]
            MonthDayYear,
            [Description("Year/Month/Day")]
            YearMonthDay
        }

        /// <summary>
        /// The localization descriptors.
        /// </summary>
        public static readonly InterchangeableInputDescriptor Localization = new InterchangeableInputDescriptor(
            new StringPortDescriptor("Localization", "Localization", PortDirection.In, AllowedPortModes.Passive),
            new StringBlockPropertyDescriptor("Localization", "Localization", "",
                WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Set the localization to use in the backward conversion. The available options are:" + EnumerationValues),
            InterchangeableInputType.Property);

        // Port(s) - In.
        public static readonly Int64PortDescriptor Int64PortIn = new Int64PortDescriptor(
            "Int64_In", "In", PortDirection.In, AllowedPortModes.Both, OPS.K(61705));
        /// <summary>
        /// All input descriptors share the display name "In" and all output descriptors share
        /// "Out". The design-time block keeps only one of each on a block at a time.
        /// </summary>
        public static readonly DoublePortDescriptor DoublePortIn = new DoublePortDescriptor(
            "Double_In", "In", PortDirection.In, AllowedPortModes.Both, OPS.K(61705));
        public static readonly StringPortDescriptor StringPortIn = new StringPortDescriptor(
            "String_In", "In", PortDirection.In, AllowedPortModes.Both, OPS.K(61705));
        public static readonly BoolPortDescriptor BoolPortIn = new BoolPortDescriptor(
            "Bool_In", "In", PortDirection.In, AllowedPortModes.Both, OPS.K(61705));
        /// <summary>
        /// Also used for DateTime inputs, and ObjectPortOut for DateTime outputs, because no
        /// DateTime port descriptor exists.
        /// </summary>
        public static readonly ObjectPortDescriptor ObjectPortIn = new ObjectPortDescriptor(
            "Object_In", "In", PortDirection.In, AllowedPortModes.Both, OPS.K(61705));

        // Port(s) - Out.
        public static readonly Int64PortDescriptor Int64PortOut = new Int64PortDescriptor(
            "Int64_Out", "Out", PortDirection.Out, AllowedPortModes.Both, OPS.K(61854));
        public static readonly DoublePortDescriptor DoublePortOut = new DoublePortDescriptor(
            "Double_Out", "Out", PortDirection.Out, AllowedPortModes.Both, OPS.K(61854));
        public static readonly StringPortDescriptor StringPortOut = new StringPortDescriptor(
            "String_Out", "Out", PortDirection.Out, AllowedPortModes.Both, OPS.K(61854));
        public static readonly BoolPortDescriptor BoolPortOut = new BoolPortDescriptor(
            "Bool_Out", "Out", PortDirection.Out, AllowedPortModes.Both, OPS.K(61854));
        public static readonly ObjectPortDescriptor ObjectPortOut = new ObjectPortDescriptor(
            "Object_Out", "Out", PortDirection.Out, AllowedPortModes.Both, OPS.K(61854));

        // Property(ies).
        public static readonly StringBlockPropertyDescriptor InputPortTypes = new StringBlockPropertyDescriptor(
            "PortType", OPS.K(62010), typeof(StringType).Name, WorkflowPropertyAccess.DesignTimeOnly,
            "Specify the data type for the first (input) port.", OPS.K(61705));
        /// <summary>
        /// Unlike InputPortTypes, which is design-time only, this one is also readable at run time.
        /// Both default to the StringType name, matching the string ports the block type starts
        /// with.
        /// </summary>
        public static readonly StringBlockPropertyDescriptor OutputPortTypes = new StringBlockPropertyDescriptor(
            "Output_PortType", OPS.K(62010), typeof(StringType).Name, WorkflowPropertyAccess.DesignTimeRuntimeReadable,
            "Specify the data type for the second (output) port.", OPS.K(61854));
        /// <summary>
        /// Added to a block only while the input type is String and the output type is DateTime.
        /// </summary>
        public static readonly EnumBlockPropertyDescriptor<AvailableDateOrders> InputDateOrder =
            new EnumBlockPropertyDescriptor<AvailableDateOrders>("PropertyDateOrder", "Input Date Order",
                AvailableDateOrders.DayMonthYear, WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                "Select one of the available orders once a conversion has been selected for Date time.", OPS.K(62426));
        /// <summary>
        /// Not part of the block type's property list. It is added to a block only while its input
        /// type is Double, or when a saved block carries it.
        /// </summary>
        public static readonly EnumBlockPropertyDescriptor<RoundingRules> MathRoundingRules =
            new EnumBlockPropertyDescriptor<RoundingRules>("MathRoundingRule", "Rounding rule",
                RoundingRules.Round, WorkflowPropertyAccess.FullAccess,
                "Set the rounding mode. (Round, Floor or Ceiling)");

        /// <summary>
        /// Added to a block only while the input type is DateTime and the output type is String.
        /// Its default value is empty.
        /// </summary>
        public static readonly StringBlockPropertyDescriptor DateTimeFormat = new StringBlockPropertyDescriptor(
            "DateTimeFormat", "DateTime format", "", WorkflowPropertyAccess.DesignTimeRuntimeReadable,
            "Must be in .NET standard format, specified at: " + EnumerationValuesDateTime, "yyyy-MM-dd HH:mm:ss.fffzzz");
        #endregion Descriptors

        #region Background

        /// <summary>
        /// The conversion matrix used to define possible combinations using convert.
        /// </summary>
        private static readonly Dictionary<string, List<string>> s_forwardConversionMatrix;

        /// <summary>
        /// The conversion matrix used to define possible combinations using convert to.
        /// </summary>
        private static readonly Dictionary<string, List<string>> s_backwardConversionMatrix;

        // Sort of static constructor.
        static ConverterBlock()
        {
            // Static field initializers have already run before this body, so every descriptor
            // used here is built. The block type starts with the string pair, which the
            // design-time block replaces as types are chosen.
            var portDescrs = new IPortDescriptor[] {
                StringPortIn, StringPortOut
            };

            // Property descriptors.
            var propertyDescrs = new BlockPropertyDescriptor[] {
                InputPortTypes, OutputPortTypes
            };

            // Init descriptors.
            var localInitDescrs = new InterchangeableInputDescriptor[] {
                Localization
            };

            // MathRoundingRules, InputDateOrder and DateTimeFormat are left out here; they are
            // added to each block only when needed.
            Type = new BlockType(typeof(ConverterBlock).Name, "Type",
                true, portDescrs, propertyDescrs, localInitDescrs);

            // Keys are input type names, and each list holds the output types that input may
            // convert to. For example, an Int64Type input allows Int64, Bool, String and DateTime
            // outputs, but not Double.
            s_forwardConversionMatrix = new Dictionary<string, List<string>>();
            s_forwardConversionMatrix[typeof(StringType).Name] = new List<string>()
            {
                typeof(StringType).Name, typeof(Int64Type).Name, typeof(DoubleType).Name, typeof(BoolType).Name, typeof(DateTimeType).Name, typeof(ObjectType).Name, typeof(AnyType).Name
            };

            s_forwardConversionMatrix[typeof(DoubleType).Name] = new List<string>()
            {
                typeof(DoubleType).Name, typeof(Int64Type).Name, typeof(BoolType).Name, typeof(StringType).Name, typeof(ObjectType).Name, typeof(DateTimeType).Name
            };

            s_forwardConversionMatrix[typeof(Int64Type).Name] = new List<string>()
            {
                typeof(Int64Type).Name, typeof(BoolType).Name, typeof(StringType).Name, typeof(DateTimeType).Name
            };

            s_forwardConversionMatrix[typeof(BoolType).Name] = new List<string>()
            {
                typeof(BoolType).Name, typeof(Int64Type).Name, typeof(DoubleType).Name, typeof(StringType).Name
            };

            s_forwardConversionMatrix[typeof(ObjectType).Name] = new List<string>()
            {
                typeof(ObjectType).Name, typeof(DoubleType).Name, typeof(StringType).Name
            };

            s_forwardConversionMatrix[typeof(DateTimeType).Name] = new List<string>()
            {
                typeof(DateTimeType).Name, typeof(Int64Type).Name, typeof(DoubleType).Name, typeof(StringType).Name
            };

            // An AnyType input offers only AnyType and String as outputs.
            s_forwardConversionMatrix[typeof(AnyType).Name] = new List<string>()
            {
                typeof(AnyType).Name, typeof(StringType).Name
            };

            // --- Backward conversion.
            s_backwardConversionMatrix = new Dictionary<string, List<string>>();
            // Keys are output type names, and each list holds the input types allowed for that
            // output. For example, a BoolType output accepts Bool, Int64, Double and String
            // inputs, but not DateTime.
            s_backwardConversionMatrix[typeof(StringType).Name] = new List<string>()
            {
                typeof(StringType).Name, typeof(Int64Type).Name, typeof(DoubleType).Name, typeof(BoolType).Name, typeof(DateTimeType).Name, typeof(ObjectType).Name, typeof(AnyType).Name
            };

            s_backwardConversionMatrix[typeof(DoubleType).Name] = new List<string>()
            {
                typeof(DoubleType).Name, typeof(StringType).Name, typeof(DateTimeType).Name, typeof(BoolType).Name, typeof(ObjectType).Name
            };

            s_backwardConversionMatrix[typeof(Int64Type).Name] = new List<string>()
            {
                typeof(Int64Type).Name, typeof(DoubleType).Name, typeof(StringType).Name, typeof(BoolType).Name, typeof(DateTimeType).Name
            };

            s_backwardConversionMatrix[typeof(BoolType).Name] = new List<string>()
            {
                typeof(BoolType).Name, typeof(Int64Type).Name, typeof(DoubleType).Name, typeof(StringType).Name
            };

            s_backwardConversionMatrix[typeof(ObjectType).Name] = new List<string>()
            {
                typeof(ObjectType).Name, typeof(DoubleType).Name, typeof(StringType).Name
            };

            s_backwardConversionMatrix[typeof(DateTimeType).Name] = new List<string>()
            {
                typeof(DateTimeType).Name, typeof(Int64Type).Name, typeof(DoubleType).Name, typeof(StringType).Name
            };

            s_backwardConversionMatrix[typeof(AnyType).Name] = new List<string>()
            {
                typeof(AnyType).Name, typeof(StringType).Name
            };
        }
        #endregion Background

        #region Type
        /// <summary>
        /// The block type object for the converter block at design-time.
        /// </summary>
        public static readonly IBlockType Type;
        #endregion Type

        #region Utility
        /// <summary>
        /// Create a list of conversion based on the input type.
        /// </summary>
        /// <param name="inputTypeName">Name of the data type of the input port.</param>
        /// <returns>Conversion list based on the input type name.</returns>
        public static List<string> CreateForwardConversionList(string inputTypeName)
        {
            // Null or empty means no input type is chosen yet, so every type is offered. A fresh
            // list is built on each such call.
            if (string.IsNullOrEmpty(inputTypeName))
            {
                return new List<string>()
                {
                    typeof(Int64Type).Name, typeof(DoubleType).Name, typeof(BoolType).Name, typeof(StringType).Name, typeof(DateTimeType).Name, typeof(ObjectType).Name, typeof(AnyType).Name
                };
            }
            // Returns the list stored in the table itself, so every caller shares that same
            // instance. A name that is not a key throws KeyNotFoundException.
            return s_forwardConversionMatrix[inputTypeName];
        }


        /// <summary>
        /// Create a list of conversion based on the output type.
        /// </summary>
        /// <param name="outputTypeName">Name of the data type of the output port.</param>
        /// <returns>Conversion list based on the output type name.</returns>
        public static List<string> CreateBackwardConversionList(string outputTypeName)
        {
            // Null or empty means no output type is chosen yet, so every input type is offered in
            // a new list.
            if (string.IsNullOrEmpty(outputTypeName))
            {
                return new List<string>()
                {
                    typeof(Int64Type).Name, typeof(DoubleType).Name, typeof(BoolType).Name, typeof(StringType).Name, typeof(DateTimeType).Name, typeof(ObjectType).Name, typeof(AnyType).Name
                };
            }
            // Same sharing and missing-key behavior as the forward lookup.
            return s_backwardConversionMatrix[outputTypeName];
        }

        /// <summary>
        /// Create the list of the available specific cultures.
        /// </summary>
        /// <returns>One line per culture with its name and display name.</returns>
        private static string CreateCultureList()
        {
            // SpecificCultures excludes neutral and invariant cultures. DisplayName follows the
            // current UI culture at the moment the type is initialized.
            CultureInfo[] cultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures);
            string values = string.Empty;
            foreach (CultureInfo culture in cultures)
            {
                // Each culture adds one line, its name, " - ", its display name and a newline, for
                // example "en-US - English (United States)". With no cultures the result stays
                // empty.
                values = values + culture.Name + " - " + culture.DisplayName + "\n";
            }
            return values;
        }
        #endregion Utility
    }
    #endregion Design Time Model
}
