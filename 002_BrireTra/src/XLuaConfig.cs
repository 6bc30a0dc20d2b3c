/*
 * CSharpCallLua marks this delegate for XLua so that Lua functions can be called through it.
 */
using XLua;
using UnityEngine;

[CSharpCallLua]
public delegate int TestOutDelegate(HotfixCalc calc, int a, out double b, ref string c);
