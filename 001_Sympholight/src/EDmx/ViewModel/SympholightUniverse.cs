namespace Sympholight.EDmx.ViewModel
{
    using System;

    /// <summary>
    /// A DMX bus of the show offered as the target of bulk-added universes: its id and its name.
    /// </summary>
    public class SympholightUniverse
    {
        public SympholightUniverse(Guid id, string name)
        {
            this.Id = id;
            this.Name = name;
        }

        public Guid Id { get; }

        public string Name { get; }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
