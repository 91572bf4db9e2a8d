/*
 * Declares an attribute that stores a Type, and the Lua pseudo-index constants.
 */
using System;

namespace LuaInterface.uLua
{
	public class MonoPInvokeCallbackAttribute : System.Attribute 
	{
		private System.Type type;
		public MonoPInvokeCallbackAttribute(System.Type t) {
			type = t;
		} 
	}

    /// <summary>
    /// Lua的一些常量
    /// </summary>
    sealed class LuaIndexes
	{
		 /// <summary>
		 /// Negative pseudo-indices select the registry, environment and globals tables instead of
		 /// stack slots.
		 /// </summary>
		 public static int LUA_REGISTRYINDEX = -10000;
		 public static int LUA_ENVIRONINDEX = -10001;
		 public static int LUA_GLOBALSINDEX = -10002;
	}
}
