/*
 * Declares the types for a Lua bridge. They cover access to the Lua table behind a generated type,
 * per-argument extraction details for method calls, a delegate that reads a value at a Lua stack
 * position, and the Lua debug hook event codes with their bit masks.
 */
using Lua511;
using System;

namespace LuaInterface
{
	public interface ILuaGeneratedType
	{
		LuaTable __luaInterface_getLuaTable();
	}

	internal struct MethodArgs
	{
		internal int index;
		internal ExtractValue extractValue ;
		internal bool isParamsArray;
		internal Type paramsArrayType;
	}

	internal struct LuaClassType {
		internal Type klass;
		internal Type[][] returnTypes;
	}

    internal delegate object ExtractValue(IntPtr luaState, int stackPos);

	public enum EventCodes
	{
		LUA_HOOKCALL	= 0,
		LUA_HOOKRET		= 1,
		LUA_HOOKLINE	= 2,
		LUA_HOOKCOUNT	= 3,
		LUA_HOOKTAILRET	= 4
	};


	[Flags()]
	public enum EventMasks
	{
		LUA_MASKCALL	= 1 << (int)EventCodes.LUA_HOOKCALL,
		LUA_MASKRET		= 1 << (int)EventCodes.LUA_HOOKRET,
		LUA_MASKLINE	= 1 << (int)EventCodes.LUA_HOOKLINE,
		LUA_MASKCOUNT	= 1 << (int)EventCodes.LUA_HOOKCOUNT,
		/// <summary>
		/// 0x7FFFFFFF sets all 31 non-sign bits, so it includes every mask above. For example,
		/// LUA_MASKLINE is 1 &lt;&lt; 2 = 4.
		/// </summary>
		LUA_MASKALL		= 0x7FFFFFFF
			// the sign bit is reserved (the enum type is signed)
	};
}
