/*
 * Defines a parameterless delegate that returns an IJsonWrapper for LitJson.
 */
namespace LitJson
{
    public delegate IJsonWrapper WrapperFactory ();
}
