/*
 * Enumerates JSON value kinds, with None first so it is the default.
 */
namespace LitJson
{
    public enum JsonType
    {
        None,

        Object,
        Array,
        String,
        Int,
        Long,
        Single,
        Double,
        Boolean
    }
}
