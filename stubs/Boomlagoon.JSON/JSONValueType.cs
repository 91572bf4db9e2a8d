// Small replacement for the Boomlagoon.JSON library, written from the project's callers.
namespace Boomlagoon.JSON
{
    public enum JSONValueType
    {
        String,
        Number,
        Object,
        Array,
        Boolean,
        Null
    }
}
