#region Header
/// <summary>
/// Transparently converts a data type into another while (de)serializing it.
/// </summary>
#endregion
namespace LitJson
{
    /// <summary>
    /// The untyped form is internal. Only the generic form is public.
    /// </summary>
    delegate object ImporterFunc(object input);
    public delegate TValue ImporterFunc<TJson, TValue>(TJson input);
}
