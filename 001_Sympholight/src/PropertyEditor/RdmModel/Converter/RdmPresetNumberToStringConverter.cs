/*
 * Turns a ushort preset number into display text for a WPF binding and parses such text back.
 * Convert gives a resource label for each of the two reserved numbers cUnknownWhilePrep and cFact,
 * and "Preset N" for any other number. ConvertBack accepts either label, in any letter case, or a
 * number with or without the "Preset" word.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Sympholight.PropertyEditor.RdmModel.Converter
{

    [ValueConversion( sourceType: typeof( ushort ), targetType: typeof( string ) )]
    public partial class RdmPresetNumberToStringConverter : IValueConverter
    {
        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            // Any value that is not a boxed ushort, null included, skips the switch and yields
            // null.
            object returnValue = null;
            if( value is ushort v )
            {
                // The reserved numbers are tested before the default case, so they always get
                // their labels, never "Preset N".
                switch( (int)v )
                {
                    case cUnknownWhilePrep:
                        returnValue = Torverex.ProductRangeManager.Common.Resources.Strings.PresetSlot_Unknown_while_Prep;
                        break;
                    case cFact:
                        returnValue = Torverex.ProductRangeManager.Common.Resources.Strings.PresetSlot_Factory;
                        break;
                    default:
                        // For example 7 becomes "Preset 7".
                        returnValue = string.Format( "Preset {0}", value );
                        break;
                }
            }
            return returnValue;
        }

        public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            string text = value as string;
            // UnsetValue tells the binding that no value comes back, so blank or unparsable text
            // leaves the source property unchanged.
            object returnValue = DependencyProperty.UnsetValue;
            if( !string.IsNullOrWhiteSpace( text ) )
            {
                if( text.Equals( Torverex.ProductRangeManager.Common.Resources.Strings.PresetSlot_Unknown_while_Prep, StringComparison.OrdinalIgnoreCase ) )
                {
                    returnValue = (ushort)cUnknownWhilePrep;
                }
                else if( text.Equals( Torverex.ProductRangeManager.Common.Resources.Strings.PresetSlot_Factory, StringComparison.OrdinalIgnoreCase ) )
                {
                    returnValue = (ushort)cFact;
                }
                else if( ushort.TryParse( text.TrimStart().StartsWith( "Preset", StringComparison.OrdinalIgnoreCase ) ? text.TrimStart().Substring( "Preset".Length ) : text, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out ushort number ) )
                {
                    // A leading "Preset" word, in any case, is cut off before parsing, and
                    // NumberStyles.Integer allows the spaces left around the digits, so "preset
                    // 12" and "12" both give 12. Text above 65535 or with a sign or letters fails
                    // TryParse and stays UnsetValue.
                    returnValue = number;
                }
            }
            return returnValue;
        }
    }
}
