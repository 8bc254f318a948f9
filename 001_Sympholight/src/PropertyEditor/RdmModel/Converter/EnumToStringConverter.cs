using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Sympholight.PropertyEditor.RdmModel.Converter
{
    /// <summary>
    /// Converts a generic type enum into a string and back.
    /// Can be used to have the enum a readable string in the PropertyGridControl.
    /// </summary>
    public class EnumToStringConverter<TEnumType> : TypeConverter, ITypeChangingConverter
    {        
        /// <summary>
        /// A list of the enums as strings to use when the Grid asks
        /// which strings are available to replace the value being edited.
        /// </summary>
        readonly ReadOnlyCollection<string> _Values;

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumToStringConverter{TEnumType}"/> class.
        /// </summary>
        public EnumToStringConverter()
        {
            //Get a list of the enums as strings to use when the Grid asks
            //which strings are available to replace the value being edited.
            List<string> temp = new List<string>();

            // Only enum types work here, since GetEnumValues throws for any other TEnumType, so
            // the list is built once per converter instance.
            foreach( object value in typeof( TEnumType ).GetEnumValues() )
            {
                // Each entry is the DescriptionAttribute text where one is present and the field
                // name otherwise, so the list matches what ConvertTo shows.
                temp.Add( GetDescription( typeof( TEnumType ), value.ToString() ) );
            }
            // Read-only so the grid cannot change the shared set of choices it is offered.
            _Values = new ReadOnlyCollection<string>( temp );
        }

        /// <summary>
        /// Gets the type of the outbound.
        /// </summary>
        /// <returns></returns>
        public System.Type GetOutboundType()
        {
            return typeof( string );
        }

        /// <summary>
        /// Gets the type of the inbound.
        /// </summary>
        /// <returns></returns>
        public System.Type GetInboundType()
        {
            return typeof( TEnumType );
        }

        /// <summary>
        /// Converts the given value object to the specified type, using the specified context and culture information.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext">ITypeDescriptorContext</see> that provides a format context.</param>
        /// <param name="culture">A <see cref="T:System.Globalization.CultureInfo">CultureInfo</see>. If null is passed, the current culture is assumed.</param>
        /// <param name="value">The <see cref="T:System.Object">Object</see> to convert.</param>
        /// <exception cref="T:System.NotSupportedException">The conversion cannot be performed.</exception>
        /// <returns>
        /// An <see cref="T:System.Object">Object</see> that represents the converted value.
        /// </returns>
        public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
        {
            // An empty grid cell comes in as null and stays null, with no lookup attempted.
            if( value == null )
            {
                return null;
            }

            // The cast throws if the grid hands over something other than a string, which
            // CanConvertFrom rules out. GetValue matches a description first and then a field
            // name.
            object eValue = GetValue( typeof( TEnumType ), ( string ) value );
            // When nothing matches, GetValue returns the input string itself, which IsDefined
            // tests by name. Text that is neither a description nor a field name becomes null and
            // not an exception.
            return Enum.IsDefined( typeof( TEnumType ), eValue ) ? eValue : null;
        }

        /// <summary>
        /// Converts the given value object to the specified type, using the specified context and culture information.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext">ITypeDescriptorContext</see> that provides a format context.</param>
        /// <param name="culture">A <see cref="T:System.Globalization.CultureInfo">CultureInfo</see>. If null is passed, the current culture is assumed.</param>
        /// <param name="value">The <see cref="T:System.Object">Object</see> to convert.</param>
        /// <param name="destinationType">The <see cref="T:System.Type">Type</see> to convert the <paramref name="value">value</paramref> parameter to.</param>
        /// <exception cref="T:System.NotSupportedException">The conversion cannot be performed.</exception>
        /// <returns>
        /// An <see cref="T:System.Object">Object</see> that represents the converted value.
        /// </returns>
        public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
        {
            // A string is passed through unchanged, so an already converted value survives a
            // second ConvertTo.
            if( value is string )
            {
                return value;
            }
            if( value != null )
            {
                // GetName yields null for an undefined numeric value. GetDescription then returns
                // an empty string, so out-of-range device values show as blank.
                string name = Enum.GetName( typeof( TEnumType ), value );
                return GetDescription( typeof( TEnumType ), name );
            }
            // The destination type is not checked. Every path returns a string.
            return "";
        }

        /// <summary>
        /// Determines whether this converter can convert an object of the given type to the type of this converter, using the specified context.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext">ITypeDescriptorContext</see> that provides a format context.</param>
        /// <param name="sourceType">A <see cref="T:System.Type">Type</see> that represents the type you are interested in converting from.</param>
        /// <returns>
        /// true if this converter can perform the conversion; otherwise, false.
        /// </returns>
        public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
        {
            return ( sourceType == typeof( string ) );
        }

        /// <summary>
        /// Determines whether this converter can convert the object to the specified type, using the specified context.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext">ITypeDescriptorContext</see> that provides a format context.</param>
        /// <param name="destinationType">A <see cref="T:System.Type">Type</see> that represents the type you want to convert to.</param>
        /// <returns>
        /// true if this converter can perform the conversion; otherwise, false.
        /// </returns>
        public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType )
        {
            return ( destinationType == typeof( string ) );
        }

        /// <summary>
        /// Returns a collection of standard values for the data type this validator is designed for when provided with the specified context.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext">ITypeDescriptorContext</see> that provides a format context that can be used to extract additional information about the environment from which this converter is invoked. This parameter or properties of this parameter can be null.</param>
        /// <returns>
        /// A <see cref="T:System.ComponentModel.TypeConverter.StandardValuesCollection">StandardValuesCollection</see> that holds a standard set of valid values, or null if the data type does not support a standard set of values.
        /// </returns>
        public override StandardValuesCollection GetStandardValues( ITypeDescriptorContext context )
        {
            // A new collection is built on each call, but it wraps the same read-only list.
            return ( new StandardValuesCollection( _Values ) );
        }

        /// <summary>
        /// Returns whether this object supports a standard set of values that can be picked from a list.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext">ITypeDescriptorContext</see> that provides a format context that can be used to extract additional information about the environment from which this converter is invoked. This parameter or properties of this parameter can be null.</param>
        /// <returns>
        /// true if <see cref="M:System.ComponentModel.TypeConverter.GetStandardValues(System.ComponentModel.ITypeDescriptorContext)">GetStandardValues(ITypeDescriptorContext)</see> should be called to find a common set of values the object supports; otherwise, false.
        /// </returns>
        public override bool GetStandardValuesSupported( ITypeDescriptorContext context )
        {
            return true;
        }

        #region Static Description utilities
        /// <summary>
        /// Gets the description from an enums field via attribute.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="fieldName">Name of the field.</param>
        public static string GetDescription( Type type, string fieldName )
        {
            // A null type or field name gives an empty string, while an unknown field name is
            // echoed back unchanged.
            if( null != type && fieldName != null )
            {
                // The null-conditional handles a name with no public static field. The result then
                // becomes null and the field name is returned.
                DescriptionAttribute[] attribs =
                    type.GetField( fieldName )?.GetCustomAttributes(
                                                    typeof( DescriptionAttribute ), false )
                                              as DescriptionAttribute[];
                if( attribs != null && attribs.Length > 0 )
                {
                    // Only the first DescriptionAttribute counts, because the attribute is looked
                    // up with inherit set to false.
                    return attribs[0].Description;
                }
                return fieldName;
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the value from an enums field via attribute.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="description">The description.</param>
        public static object GetValue( Type type, string description )
        {
            // GetFields with no flags lists public instance and static fields. For an enum, the
            // instance field value__ has no attribute, so it can only match its own name.
            FieldInfo[] fis = type.GetFields();
            foreach( FieldInfo fi in fis )
            {
                DescriptionAttribute[] attribs =
                    fi.GetCustomAttributes( typeof( DescriptionAttribute ), false )
                        as DescriptionAttribute[];
                // The description is checked before the name, so a field's description wins over
                // another field that happens to have that name.
                if( attribs != null && attribs.Length > 0 &&
                    attribs[0].Description == description )
                {
                    // The argument is ignored for static enum fields. The boxed enum value is
                    // returned.
                    return fi.GetValue( fi.Name );
                }
                if( fi.Name == description )
                {
                    return fi.GetValue( fi.Name );
                }
            }
            // Returning the input lets ConvertFrom fall back to Enum.IsDefined's name check.
            return description;
        }
        #endregion
    }
}
