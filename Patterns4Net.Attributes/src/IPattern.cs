namespace Patterns4Net.Attributes
{
    /// <summary>
    /// A pattern found on a code element; the name is what the outputs print.
    /// </summary>
    public interface IPattern
    {
        string Name { get; }
    }
}
