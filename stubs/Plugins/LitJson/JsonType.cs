// Stands in for LitJson's JsonType (the kind of value a JsonData holds).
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
        Double,
        Boolean
    }
}
