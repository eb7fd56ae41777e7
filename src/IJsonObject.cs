namespace LoG
{
    /// <summary>
    /// Marks a type that account data stores as JSON text.
    /// </summary>
    public interface IJsonObject
    {
    }
}
