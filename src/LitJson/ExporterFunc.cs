/*
 * Declares LitJson exporter delegates that write an object through a JsonWriter, untyped and
 * generic.
 */
namespace LitJson
{
    delegate void ExporterFunc (object obj, JsonWriter writer);
    public delegate void ExporterFunc<T> (T obj, JsonWriter writer);
}
