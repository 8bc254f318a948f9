/*
 * Builds the full descriptor set for a key output block type once, in the static constructor, and
 * exposes it through read-only static fields. Each input is an InterchangeableInputDescriptor that
 * pairs a port with a block property of the same name and starts in port form. Two event output
 * ports and two boolean output ports, bid and bie, sit beside the inputs, along with two boolean
 * settings that are readable at design time and at run time. Attributes are attached to the input
 * ports and the two boolean outputs first, and only then is BlockDefinition assembled from the
 * port, property and input lists.
 */
using System.Collections.Generic;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
   internal static partial class KeyOutputBlockDescriptors
   {
      /// <summary>
      /// Assigned last in the static constructor, after every descriptor it refers to has been
      /// created and given its attributes.
      /// </summary>
      public static readonly IBlockType BlockDefinition;
      public static readonly InterchangeableInputDescriptor KeyOutputStickyStateInput;
      public static readonly InterchangeableInputDescriptor VirtualKeyCodeInput;
      public static readonly InterchangeableInputDescriptor KeyCodesInput;
      public static readonly EventOutPortDescriptor KeyDownPort;
      public static readonly EventOutPortDescriptor KeyUpPort;
      public static readonly InterchangeableInputDescriptor ContinuousModeInput;
      public static readonly InterchangeableInputDescriptor BitBlastKeyEventsDelayInput;
      public static readonly BoolBlockPropertyDescriptor AllowShiftProperty;
      public static readonly BoolBlockPropertyDescriptor IncludeStickyKeysProperty;

      static KeyOutputBlockDescriptors()
      {
         // The port and its fallback property share the same identifier and label strings, so the
         // input keeps its name whichever form it takes. InterchangeableInputType.Port chooses the
         // port form.
         KeyOutputStickyStateInput = new InterchangeableInputDescriptor(
            new StringPortDescriptor(OPS.K(142215), OPS.K(142236), PortDirection.In, AllowedPortModes.Both),
            new StringBlockPropertyDescriptor(OPS.K(142215), OPS.K(142236)), InterchangeableInputType.Port);

         VirtualKeyCodeInput = new InterchangeableInputDescriptor(
            new StringPortDescriptor(OPS.K(142245), OPS.K(142278), PortDirection.In, AllowedPortModes.Both),
            new StringBlockPropertyDescriptor(OPS.K(142245), OPS.K(142278)), InterchangeableInputType.Port);

         KeyCodesInput = new InterchangeableInputDescriptor(
            new StringPortDescriptor(OPS.K(142309), OPS.K(142332), PortDirection.In, AllowedPortModes.Both),
            new StringBlockPropertyDescriptor(OPS.K(142309), OPS.K(142332)), InterchangeableInputType.Port);


         // The two event outputs are listed first in the block's port list.
         KeyDownPort = new EventOutPortDescriptor(OPS.K(142349), OPS.K(142372));

         KeyUpPort = new EventOutPortDescriptor(OPS.K(142397), OPS.K(142424));


         // Unlike the three string inputs, the property form of this input has a default value of
         // true.
         ContinuousModeInput = new InterchangeableInputDescriptor(
            new BoolPortDescriptor(OPS.K(142453), OPS.K(142468), PortDirection.In, AllowedPortModes.Both),
            new BoolBlockPropertyDescriptor(OPS.K(142453), OPS.K(142468), defaultValue: true), InterchangeableInputType.Port);

         // This boolean output port gets the resume-after-pause attribute further down and is
         // registered in the block's port list.
         bid = new BoolPortDescriptor(OPS.K(142479), OPS.K(122697), PortDirection.Out, AllowedPortModes.Both);

         BitBlastKeyEventsDelayInput = new InterchangeableInputDescriptor(
            new BoolPortDescriptor(OPS.K(142504), OPS.K(142523), PortDirection.In, AllowedPortModes.Both),
            new BoolBlockPropertyDescriptor(OPS.K(142504), OPS.K(142523), defaultValue: true), InterchangeableInputType.Port);

         bie = new BoolPortDescriptor(OPS.K(142538), OPS.K(142563), PortDirection.Out, AllowedPortModes.Both);

         // The third argument is the default value, true. The access flag makes the setting
         // readable at both design time and run time.
         AllowShiftProperty = new BoolBlockPropertyDescriptor(OPS.K(142584), OPS.K(142651), defaultValue: true,
            WorkflowPropertyAccess.DesignTimeRuntimeReadable,
            OPS.K(142706));

         IncludeStickyKeysProperty = new BoolBlockPropertyDescriptor(OPS.K(142920), OPS.K(142971), defaultValue: true,
            WorkflowPropertyAccess.DesignTimeRuntimeReadable,
            OPS.K(143026));

         // Each of the five inputs gets PortInputValuesUnqueuedAttribute on its port form only.
         // Their property forms get no attributes.
         ContinuousModeInput.PortDescriptor
            .AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });

         KeyOutputStickyStateInput.PortDescriptor
            .AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });

         VirtualKeyCodeInput.PortDescriptor
            .AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });

         KeyCodesInput.PortDescriptor
            .AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });

         BitBlastKeyEventsDelayInput.PortDescriptor
            .AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });

         // Both boolean outputs are marked ResumeAfterPauseBehavior.ScheduleBlock. KeyDownPort and
         // KeyUpPort get no such attribute.
         bie.AddAttributes(new IPortAttribute[]
         {
            new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock),
         });

         bid.AddAttributes(new IPortAttribute[]
         {
            new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock),
         });


         // The lists go to BlockType in this order: ports, block properties, interchangeable
         // inputs. Every descriptor already carries its attributes at this point.
         BlockDefinition = new BlockType(
               OPS.K(143180),
               OPS.K(143207),
               true,
               new List<IPortDescriptor>
               {
                  KeyDownPort,

                  KeyUpPort,

                  bid,

                  bie,
               },
               new List<BlockPropertyDescriptor>
               {
                  AllowShiftProperty,

                  IncludeStickyKeysProperty,
               },
               new List<InterchangeableInputDescriptor>
               {
                  ContinuousModeInput,

                  KeyOutputStickyStateInput,

                  VirtualKeyCodeInput,

                  KeyCodesInput,

                  BitBlastKeyEventsDelayInput,
               });
      }
   }
}
