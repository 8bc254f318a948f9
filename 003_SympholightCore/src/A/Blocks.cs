/*
 * Hashes strings with 32-bit FNV-1a and declares internal contracts for the workflow engine:
 * control tasks that return a RuntimeControlResult, runtime data types that build ports and
 * properties for runtime blocks, design-time value handling, content-effect evaluation, datagram
 * I/O over IPEndPoint, and HTTP page and context processing. StringHash is the only type here with
 * code.
 */
namespace A
{
    using SympholightCore.AppConfiguration;
    using SympholightCore.Workflow.Engine;
    using SympholightCore.Workflow.Model.DataTypes;

    internal sealed class StringHash
    {
        /// <summary>
        /// Null gives 0, and an empty string gives the offset basis 2166136261 because the loop
        /// never runs. Example: for "a" (0x61), (0x61 ^ 0x811C9DC5) * 16777619 wraps to 0xE40C292C.
        /// </summary>
        internal static uint Compute(string value)
        {
            uint hash = 0u;
            if (value != null)
            {
                hash = 2166136261u;
                // XOR comes before the multiply, as FNV-1a requires, and each UTF-16 char is mixed
                // in as a whole 16-bit value. In an unchecked context the uint product wraps
                // modulo 2^32 instead of throwing.
                for (int i = 0; i < value.Length; i++)
                    hash = (value[i] ^ hash) * 16777619u;
            }
            return hash;
        }
    }
    internal interface IRuntimeControlTask
    {
        /// <summary>
        /// Every implementation must assign exitCode before it returns, whichever result it gives.
        /// </summary>
        RuntimeControlResult Execute(out int exitCode);

        void AttachFrontend(ISympholightFrontend frontend);
    }

    /// <summary>
    /// This generic form does not extend the non-generic IRuntimeBlockDataType. It repeats
    /// CreatePort and CreateProperty but lacks AdaptDescriptor and ApplyValue, so callers that need
    /// those must test for the non-generic interface.
    /// </summary>
    internal interface IRuntimeBlockDataType<TValue, TPersistent> : IBlockDataType<TValue, TPersistent>, IBlockDataType
    {
        RuntimePort CreatePort(RuntimeBlock block, SympholightCore.Workflow.Model.Descriptors.IPortDescriptor descriptor, SympholightCore.Workflow.Model.IPortAttribute[] attributes);

        RuntimeBlockProperty CreateProperty(RuntimeBlock block, SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor descriptor);
    }
    internal interface IRuntimeBlockDataType : IBlockDataType
    {
        RuntimePort CreatePort(RuntimeBlock block, SympholightCore.Workflow.Model.Descriptors.IPortDescriptor descriptor, SympholightCore.Workflow.Model.IPortAttribute[] attributes);

        RuntimeBlockProperty CreateProperty(RuntimeBlock block, SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor descriptor);

        SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor AdaptDescriptor(SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor descriptor);

        void ApplyValue(SympholightCore.Workflow.Model.IDesignTimeBlockProperty designTimeProperty, RuntimeBlockProperty runtimeProperty, object value);
    }


    internal interface IDesignTimeValueHandler
    {
        /// <summary>
        /// value is passed by ref, so an implementation can replace the caller's object with a
        /// converted one.
        /// </summary>
        bool TryConvertValue(SympholightCore.Workflow.Model.IDesignTimeBlockProperty property, ref object value);

        void Reset(SympholightCore.Workflow.Model.IDesignTimeBlockProperty property);

        void ChangeInputType(SympholightCore.Workflow.Model.IDesignTimeInterchangeableInput input, SympholightCore.Workflow.Model.InterchangeableInputType inputType);

        void AssignContent(SympholightCore.Workflow.Model.IDesignTimeInterchangeableInput input, SympholightCore.Workflow.Model.IInterchangeableInputContent content);
    }

    internal enum ProcessingStage
    {
        First,
        Second,
        Third
    }


    internal interface IContentEffectEvaluator
    {
        Torverex.Content.Model.ContentObjectType EffectType { get; }

        void Evaluate(Torverex.Content.Model.DesignTimeContentObject contentObject, int[] values, bool[] flags);

        bool IsActive(Torverex.Content.Model.DesignTimeContentObject contentObject, int index);
    }

    internal interface IDatagramSender
    {
        void Send(byte[] data, System.Net.IPEndPoint endPoint);
    }

    internal interface IDatagramReceiver
    {
        int Receive(byte[] buffer, int count, System.Net.IPEndPoint endPoint);
    }

    internal interface IHttpPageProvider
    {
        string Title { get; }

        string Uri { get; }

        MenuResult[] GetItems(SympholightCore.Http.Core.HttpContext context, Menu session, string path, bool authenticated, System.Collections.Specialized.NameValueCollection query);
    }

    internal interface IHttpContextProcessor
    {
        void Process(SympholightCore.Http.Core.HttpContext context);
    }
}
