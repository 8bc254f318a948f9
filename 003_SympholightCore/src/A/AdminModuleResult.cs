namespace A
{
    /// <summary>
    /// What a module of the admin pages answers to a request: a page section (<see cref="AdminPageResult"/>)
    /// or the note that the response was already sent (<see cref="AdminHandledResult"/>).
    /// </summary>
    internal abstract class AdminModuleResult
    {
    }
}
