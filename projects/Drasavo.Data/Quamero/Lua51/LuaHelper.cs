using Lua511;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Drasavo.Data.General;

namespace Quamero.Lua51
{
	/// <summary>
	/// Builds Lua tables in the given state through the global myLuaArray, which each call
	/// overwrites.
	/// </summary>
	public class LuaHelper
	{
		//
		//  Create a lua-table of string
		//
		object myTable = null;
		NLua.Lua lua = null;
		public LuaHelper(NLua.Lua lua)
		{
			this.lua = lua;
		}

		/// <summary>
		/// Escapes a value so it can be placed inside a single-quoted lua string.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		static string EscapeLuaString(string value)
		{
			if (value == null)
			{
				return string.Empty;
			}
			return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
		}

		public object GetLuaArray(List<string> ids)
		{
			if(ids.Count == 0)
			{
				// An empty list cannot go through the join below, because wrapping an empty join
				// in quotes would give {''}, a one-element table.
				return GetEmptyArray;
			}
			var escapedIds = ids.Select(s => EscapeLuaString(s));
			// Example: ["a", "b"] joins to a','b and is wrapped into myLuaArray = {'a','b'}.
			var list = String.Join("','", escapedIds);
			var line = "myLuaArray = {" + "'" + list + "'" + "}";
			var result = DoLuaString(line);
			result = GetLuaObject("myLuaArray");
			// If the script failed to produce a table, the failure is reported and the shared
			// empty table is returned instead.
			if (result == null)
			{
				new ExceptionHandler(new Exception("Found null object from " + line));
				result = this.GetEmptyArray;
			}
			return result;
		}

		public object GetEmptyArray
		{
			get
			{
				// The empty table is created once and reused, so every caller receives the same
				// table instance.
				if(myTable == null)
				{
					myTable = DoLuaString("myLuaArray = {}");
					myTable = GetLuaObject("myLuaArray");
				}
				return myTable;
			}
		}

		public object GetLuaArray(List<int> numbers)
		{
			if(numbers.Count == 0)
			{
				return GetEmptyArray;
			}
			var first = numbers.FirstOrDefault();
			var list = string.Format("{0}", first);
			for (int i = 1; i < numbers.Count; i++)
			{
				list += string.Format(", {0} ", numbers[i]);
			}
			list = "myLuaArray = {" + list + "}";
			object result = null;
			result = DoLuaString(list);
			result = GetLuaObject("myLuaArray");
			if(result == null)
			{
				new ExceptionHandler(new Exception("Found null object from " + list ));
				result = this.GetEmptyArray;
			}
			return result;
		}
		public object GetLuaArray(List<object> items)
		{
			var count = items.Count - 1;
			//
			// Create a lua function to build table.
			//
			StringBuilder createArray = new StringBuilder();
			createArray.Append(@"function CreateArray(list) ");
			createArray.Append(@"myArray = {} ");
			createArray.Append(string.Format(@"for i = 0, {0} do ", count));
			createArray.Append(@"myArray[i+1] = list[i] ");
			createArray.Append(@"end ");
			createArray.Append(@"return myArray ");
			createArray.Append(@"end ");
			var res = createArray.ToString();
			//
			// Create result.  lua array-table using the function.
			//
			this.lua.DoString(res);
			return GetFunction("CreateArray").Call(new object[] { items })[0];
		}

		object GetLuaArray(object[] items)
		{
			var count = items.Length - 1;
			//
			// Create a lua function to build table.
			//
			StringBuilder createArray = new StringBuilder();
			createArray.Append(@"function CreateArray(list) ");
			createArray.Append(@"myArray = {} ");
			createArray.Append(string.Format(@"for i = 0, {0} do ", count));
			createArray.Append(@"myArray[i+1] = list[i] ");
			createArray.Append(@"end ");
			createArray.Append(@"return myArray  ");
			createArray.Append(@"end ");
			//
			// Create result.  lua array-table using the function.
			//
			this.lua.DoString(createArray.ToString());
			return GetFunction("CreateArray").Call(new object[] { items.ToList() })[0];
		}
		NLua.LuaFunction GetFunction(string functionName)
		{
			return this.lua.GetFunction(functionName);
		}

		/// <summary>
		/// Pass in a string that contains lua-code.  Will be executed by Lua environment.
		/// </summary>
		/// <param name="code"></param>
		/// <returns></returns>
		public object DoLuaString(string code)
		{
			object result = null; 
			try
			{
				// Errors are discarded here; the callers above check the table they read back
				// instead.
				result = this.lua.DoString(code);
			}
			catch
			{
			}
			return result;

		}

		/// <summary>
		/// Pass in a string with a lua object to retrieve (table or object).
		/// </summary>
		/// <param name="code"></param>
		/// <returns></returns>
		public object GetLuaObject(string code)
		{
			try
			{
				return this.lua[code];
			}
			catch(Exception ex)
			{
				// The failure is reported with the requested name, and null is returned.
				new ExceptionHandler(ex, "Error requesting lua object '" + code + "'");
			}
			return null;
		}
	}
}
