// Small replacement for the SLua plug-in, written from the project's callers: the attribute that keeps a
// member out of the generated Lua bindings.
using System;

namespace SLua
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field)]
    public class DoNotToLuaAttribute : Attribute
    {
    }
}
