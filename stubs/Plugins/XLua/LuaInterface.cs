// Stand-in for ToLua's LuaInterface namespace: the project only names the namespace in a using, so one marker
// attribute is enough for it to exist.
using System;

namespace LuaInterface
{
    public partial class NoToLuaAttribute : Attribute
    {
    }
}
