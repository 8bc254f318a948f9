namespace Torverex.Content.Model
{
    /// <summary>
    /// What a design-time property needs from its property type, independent of the runtime value.
    /// </summary>
    internal interface IDesignTimeValueType<T>
    {
        bool AreEqual(T left, T right);

        void OnValueReplaced(T oldValue, T newValue);

        bool LoadValue(IPersistentContentObjectProperty source, out T value, out bool pending);

        bool SaveValue(T value, IPersistentContentObjectProperty target);

        bool ResolveValue(IPersistentContentObjectProperty source, DesignTimeContent content, out T value);
    }
}
