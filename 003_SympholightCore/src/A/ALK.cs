namespace A
{
    /// <summary>
    /// What a module of the admin pages answers to a request: a page section (<see cref="SLK"/>)
    /// or the note that the response was already sent (<see cref="CLK"/>).
    /// </summary>
    internal abstract class ALK
    {
    }
}
