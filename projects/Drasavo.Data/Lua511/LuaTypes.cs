/*
 * Declares the delegate shapes for native Lua callbacks and debug hooks, and the numeric Lua 5.1
 * value type tags.
 */
using System;

namespace Lua511
{
	public delegate int LuaCSFunction(IntPtr luaState);

	public delegate void LuaHookFunction(IntPtr luaState, IntPtr luaDebug);

	public enum LuaTypes
	{
		LUA_TNONE			= -1,
		LUA_TNIL			= 0,
		LUA_TNUMBER			= 3,
		LUA_TSTRING			= 4,
		LUA_TBOOLEAN		= 1,
		LUA_TTABLE			= 5,
		LUA_TFUNCTION		= 6,
		LUA_TUSERDATA		= 7,
		LUA_TLIGHTUSERDATA	= 2
	}
}
