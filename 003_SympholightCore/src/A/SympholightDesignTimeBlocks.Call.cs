/*
 * Runtime block that calls a named method on a content object when its execute event port fires,
 * plus the factory that creates it. Block property changes maintain two pieces of state: the
 * content object, whose reference the block owns, and a method descriptor looked up by name on
 * that object's content class. On execution, the values of active data ports and of the remaining
 * block properties are collected by identifier and matched to the method's arguments by name. The
 * results of non-In arguments and the return value are then written to output ports. The method is
 * only looked up when the name property is created or changed, so the content object must already
 * be set for that lookup to succeed.
 */
using System;
using System.Collections.Generic;
using Torverex.Content.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace A
{
   internal sealed partial class CallContentMethodBlock : RuntimeBlock
   {
      /// <summary>
      /// This is an owned reference. It is released in OnDestroy and whenever a different object
      /// replaces it.
      /// </summary>
      private RuntimeContentObject contentObject;
      /// <summary>
      /// Null when there is no content object or no method matches the name. RunInternal then does
      /// nothing.
      /// </summary>
      private ContentObjectMethodDescriptor methodDescriptor;

      public CallContentMethodBlock(RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance, object designTimeBlockIdentifier)
         : base(owner, notifyInitialized, ContentObjectMethodBlockDefinitions.BlockTypeDefinition, blockId, designTimeBlockIdentifier, scheduleMode, scheduleInstance, null)
      {
      }

      /// <summary>
      /// Base teardown runs first, and then the held content object reference is dropped.
      /// </summary>
      protected override void OnDestroy()
      {
         base.OnDestroy();
         contentObject?.Release();
         contentObject = null;
      }

      protected override void OnPropertyChanged(RuntimeBlockProperty property)
      {
         if (property.Descriptor == ContentObjectMethodBlockDefinitions.ContentObjectProperty)
         {
            // The incoming value carries its own reference. If it is a new object, the old one is
            // released and the new one is kept. If it is the object already held, that duplicate
            // reference is released so the block owns only one.
            RuntimeContentObject newContentObject = ((RuntimeBlockProperty<RuntimeContentObject>)property).Value;
            if (newContentObject != contentObject)
            {
               contentObject?.Release();
               contentObject = newContentObject;
            }
            else
               newContentObject?.Release();
         }
         else if (property.Descriptor.Identifier == OPS.K(141347))
         {
            // Cleared first, so an unknown method name, or a name arriving before any content
            // object, leaves the block with no method to call.
            methodDescriptor = null;
            if (contentObject != null)
            {
               methodDescriptor = contentObject.Type.ContentClass.GetMethodDescriptionByName(((RuntimeBlockProperty<string>)property).Value);
            }
         }
      }

      protected override void OnPropertyCreated(RuntimeBlockProperty property)
      {
         base.OnPropertyCreated(property);
         // Performs the same lookup as a name change, for the moment the name property first
         // appears.
         if (property.Descriptor.Identifier == OPS.K(141347))
         {
            methodDescriptor = null;
            if (contentObject != null)
            {
               methodDescriptor = contentObject.Type.ContentClass.GetMethodDescriptionByName(((RuntimeBlockProperty<string>)property).Value);
            }
         }
      }

      protected override void OnPropertyRemoved(RuntimeBlockProperty property)
      {
         base.OnPropertyRemoved(property);
         // Removing the name property leaves no method to call.
         if (property.Descriptor.Identifier == OPS.K(141347))
         {
            methodDescriptor = null;
         }
      }

      /// <summary>
      /// Returns false only when an input value is not yet available; the blocks to wait for are
      /// handed back in waitingForBlocks. Every other path returns true, including the case where
      /// no method is set.
      /// </summary>
      protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
      {
         waitingForBlocks = null;
         var eventPort = initiator as RuntimeEventInPort;
         if (eventPort != null && eventPort.PortDescriptor == ContentObjectMethodBlockDefinitions.ExecuteInPort)
         {
            // There is nothing to call, so the execute event is consumed and no output is written.
            if (methodDescriptor == null)
            {
               return true;
            }
            Dictionary<string, object> inputValues = new Dictionary<string, object>();
            for (int i = 0; i < Ports.Count; i++)
            {
               // Only ports in Active mode contribute, and the port identifier becomes the lookup
               // key for argument names.
               if (Ports[i] is RuntimeDataPort { CurrentPortMode: PortMode.Active } runtimeDataPort)
               {
                  // An upstream value that has not been produced yet aborts the run;
                  // waitingForBlocks tells the engine what to wait for.
                  if (!runtimeDataPort.GetValue(runtimeDataPort, out object value, out waitingForBlocks))
                  {
                     return false;
                  }
                  // The fetched value is formatted into the port's Postfix next to the port.
                  Ports[i].Postfix = string.Format(OPS.K(46804), value);
                  inputValues[runtimeDataPort.PortDescriptor.Identifier] = value;
               }
            }
            // Block properties other than the content object and the method name are also offered
            // as inputs. A property that shares an identifier with a port overwrites that port's
            // value.
            for (int j = 0; j < Properties.Count; j++)
            { 
               var prop = Properties[j];
               if(prop.Descriptor != ContentObjectMethodBlockDefinitions.ContentObjectProperty &&
                  prop.Descriptor.Identifier != OPS.K(141347))
                  inputValues[prop.Descriptor.Identifier] = prop.Value;
            }
            // One slot per declared argument, in declaration order. Out slots stay null until the
            // call fills them.
            object[] arguments = new object[methodDescriptor.Arguments.Count];
            bool allArgumentsAvailable = true;
            for (int k = 0; k < arguments.Length; k++)
            {
               ContentObjectMethodArgument argument = methodDescriptor.Arguments[k];
               // Each non-Out argument needs an entry keyed by its name. Example: for arguments
               // (In a, Out b), only a is looked up. If there is no entry for a, the call is
               // skipped, but the collected inputs are still released below.
               if (argument.Direction != ContentObjectMethodArgumentDirection.Out && !inputValues.TryGetValue(argument.Name, out arguments[k]))
               {
                  allArgumentsAvailable = false;
                  break;
               }
            }
            if (allArgumentsAvailable)
            {
               // The same array is read back after the call to get the values of the non-In
               // arguments.
               object result = contentObject.CallContentMethodInOut(methodDescriptor.Name, arguments);
               for (int l = 0; l < arguments.Length; l++)
               {
                  ContentObjectMethodArgument argument2 = methodDescriptor.Arguments[l];
                  if (argument2.Direction != ContentObjectMethodArgumentDirection.In)
                  {
                     // A result goes to the port named after the argument plus the OPS.K(61847)
                     // suffix. It is written only if that port exists and its type can accept the
                     // argument's type; otherwise the result is dropped.
                     RuntimeDataPort port = GetPort(argument2.Name + OPS.K(61847)) as RuntimeDataPort;
                     if (port != null && port.DataType.RuntimeValueType.IsAssignableFrom(argument2.Type.RuntimeValueType))
                     {
                        port.SetValueFromOwner(this, arguments[l]);
                     }
                  }
               }
               if (methodDescriptor.ReturnType != null)
               {
                  // The return value also needs an existing port whose type can accept the return
                  // type.
                  RuntimeDataPort returnPort = GetPort(OPS.K(142186)) as RuntimeDataPort;
                  if (returnPort != null && returnPort.DataType.RuntimeValueType.IsAssignableFrom(methodDescriptor.ReturnType.RuntimeValueType))
                  {
                     returnPort.SetValueFromOwner(this, result);
                  }
               }
            }
            // Content objects among the collected inputs are released after the call, whether or
            // not the call actually ran.
            foreach (object value2 in inputValues.Values)
            {
               (value2 as RuntimeContentObject)?.Release();
            }
         }
         return true;
      }
   }

   /// <summary>
   /// Singleton factory. The private constructor binds it to the method block type definition, and
   /// Instance is its only instance.
   /// </summary>
   internal sealed class CallContentMethodBlockFactory : RuntimeBlockFactory
   {
      private CallContentMethodBlockFactory() : base(ContentObjectMethodBlockDefinitions.BlockTypeDefinition)
      {
      }

      public static CallContentMethodBlockFactory Instance = new CallContentMethodBlockFactory();

      internal override RuntimeBlock CreateRuntimeBlock(
         RuntimeWorkflowModel workflowModel,
         INotifyInitialized initializationTarget,
         Guid blockId,
         object configuration,
         WorkflowScheduleModes scheduleMode,
         Guid parentId)
      {
         // configuration is passed on as the design-time block identifier, and parentId becomes
         // the schedule instance.
         return new CallContentMethodBlock(workflowModel, initializationTarget, blockId, scheduleMode, parentId, configuration);
      }

   }
}
