// Stand-in for xLua: the [CSharpCallLua] attribute, and HotfixCalc, the class of xLua's hotfix example that a
// delegate signature names. No Lua runs here; the attribute only marks.
using System;

namespace XLua
{
    [AttributeUsage(AttributeTargets.Delegate | AttributeTargets.Interface | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Field | AttributeTargets.Property)]
    public partial class CSharpCallLuaAttribute : Attribute
    {
    }
}

public partial class HotfixCalc
{
}
