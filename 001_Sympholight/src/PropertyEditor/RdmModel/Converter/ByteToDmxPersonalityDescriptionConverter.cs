using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using Torverex.Devices.Rdm.Model;
using Torverex.Devices.Rdm.Model.RunTimeModel;
using Sympholight.PropertyEditor.RdmModel.Properties;

namespace Sympholight.PropertyEditor.RdmModel.Converter
{
   /// <summary>
   /// RDM attribute value to DMX personality description converter. This does not convert, but uses the attributes
   /// to present the description of the personality.
   /// </summary>
   public class ByteToDmxPersonalityDescriptionConverter : TypeConverter, ITypeChangingConverter
   {
      #region Fields

      private readonly RdmAttribute<byte> _elAttr;

      #endregion Fields

      /// <summary>
      /// Default constructor
      /// </summary>
      /// <param name="attribute">The personality attribute</param>
      public ByteToDmxPersonalityDescriptionConverter(RdmAttribute<byte> attribute)
      {
         _elAttr = attribute;
      }

      #region Methods

      /// <inheritdoc />
      public Type GetOutboundType()
      {
         return typeof(string);
      }

      /// <inheritdoc />
      public Type GetInboundType()
      {
         return typeof(byte);
      }

      /// <inheritdoc />
      public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object value)
      {
         // Only description strings are mapped back to a personality number. Any other input gives
         // null.
         if (value is string lAsStr)
         {
            return GetValue(lAsStr);
         }

         return null;
      }

      /// <inheritdoc />
      public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
      {
         if (value == null) return null;
         // The byte value is shown as its personality description. If there is no description, the
         // raw value is returned unchanged.
         string lRetVal = GetMessageDescription();
         if (string.IsNullOrEmpty(lRetVal))
         {
            return value;
         }
         return lRetVal;
      }

      /// <summary>
      /// Gets the description for the message
      /// </summary>
      /// <returns></returns>
      private string? GetMessageDescription()
      {
         // The personality elements are siblings under the grandparent of the attribute. The
         // attribute's own parent only serves as the path to reach them.
         var lRoot = _elAttr.Parent;
         if (lRoot == null) return null;
         var lParent = lRoot.Parent;
         // Elements are looked up by the prefix plus the value, so value 3 looks for "<prefix>_3".
         string lRequestName = $"{RdmStaticDefs.PersonalityDescription}_{_elAttr.Value}";
         var lRequestElement = lParent.GetElement(lRequestName);
         var lRetElement = lRequestElement?.GetAttribute(RdmStaticDefs.Dev_Description) as RdmAttribute<string>;
         if (lRetElement == null) return null;
         return lRetElement.Value;
      }

      /// <summary>
      /// This method tries to get the parent attribute value from the given description.
      /// </summary>
      /// <param name="description">The description to query for.</param>
      /// <returns>The found value or '0'.</returns>
      /// <exception cref="ArgumentNullException">This exception is hopefully never triggered.</exception>
      private byte GetValue(string? description)
      {
         var lRoot = _elAttr.Parent;
         // The personality value and description attributes must both be present on each element.
         // A missing one throws instead of being skipped.
         if (lRoot == null) throw new ArgumentNullException(nameof(RdmTopologyElement), $"The parent of the attribute '{_elAttr.Identifier}' is null");
         var lElements = lRoot.Parent.GetElementsByPrefix(RdmStaticDefs.PersonalityDescription);

         foreach (var lElem in lElements)
         {
            var lValueAttr = lElem.GetAttribute(RdmStaticDefs.Personality) as RdmAttribute<byte> ?? throw new ArgumentNullException(RdmStaticDefs.Personality, $"The request element does not contain the attribute '{RdmStaticDefs.PersonalityDescription}'");
            var lDescAttr = lElem.GetAttribute(RdmStaticDefs.Dev_Description) as RdmAttribute<string> ?? throw new ArgumentNullException(RdmStaticDefs.Dev_Description, $"The request element does not contain the attribute '{RdmStaticDefs.Dev_Description}'");
            // Descriptions are compared exactly and case-sensitively, and the first matching
            // element wins when descriptions repeat.
            if (lDescAttr.Value == description)
               return lValueAttr.Value;
         }
         // An unknown description gives 0, the same result as a personality whose value really is
         // 0.
         return 0;
      }
      #endregion Methods
   }
}
