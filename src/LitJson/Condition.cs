#region Header
/// <summary>
/// Conditions used to assess the state of the JsonReader instance
/// while it's tokenizing input text.
/// </summary>
#endregion
namespace LitJson
{
    /// <summary>
    /// There is no access modifier, so this enum is internal to its assembly.
    /// </summary>
    enum Condition
    {
        InArray,
        InObject,
        NotAProperty,
        Property,
        Value
    }
}
