/*
 * Runtime block that outputs the value of a named property of a content object, plus a factory
 * that gives each block the factory's runtime content model. The content object comes from one
 * block property (descriptor YJS.bgh) and the property identifier from another. Whenever either
 * changes, the matching RuntimeProperty is looked up again on the object's content class and the
 * output is refreshed. UpdateOutput writes that property's current value to the output port on
 * initialization and on every run. It also does so on content-model notifications for the tracked
 * property, but only while no ExecuteReplacement trigger port exists.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Data;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Common;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace A
{
   internal sealed partial class GetContentPropertyBlock : RuntimeBlock
   {
      private readonly RuntimeContent runtimeContent;
      private RuntimeContentObject contentObject;
      private RuntimeProperty contentProperty;
      /// <summary>
      /// Kept apart from contentProperty so that a later content object can be matched to the same
      /// property identifier.
      /// </summary>
      private StringDescriptionPair contentPropertyIdentifier;

      protected override void OnDestroy()
      {
         base.OnDestroy();

         contentObject?.Release();
         contentObject = null;

         // Unsubscribing keeps a destroyed block from receiving further content property
         // notifications.
         runtimeContent.PropertyChanged -= this.OnContentPropertyChanged;

      }


      protected override void OnPropertyChanged(
         RuntimeBlockProperty property)
      {
         if (property.Descriptor == YJS.bgh)
         {
            // The incoming value holds its own reference. A new object replaces and releases the
            // old one, while the same object only has its duplicate reference released.
            RuntimeContentObject newContentObject = ((FEM)property).Value;
            if (newContentObject != contentObject)         // New content object...
            {

               contentObject?.Release();
               contentObject = newContentObject;
               contentProperty = null;
               // The stored identifier is applied to the new object. With no object, no identifier
               // or no matching descriptor, contentProperty stays null and UpdateOutput leaves the
               // port untouched.
               ContentObjectPropertyDescriptor newDescriptor = contentObject?.Type.ContentClass.GetPropertyDescriptionByIdentifier(contentPropertyIdentifier?.Id);
               if (newDescriptor != null)
                  contentProperty = contentObject.GetProperty(newDescriptor);
            }
            else                  // Same content object, release our extra reference...
               newContentObject?.Release();
         }
         else if (property.Descriptor.Identifier == OPS.K(140217))
         {
            contentProperty = null;
            // Stored even when no content object is set, so a later object change can still
            // resolve it.
            contentPropertyIdentifier = ((SCM<StringDescriptionPair>)property).Value;
            ContentObjectPropertyDescriptor propertyDescriptor = contentObject?.Type.ContentClass.GetPropertyDescriptionByIdentifier(((SCM<StringDescriptionPair>)property).Value?.Id);
            if (propertyDescriptor != null)
            {
               contentProperty = contentObject.GetProperty(propertyDescriptor);
            }
         }

         // Runs after any property change, including unrelated ones. It does nothing while
         // contentProperty is null.
         UpdateOutput();
      }

      protected override void OnPropertyCreated(RuntimeBlockProperty property)
      {
         base.OnPropertyCreated(property);
         if (property.Descriptor.Identifier == OPS.K(140217))
         {
            contentProperty = null;
            contentPropertyIdentifier = ((SCM<StringDescriptionPair>)property).Value;
            // Without a content object the identifier is only stored, and no output is written.
            if (contentObject != null)
            {
               ContentObjectPropertyDescriptor propertyDescriptor = contentObject.Type.ContentClass.GetPropertyDescriptionByIdentifier(((SCM<StringDescriptionPair>)property).Value?.Id);
               contentProperty = (propertyDescriptor == null) ? null : contentObject.GetProperty(propertyDescriptor);
               UpdateOutput();
            }
         }
      }

      protected override void OnPropertyRemoved(RuntimeBlockProperty property)
      {
         base.OnPropertyRemoved(property);
         if (property.Descriptor.Identifier == OPS.K(140217))
         {
            // Both the resolved property and its identifier are cleared, so a later content object
            // change resolves nothing.
            contentProperty = null;
            contentPropertyIdentifier = null;
         }
      }

      protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, 
         out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
      {
         // Every run refreshes the output regardless of its initiator and never waits on other
         // blocks.
         waitingForBlocks = null;
         UpdateOutput();
         return true;
      }

      protected override void OnInitialized()
      {
         UpdateOutput();
      }

      private void UpdateOutput()
      {
         // Read once into a local so the null check and the value read use the same reference.
         RuntimeProperty property = contentProperty;
         if (property == null)
            return;

         object value = property.Value;
         // If the output port is absent, the value is read but not written.
         RuntimeDataPort port = GetPort(OPS.K(76362)) as RuntimeDataPort;
         port?.SetValueFromOwner(this, value);
      }

      private void OnContentPropertyChanged(object sender, ValueEventArgs<RuntimeProperty> eventArgs)
      {
         // Changes to other properties are ignored. When an ExecuteReplacement trigger port
         // exists, only runs refresh the output.
         if (eventArgs.Value != contentProperty || GetPort(TriggerPortDescriptors.ExecuteReplacement) != null)
            return;

         UpdateOutput();
      }
   }

   internal sealed class GetContentPropertyBlockFactory : RuntimeBlockFactory
   {
      /// <summary>
      /// Shared by every block this factory creates.
      /// </summary>
      private readonly RuntimeContent runtimeContent;

      public GetContentPropertyBlockFactory(
         RuntimeContent runtimeContent)
         : base(YJS.bgg)
      {
         this.runtimeContent = runtimeContent;
      }

      internal override RuntimeBlock CreateRuntimeBlock(
         RuntimeWorkflowModel workflowModel,
         INotifyInitialized initializationNotifier,
         Guid id,
         object state,
         WorkflowScheduleModes scheduleModes,
         Guid parentId)
      {
         // state and the factory's content model are passed to the block constructor before the
         // schedule arguments.
         return new GetContentPropertyBlock(workflowModel, initializationNotifier, id, state, this.runtimeContent, scheduleModes, parentId);
      }
   }
}
