/*
 * Defines design-time math blocks whose inputs are one fixed main port plus a resizable list of
 * interchangeable double inputs, and checks expression strings. PRE keeps that list in step with a
 * requested count and subscribes V to ValueChanged on the main port and on inputs holding ports. S
 * reads the current values in order. Each of the four subclasses turns those values into
 * TargetDisplayName when a value, property or input type changes, and is paired with a static
 * class holding its block type and a factory that creates it. KPE validates an expression by
 * collecting its free names, binding each to 0 and parsing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SympholightCore.Properties;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
namespace A
{

    /// <summary>
    /// Subclasses implement V, which is the single handler shared by every subscribed port. Each
    /// port therefore carries at most one subscription of this handler, and removal uses the same
    /// delegate.
    /// </summary>
    internal abstract class PRE : OME
    {
        /// <summary>
        /// Set on the first UpdateInputCount call, so the main port's handler is added only once
        /// however often the count changes.
        /// </summary>
        private bool mainPortHooked;
        /// <summary>
        /// Inputs are added and removed only at the end of this list, so its last entry is always
        /// the highest-numbered input. The whole list is passed to SetInterchangeableInputs after
        /// every resize.
        /// </summary>
        private readonly List<IDesignTimeInterchangeableInput> inputs = new List<IDesignTimeInterchangeableInput>();
        protected abstract void V(object sender, Torverex.Base.Utils.ValueChangedEventArgs<object> args);
        protected PRE(IDesignTimeWorkflowModel model, IBlockType blockType, double x, double y, Guid id, Guid parentId, WorkflowScheduleModes scheduleMode, Guid ownerId) : base(model, blockType, x, y, id, parentId, scheduleMode, ownerId, null)
        {
            // The count includes the main port, so 2 means the main port plus one interchangeable
            // input.
            UpdateInputCount(2, blockType);
        }
        private void UpdateInputCount(int count, IBlockType blockType)
        {
            // The main port is counted as input 1, hence the extra -1. For example, with 2
            // existing inputs and a count of 5, the difference is 5 - 2 - 1 = 2, so two inputs are
            // added.
            int difference = count - InterchangeableInputs.Count - 1;
            // The main port is hooked before the count is checked, so it stays subscribed even
            // when the check below throws.
            if (!mainPortHooked)
            {
                mainPortHooked = true;
                IDesignTimeDataPort mainPort = GetPort(GPE.so) as IDesignTimeDataPort;
                if (mainPort != null)
                {
                    mainPort.ValueChanged += V;
                }
            }
            // A count below 1 would leave not even the main port, so it is rejected. A count of
            // exactly 1 removes every interchangeable input.
            if (count < 1)
            {
                throw new ArgumentOutOfRangeException(EHC.H(24124), EHC.H(24135));
            }
            if (difference > 0)
            {
                for (int by = 0; by < difference; by++)
                {
                    // Numbers continue after the existing inputs. InterchangeableInputs is not
                    // updated until SetInterchangeableInputs runs, so `by` supplies the offset.
                    // With 2 existing inputs, the new ones are numbered 4 and 5.
                    inputs.Add(CreateInput(InterchangeableInputs.Count + by + 2, blockType));
                    // Only inputs that start as ports are subscribed here. An input created as a
                    // property gets its handler in OnInterchangeableInputTypeChanged if it is
                    // later switched to a port.
                    if (inputs[(inputs.Count) - 1].CurrentContentType == InterchangeableInputType.Port)
                    {
                        IDesignTimeDataPort port = inputs[(inputs.Count) - 1].CurrentContent as IDesignTimeDataPort;
                        if (port != null)
                        {
                            port.ValueChanged += V;
                        }
                    }
                }
            }
            else if (difference < 0)
            {
                foreach (int step in Enumerable.Range(0, System.Math.Abs(difference)))
                {
                    // The last input is unsubscribed before it is removed, so a discarded port can
                    // no longer call V.
                    if (inputs[(inputs.Count) - 1].CurrentContentType == InterchangeableInputType.Port)
                    {
                        IDesignTimeDataPort port = inputs[(inputs.Count) - 1].CurrentContent as IDesignTimeDataPort;
                        if (port != null)
                        {
                            port.ValueChanged -= V;
                        }
                    }
                    inputs.RemoveAt(inputs.Count - 1);
                }
            }
            SetInterchangeableInputs(inputs);
        }
        /// <summary>
        /// For JRE.H, the input starts as a property with default 1. For any other type, it starts
        /// as a port whose backing property defaults to 0. Both cases use the same name, label and
        /// description formats with the input number.
        /// </summary>
        private IDesignTimeInterchangeableInput CreateInput(int number, IBlockType blockType)
        {
            DataPortDescriptor port = new DoublePortDescriptor(string.Format(EHC.H(24208), number), string.Format(EHC.H(24225), number), PortDirection.In, AllowedPortModes.Both, null, 1, 1);
            BlockPropertyDescriptor property = blockType == JRE.H ? new DoubleBlockPropertyDescriptor(string.Format(EHC.H(24208), number), string.Format(EHC.H(24225), number), 1, WorkflowPropertyAccess.DesignTimeRuntimeReadable, string.Format(EHC.H(24244), number), null, new IBlockDataType[0]) : new DoubleBlockPropertyDescriptor(string.Format(EHC.H(24208), number), string.Format(EHC.H(24225), number), 0, WorkflowPropertyAccess.DesignTimeRuntimeReadable, string.Format(EHC.H(24244), number), null, new IBlockDataType[0]);
            InterchangeableInputDescriptor descriptor = blockType == JRE.H ? new InterchangeableInputDescriptor(port, property, InterchangeableInputType.Property) : new InterchangeableInputDescriptor(port, property, InterchangeableInputType.Port);
            if (blockType != JRE.H)
            {
                return descriptor.CreateDesignTimeInterchangeableInput(this, InterchangeableInputType.Port);
            }
            return descriptor.CreateDesignTimeInterchangeableInput(this, InterchangeableInputType.Property);
        }
        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            base.OnPropertyChanged(property);
            // Only a change to the property described by GPE.H resizes the inputs. The value is
            // unboxed as long before narrowing to int, so a value boxed as any other type throws
            // InvalidCastException.
            if (property.Descriptor == GPE.H)
            {
                UpdateInputCount((int) (long) property.Value, Type);
            }
        }
        protected override void OnInterchangeableInputTypeIsChanging(IDesignTimeInterchangeableInput interchangeableInput, object newValue)
        {
            base.OnInterchangeableInputTypeIsChanging(interchangeableInput, newValue);
            // Runs before the content is replaced, so the outgoing port is unsubscribed while it
            // is still the current content.
            if (interchangeableInput.CurrentContentType == InterchangeableInputType.Port)
            {
                IDesignTimeDataPort port = interchangeableInput.CurrentContent as IDesignTimeDataPort;
                if (port != null)
                {
                    port.ValueChanged -= V;
                }
            }
        }
        protected override void OnInterchangeableInputTypeChanged(IDesignTimeInterchangeableInput interchangeableInput, IInterchangeableInputContent oldContent)
        {
            base.OnInterchangeableInputTypeChanged(interchangeableInput, oldContent);
            if (interchangeableInput.CurrentContentType == InterchangeableInputType.Port)
            {
                IDesignTimeDataPort port = interchangeableInput.CurrentContent as IDesignTimeDataPort;
                if (port != null)
                {
                    // Removing before adding ensures a port that is already subscribed ends up
                    // with exactly one handler, so V fires once per change.
                    port.ValueChanged -= V;
                    port.ValueChanged += V;
                }
            }
        }
        /// <summary>
        /// Unsubscribes every port input and the main port, so no remaining port can call V on a
        /// destroyed block.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            for (int x = 0; x < InterchangeableInputs.Count; x++)
            {
                if (InterchangeableInputs[x].CurrentContentType == InterchangeableInputType.Port)
                {
                    IDesignTimeDataPort port = InterchangeableInputs[x].CurrentContent as IDesignTimeDataPort;
                    if (port != null)
                    {
                        port.ValueChanged -= V;
                    }
                }
            }
            IDesignTimeDataPort mainPort = GetPort(GPE.so) as IDesignTimeDataPort;
            if (mainPort != null)
            {
                mainPort.ValueChanged -= V;
            }
        }
        /// <summary>
        /// Returns the main port's value first, then each interchangeable input in order. A port
        /// contributes its runtime value, and a property contributes its design value.
        /// </summary>
        public List<double> S()
        {
            try
            {
                List<double> list = new List<double>();
                IDesignTimeDataPort mainPort = (IDesignTimeDataPort) GetPort(GPE.so);
                // Ports without a runtime value are skipped, so the list can be shorter than the
                // input count. This matters to ORE, which formats only when exactly two values are
                // present.
                if (mainPort != null && mainPort.CurrentRuntimeValue != null)
                {
                    // A direct unbox that succeeds only for a boxed double. A boxed int, for
                    // example, throws and sends control to the catch.
                    list.Add((double) mainPort.CurrentRuntimeValue);
                }
                for (int y = 0; y < InterchangeableInputs.Count; y++)
                {
                    if (InterchangeableInputs[y].CurrentContentType == InterchangeableInputType.Port)
                    {
                        IDesignTimeDataPort port = InterchangeableInputs[y].CurrentContent as IDesignTimeDataPort;
                        if (port != null && port.CurrentRuntimeValue != null)
                        {
                            list.Add((double) port.CurrentRuntimeValue);
                        }
                    }
                    else if (InterchangeableInputs[y].CurrentContentType == InterchangeableInputType.Property)
                    {
                        IDesignTimeBlockProperty property = InterchangeableInputs[y].CurrentContent as IDesignTimeBlockProperty;
                        if (property != null)
                        {
                            list.Add((double) property.Value);
                        }
                    }
                }
                return list;
            }
            catch(Exception)
            {
                // Any failure yields an empty list rather than the values read so far.
                return new List<double>();
            }
        }
    }
    internal static class JRE
    {
        /// <summary>
        /// Block type used by ORE and VRE. CreateInput compares against it to make inputs start as
        /// properties.
        /// </summary>
        public static readonly IBlockType H;
        static JRE()
        {
            IPortDescriptor[] portDescriptors = new IPortDescriptor[]{JNE.aev, GPE.so, GPE.E};
            // No property descriptors are given here, unlike SRE, APE and CPE, which list GPE.H,
            // the property PRE watches to resize inputs.
            H = new JME(EHC.H(24283), EHC.H(24310), true, portDescriptors, null, null);
        }
    }
    internal class ORE : PRE
    {
        public ORE(IDesignTimeWorkflowModel model, double x, double y, Guid id, Guid parentId, WorkflowScheduleModes scheduleMode, Guid ownerId) : base(model, JRE.H, x, y, id, parentId, scheduleMode, ownerId)
        {
            // The base constructor has already built and hooked the inputs, so the name can be
            // computed at once.
            UpdateDisplayName(S());
        }
        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            // The name is refreshed before the base handler runs, so it reflects the inputs as
            // they were before any resize.
            UpdateDisplayName(S());
            base.OnPropertyChanged(property);
        }
        protected override void OnInterchangeableInputTypeChanged(IDesignTimeInterchangeableInput interchangeableInput, IInterchangeableInputContent oldContent)
        {
            base.OnInterchangeableInputTypeChanged(interchangeableInput, oldContent);
            UpdateDisplayName(S());
        }
        protected override void V(object sender, Torverex.Base.Utils.ValueChangedEventArgs<object> args)
        {
            UpdateDisplayName(S());
        }
        private void UpdateDisplayName(List<double> values)
        {
            // Exactly zero values gives a fixed text, and exactly two are formatted together. For
            // example, a main value of 3.5 and one input of 2 give format(3.5, 2). Any other count
            // keeps the previous name.
            if (values.Count == 0)
            {
                TargetDisplayName = EHC.H(24327);
            }
            if (values.Count == 2)
            {
                TargetDisplayName = string.Format(EHC.H(24338), values[0], values[1]);
            }
        }
    }
    internal class VRE : DesignTimeBlockFactory
    {
        private static readonly HierarchyElement hierarchy = new HierarchyElement(EHC.H(24357), EHC.H(24310), 40, 10, string.Empty, EHC.H(24366), true, true, false);
        /// <summary>
        /// Shared instance of the factory for JRE.H blocks.
        /// </summary>
        public static VRE sb = new VRE();
        public override bool CreatesInstanceBasedBlocks
        {
            get
            {
                return false;
            }
        }
        public VRE() : base(JRE.H, hierarchy)
        {
        }
        /// <summary>
        /// The name argument is not used, and only the position, ids and schedule mode reach the
        /// block.
        /// </summary>
        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string name, double x, double y, Guid id, Guid parentId, WorkflowScheduleModes scheduleMode, Guid ownerId)
        {
            return new ORE(model, x, y, id, parentId, scheduleMode, ownerId);
        }
    }
    internal static class SRE
    {
        public static readonly IBlockType H;
        static SRE()
        {
            IPortDescriptor[] portDescriptors = new IPortDescriptor[]{JNE.aev, GPE.so, GPE.E};
            // Listing GPE.H gives these blocks the property that PRE.OnPropertyChanged turns into
            // the input count.
            BlockPropertyDescriptor[] propertyDescriptors = new BlockPropertyDescriptor[]{GPE.H};
            H = new JME(EHC.H(24439), EHC.H(24478), true, portDescriptors, propertyDescriptors, null);
        }
    }
    internal class NRE : PRE
    {
        /// <summary>
        /// No name is set here, so TargetDisplayName stays unset until the first value, property or
        /// input-type change.
        /// </summary>
        public NRE(IDesignTimeWorkflowModel model, double x, double y, Guid id, Guid parentId, WorkflowScheduleModes scheduleMode, Guid ownerId) : base(model, SRE.H, x, y, id, parentId, scheduleMode, ownerId)
        {
        }
        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            UpdateDisplayName(S());
            base.OnPropertyChanged(property);
        }
        protected override void OnInterchangeableInputTypeChanged(IDesignTimeInterchangeableInput interchangeableInput, IInterchangeableInputContent oldContent)
        {
            base.OnInterchangeableInputTypeChanged(interchangeableInput, oldContent);
            UpdateDisplayName(S());
        }
        protected override void V(object sender, Torverex.Base.Utils.ValueChangedEventArgs<object> args)
        {
            UpdateDisplayName(S());
        }
        private void UpdateDisplayName(List<double> values)
        {
            // An empty or null list leaves the current name unchanged.
            if (values != null && 0 < values.Count)
            {
                string text = string.Empty;
                foreach (int y in Enumerable.Range(0, values.Count))
                {
                    // Each value except the last uses the 24507 format, and the last uses 24520.
                    // For values [1, 2, 3], the text is f(1) + f(2) + g(3).
                    text += y == values.Count - 1 ? string.Format(EHC.H(24520), values[y]) : string.Format(EHC.H(24507), values[y]);
                }
                TargetDisplayName = text;
            }
        }
    }
    internal class HPE : DesignTimeBlockFactory
    {
        private static readonly HierarchyElement hierarchy = new HierarchyElement(EHC.H(24357), EHC.H(24478), 40, 8, string.Empty, EHC.H(24527), true, true, false);
        public static HPE sd = new HPE();
        public override bool CreatesInstanceBasedBlocks
        {
            get
            {
                return false;
            }
        }
        public HPE() : base(SRE.H, hierarchy)
        {
        }
        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string name, double x, double y, Guid id, Guid parentId, WorkflowScheduleModes scheduleMode, Guid ownerId)
        {
            return new NRE(model, x, y, id, parentId, scheduleMode, ownerId);
        }
    }
    internal static class APE
    {
        public static readonly IBlockType H;
        static APE()
        {
            IPortDescriptor[] portDescriptors = new IPortDescriptor[]{JNE.aev, GPE.so, GPE.E};
            BlockPropertyDescriptor[] propertyDescriptors = new BlockPropertyDescriptor[]{GPE.H};
            H = new JME(EHC.H(24620), EHC.H(24655), true, portDescriptors, propertyDescriptors, null);
        }
    }
    internal class EPE : PRE
    {
        public EPE(IDesignTimeWorkflowModel model, double x, double y, Guid id, Guid parentId, WorkflowScheduleModes scheduleMode, Guid ownerId) : base(model, APE.H, x, y, id, parentId, scheduleMode, ownerId)
        {
        }
        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            UpdateDisplayName(S());
            base.OnPropertyChanged(property);
        }
        protected override void OnInterchangeableInputTypeChanged(IDesignTimeInterchangeableInput interchangeableInput, IInterchangeableInputContent oldContent)
        {
            base.OnInterchangeableInputTypeChanged(interchangeableInput, oldContent);
            UpdateDisplayName(S());
        }
        protected override void V(object sender, Torverex.Base.Utils.ValueChangedEventArgs<object> args)
        {
            UpdateDisplayName(S());
        }
        private void UpdateDisplayName(List<double> values)
        {
            // Same as NRE but with the 24678 format before the last value. An empty list leaves
            // the name unchanged.
            if (values != null && 0 < values.Count)
            {
                string x = string.Empty;
                foreach (int index in Enumerable.Range(0, values.Count))
                {
                    // For values [4, 5], the text is f(4) followed by the shared last-value format
                    // applied to 5.
                    x += index == values.Count - 1 ? string.Format(EHC.H(24520), values[index]) : string.Format(EHC.H(24678), values[index]);
                }
                TargetDisplayName = x;
            }
        }
    }
    internal class BPE : DesignTimeBlockFactory
    {
        private static readonly HierarchyElement hierarchy = new HierarchyElement(EHC.H(24357), EHC.H(24655), 40, 6, string.Empty, EHC.H(24691), true, true, false);
        public static BPE sf = new BPE();
        public override bool CreatesInstanceBasedBlocks
        {
            get
            {
                return false;
            }
        }
        public BPE() : base(APE.H, hierarchy)
        {
        }
        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string name, double x, double y, Guid id, Guid parentId, WorkflowScheduleModes scheduleMode, Guid ownerId)
        {
            return new EPE(model, x, y, id, parentId, scheduleMode, ownerId);
        }
    }
    internal static class CPE
    {
        public static readonly IBlockType H;
        static CPE()
        {
            IPortDescriptor[] portDescriptors = new IPortDescriptor[]{JNE.aev, GPE.so, GPE.E};
            BlockPropertyDescriptor[] propertyDescriptors = new BlockPropertyDescriptor[]{GPE.H};
            H = new JME(EHC.H(24784), EHC.H(24813), true, portDescriptors, propertyDescriptors, null);
        }
    }
    internal class IPE : PRE
    {
        public IPE(IDesignTimeWorkflowModel model, double x, double y, Guid id, Guid parentId, WorkflowScheduleModes scheduleMode, Guid ownerId) : base(model, CPE.H, x, y, id, parentId, scheduleMode, ownerId)
        {
        }
        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            UpdateDisplayName(S());
            base.OnPropertyChanged(property);
        }
        protected override void OnInterchangeableInputTypeChanged(IDesignTimeInterchangeableInput interchangeableInput, IInterchangeableInputContent oldContent)
        {
            base.OnInterchangeableInputTypeChanged(interchangeableInput, oldContent);
            UpdateDisplayName(S());
        }
        protected override void V(object sender, Torverex.Base.Utils.ValueChangedEventArgs<object> args)
        {
            UpdateDisplayName(S());
        }
        private void UpdateDisplayName(List<double> values)
        {
            // Same scheme as NRE and EPE, but with the 24830 format between values.
            if (values != null && 0 < values.Count)
            {
                string x = string.Empty;
                foreach (int y in Enumerable.Range(0, values.Count))
                {
                    x += y == values.Count - 1 ? string.Format(EHC.H(24520), values[y]) : string.Format(EHC.H(24830), values[y]);
                }
                TargetDisplayName = x;
            }
        }
    }
    internal class XPE : DesignTimeBlockFactory
    {
        private static readonly HierarchyElement hierarchy = new HierarchyElement(EHC.H(24357), EHC.H(24813), 40, 4, string.Empty, EHC.H(24843), true, true, false);
        public static XPE sh = new XPE();
        public override bool CreatesInstanceBasedBlocks
        {
            get
            {
                return false;
            }
        }
        public XPE() : base(CPE.H, hierarchy)
        {
        }
        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string name, double x, double y, Guid id, Guid parentId, WorkflowScheduleModes scheduleMode, Guid ownerId)
        {
            return new IPE(model, x, y, id, parentId, scheduleMode, ownerId);
        }
    }
    internal static partial class KPE
    {
        /// <summary>
        /// Tokens matching this pattern are never reported as variable names.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex tokenExclusionPattern;
        public static readonly IBlockType sj;
        public static readonly StringBlockPropertyDescriptor sl;
        static KPE()
        {
            tokenExclusionPattern = new System.Text.RegularExpressions.Regex(EHC.H(25026));
            sk = new DoublePortDescriptor(EHC.H(25067), EHC.H(25067), PortDirection.Out, AllowedPortModes.Both, null, 1, 1);
            // sl must exist before the block type is built from it, and the validator is attached
            // only after both exist.
            sl = new StringBlockPropertyDescriptor(EHC.H(25080), EHC.H(25080), EHC.H(25095), WorkflowPropertyAccess.DesignTimeRuntimeReadable, string.Concat(EHC.H(25106), Environment.NewLine, EHC.H(25221)), null, new IBlockDataType[0]);
            IPortDescriptor[] portDescriptors = new IPortDescriptor[]{sk};
            BlockPropertyDescriptor[] propertyDescriptors = new BlockPropertyDescriptor[]{sl};
            sj = new JME(EHC.H(25525), EHC.H(25544), true, portDescriptors, propertyDescriptors, null);
            sl.AddAttributes(new BlockPropertyAttribute[]{new BlockPropertyValueValidationAttribute((object value, out string message) =>
            {
                // The validator delegates to ValidateExpression, so a design-time value that fails
                // to parse is rejected with its message.
                return ValidateExpression(value as string, out message);
            }, null)});
        }
        /// <summary>
        /// Tokenizes the expression with the given parser and returns the distinct tokens that are
        /// not its functions, operators or known variables. Along the way it checks that the 24926
        /// and 24929 tokens balance.
        /// </summary>
        public static HashSet<string> H(string expression, Mathos.Parser.MathParser parser)
        {
            System.Collections.ObjectModel.ReadOnlyCollection<string> tokens = parser.GetTokens(expression);
            HashSet<string> set = new HashSet<string>();
            int depth = 0;
            foreach (string token in tokens)
            {
                // Tokens the parser already knows are ignored entirely, including for depth
                // tracking.
                if (parser.LocalFunctions.ContainsKey(token) == false && parser.OperatorList.Contains(token) == false && parser.LocalVariables.ContainsKey(token) == false)
                {
                    if (string.Equals(token, EHC.H(24926)))
                    {
                        depth++;
                    }
                    else if (string.Equals(token, EHC.H(24929)))
                    {
                        depth--;
                        // A closing token seen before its opening token makes depth -1 and throws
                        // at once. The input ")a(" fails here, not at the end.
                        if (depth < 0)
                        {
                            throw new System.ArgumentException(EHC.H(24932));
                        }
                    }
                    else if (string.Equals(token, EHC.H(3814)) == false || 0 >= depth)
                    {
                        // Reached for any token other than the two depth tokens. The exception is
                        // the 3814 token while depth is above 0, which is dropped.
                        if (tokenExclusionPattern.IsMatch(token) == false)
                        {
                            // The HashSet collapses repeats, so a name used twice is returned
                            // once.
                            set.Add(token);
                        }
                    }
                }
            }
            // Opening tokens left unclosed at the end give a non-zero depth and the same
            // exception.
            if (0 != depth)
            {
                throw new System.ArgumentException(EHC.H(24932));
            }
            return set;
        }
        /// <summary>
        /// Returns true only when the expression parses once its free names are bound. On failure,
        /// message explains why, and the computed value itself is discarded.
        /// </summary>
        private static bool ValidateExpression(string expression, out string message)
        {
            message = string.Empty;
            try
            {
                // A null or empty expression is rejected before any parser is created.
                if (string.IsNullOrEmpty(expression) == true)
                {
                    message = Resources.ExpressionEmpty;
                    return false;
                }
                Mathos.Parser.MathParser parser = new Mathos.Parser.MathParser(true, true, true, null);
                foreach (string variable in H(expression, parser))
                {
                    // Binding every free name to 0 lets Parse succeed on expressions with
                    // variables. Without it, the parser would fail on unknown names.
                    parser.LocalVariables[variable] = 0;
                }
                parser.Parse(expression);
            }
            catch (Exception ex)
            {
                // Every exception from H or Parse, such as an unbalanced expression, lands here.
                // The expression is quoted in the message, and the exception text is appended only
                // when it is not empty.
                message = string.Format(Resources.ExpressionParseFailue, expression);
                if (string.IsNullOrEmpty(ex.Message) == false)
                {
                    message += EHC.H(25023) + ex.Message;
                }
                return false;
            }
            return true;
        }
    }
}
