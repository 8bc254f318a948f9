namespace Torverex.Devices.Contracts.Internal.Configuration.Accessors
{
    /// <summary>
    /// An attribute of an element of the system model with a value of type <typeparamref name="T"/>.
    /// </summary>
    public interface IAttributeAccessor<T> : IAttributeAccessorBase
    {
        T Value { get; set; }
    }
}
