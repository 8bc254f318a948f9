/*
 * Runtime block that writes a value into a named property of a content object, plus its singleton
 * factory. It holds an owned reference to the content object (descriptor JJS.bgw) and resolves a
 * RuntimeProperty from the name property whenever either of them changes. A run applies the value
 * in two cases: when the ExecuteReplacement trigger port exists and fired the run, or, when there
 * is no such port, when a data port started the run. ApplyValue prefers the value block property
 * over the value port and converts the value to the runtime type of the property's current value.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Data;
using Torverex.Content.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace A
{
   internal sealed partial class SetContentPropertyBlock : RuntimeBlock
   {
      private RuntimeContentObject contentObject;
      private RuntimeProperty contentProperty;

      protected override void OnDestroy()
      {
         base.OnDestroy();
         contentObject?.Release();
         contentObject = null;
      }

      protected override void OnPropertyChanged(RuntimeBlockProperty property)
      {
         // Reference handling matches the other content blocks: a new object replaces and releases
         // the old one, and a repeated object has its extra reference released.
         if (property.Descriptor == JJS.bgw)
         {
            RuntimeContentObject newContentObject = ((FEM)property).Value;
            if (newContentObject != contentObject)         // New content object...
            {
               contentObject?.Release();
               contentObject = newContentObject;
               contentProperty = null;
               // This block keeps no copy of the identifier, so on a new object the name property
               // is read back from the block. If there is no name property, no content property is
               // resolved.
               var nameProperty = GetProperty(OPS.K(140217)) as SCM<StringDescriptionPair>;
               ContentObjectPropertyDescriptor newPropertyDescriptor = (nameProperty == null) ? null : contentObject?.Type.ContentClass.GetPropertyDescriptionByIdentifier(nameProperty.Value?.Id);
               if (newPropertyDescriptor != null)
                  contentProperty = contentObject.GetProperty(newPropertyDescriptor);
            }
            else                  // Same content object, release our extra reference...
               newContentObject?.Release();
         }
         else if (property.Descriptor.Identifier == OPS.K(140217))
         {
            // Cleared first, so an unknown name or a missing content object leaves nothing to
            // write to.
            contentProperty = null;
            ContentObjectPropertyDescriptor propertyDescriptor = contentObject?.Type.ContentClass.GetPropertyDescriptionByIdentifier(((SCM<StringDescriptionPair>)property).Value?.Id);
            if (propertyDescriptor != null)
            {
               contentProperty = contentObject.GetProperty(propertyDescriptor);
            }
         }
      }

      protected override void OnPropertyCreated(RuntimeBlockProperty property)
      {
         base.OnPropertyCreated(property);
         if (property.Descriptor.Identifier == OPS.K(140217))
         {
            contentProperty = null;
            // When the name property appears before any content object, resolution waits until the
            // object is set.
            if (contentObject != null)
            {
               ContentObjectPropertyDescriptor propertyDescriptor = contentObject?.Type.ContentClass.GetPropertyDescriptionByIdentifier(((SCM<StringDescriptionPair>)property).Value?.Id);
               contentProperty = (propertyDescriptor == null) ? null : contentObject.GetProperty(propertyDescriptor);
            }
         }
      }

      protected override void OnPropertyRemoved(RuntimeBlockProperty property)
      {
         base.OnPropertyRemoved(property);
         if (property.Descriptor.Identifier == OPS.K(140217))
         {
            // Without the name property, later runs write nothing.
            contentProperty = null;
         }
      }

      protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
      {
         waitingForBlocks = null;
         var eventPort = initiator as AEM;
         // There are two trigger modes. With a trigger port, only that event applies the value.
         // Without one, any run started by a data port applies it; for example, a run started by
         // an event port then does nothing.
         bool hasTriggerPort = GetPort(TriggerPortDescriptors.ExecuteReplacement) != null;
         if ((hasTriggerPort && eventPort != null && eventPort.PortDescriptor == TriggerPortDescriptors.ExecuteReplacement) || (!hasTriggerPort && initiator is RuntimeDataPort))
         {
            ApplyValue();
         }
         return true;
      }

      private void ApplyValue()
      {
         // Without an associated property there is nothing to update...
         RuntimeProperty property = contentProperty;
         if (property == null)
            return;

         // Value to use...
         object newValue;
         // The value property wins when both the property and the port exist. With neither, the
         // content property is left unchanged.
         RuntimeDataPort valuePort = GetPort(OPS.K(141698)) as RuntimeDataPort;
         RuntimeBlockProperty valueProperty = GetProperty(OPS.K(141698));
         if (valueProperty != null)
            newValue = valueProperty.Value;
         else if (valuePort != null)
            newValue = valuePort.GetCurrentValue();
         else return;                                    // There must be a value...

         // Do update...
         var targetType = property.Value?.GetType();

         // The conversion target is the type of the current value. A null current value takes
         // newValue as it is. Enum types go through Enum.ToObject. Other types use
         // Convert.ChangeType only when the types differ; for example, a current int 5 with
         // newValue "7" becomes int 7, while a value that cannot be converted makes
         // Convert.ChangeType throw.
         if (targetType == null)
            property.Value = newValue;                   // No current value to take a type from...
         else if (targetType.IsEnum)
         {
            // Enum.ToObject maps an integral value to the member with that underlying value; for
            // example, 2 becomes the member whose value is 2.
            property.Value = Enum.ToObject(targetType, newValue);
         }
         else property.Value = targetType != newValue.GetType() ? Convert.ChangeType(newValue, targetType) : newValue;
      }
   }

   internal sealed class SetContentPropertyBlockFactory : RuntimeBlockFactory
   {
      /// <summary>
      /// The private constructor and the static Instance make this a singleton bound to the JJS.bgv
      /// block type.
      /// </summary>
      private SetContentPropertyBlockFactory() : base(JJS.bgv)
      {
      }

      public static SetContentPropertyBlockFactory Instance = new SetContentPropertyBlockFactory();

      internal override RuntimeBlock CreateRuntimeBlock(
         RuntimeWorkflowModel workflowModel,
         INotifyInitialized initializationNotifier,
         Guid id,
         object state,
         WorkflowScheduleModes scheduleModes,
         Guid parentId)
      {
         // state is passed last, after scheduleModes and parentId.
         return new SetContentPropertyBlock(workflowModel, initializationNotifier, id, scheduleModes, parentId, state);
      }
   }
}
