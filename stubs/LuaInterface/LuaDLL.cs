// Working replacement for uLua's LuaInterface library (outside code), written from the project's
// callers: LuaDLL, the P/Invoke layer over Debian's LuaJIT (libluajit-5.1.so.2, the Lua 5.1 C API, the same
// on x86_64 and arm64), with the luanet helpers that uLua's native library added.
using System;
using System.Runtime.InteropServices;
using System.Text;
using LuaInterface.uLua;

namespace LuaInterface
{
    /// <summary>
    /// A C function that Lua calls. It must never raise a Lua error itself: it reports errors
    /// through ObjectTranslator.throwError and returns.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int LuaCSFunction(IntPtr L);

    public enum LuaGCOptions
    {
        LUA_GCSTOP = 0,
        LUA_GCRESTART = 1,
        LUA_GCCOLLECT = 2,
        LUA_GCCOUNT = 3,
        LUA_GCCOUNTB = 4,
        LUA_GCSTEP = 5,
        LUA_GCSETPAUSE = 6,
        LUA_GCSETSTEPMUL = 7,
    }

    public enum LuaTypes
    {
        LUA_TNONE = -1,
        LUA_TNIL = 0,
        LUA_TBOOLEAN = 1,
        LUA_TLIGHTUSERDATA = 2,
        LUA_TNUMBER = 3,
        LUA_TSTRING = 4,
        LUA_TTABLE = 5,
        LUA_TFUNCTION = 6,
        LUA_TUSERDATA = 7,
        LUA_TTHREAD = 8,
    }

    /// <summary>
    /// The Lua C API as the project calls it. Calls that could run a metamethod (and so raise a Lua
    /// error that would unwind through .NET frames) take a plain table directly and anything else
    /// through a protected call, throwing a LuaException on failure.
    /// </summary>
    public static class LuaDLL
    {
        const string LUADLL = "libluajit-5.1.so.2";
        static readonly byte[] s_Mark = Encoding.UTF8.GetBytes(ObjectTranslator.MetatableMark);
        public const int LUA_MULTRET = -1;
        public const int LUA_NOREF = -2;
        public const int LUA_REFNIL = -1;

        // state
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr luaL_newstate();
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void luaL_openlibs(IntPtr L);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_close(IntPtr L);

        // stack
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int lua_gettop(IntPtr L);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_settop(IntPtr L, int index);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_pushvalue(IntPtr L, int index);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_remove(IntPtr L, int index);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_insert(IntPtr L, int index);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl, EntryPoint = "lua_checkstack")]
        static extern int lua_checkstack_(IntPtr L, int extra);

        public static bool lua_checkstack(IntPtr L, int extra)
        {
            return lua_checkstack_(L, extra) != 0;
        }

        // reading values
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl, EntryPoint = "lua_type")]
        static extern int lua_type_(IntPtr L, int index);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl, EntryPoint = "lua_isnumber")]
        static extern int lua_isnumber_(IntPtr L, int index);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl, EntryPoint = "lua_isstring")]
        static extern int lua_isstring_(IntPtr L, int index);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int lua_isuserdata(IntPtr L, int index);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern double lua_tonumber(IntPtr L, int index);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl, EntryPoint = "lua_toboolean")]
        static extern int lua_toboolean_(IntPtr L, int index);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr lua_tolstring(IntPtr L, int index, out UIntPtr length);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern UIntPtr lua_objlen(IntPtr L, int index);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr lua_touserdata(IntPtr L, int index);

        public static LuaTypes lua_type(IntPtr L, int index)
        {
            return (LuaTypes)lua_type_(L, index);
        }

        public static bool lua_isnil(IntPtr L, int index)
        {
            return lua_type_(L, index) == (int)LuaTypes.LUA_TNIL;
        }

        public static bool lua_isnumber(IntPtr L, int index)
        {
            return lua_isnumber_(L, index) != 0;
        }

        /// <summary>
        /// True for strings and numbers, as in C.
        /// </summary>
        public static bool lua_isstring(IntPtr L, int index)
        {
            return lua_isstring_(L, index) != 0;
        }

        public static int lua_istable(IntPtr L, int index)
        {
            return lua_type_(L, index) == (int)LuaTypes.LUA_TTABLE ? 1 : 0;
        }

        public static bool lua_isfunction(IntPtr L, int index)
        {
            return lua_type_(L, index) == (int)LuaTypes.LUA_TFUNCTION;
        }

        public static bool lua_toboolean(IntPtr L, int index)
        {
            return lua_toboolean_(L, index) != 0;
        }

        /// <summary>
        /// The string (or number, converted in place as in C) at index as UTF-8 text, or null.
        /// </summary>
        public static string lua_tostring(IntPtr L, int index)
        {
            UIntPtr length;
            IntPtr p = lua_tolstring(L, index, out length);
            if (p == IntPtr.Zero)
            {
                return null;
            }
            return Marshal.PtrToStringUTF8(p, (int)length);
        }

        /// <summary>
        /// The raw bytes of the string at index, or null.
        /// </summary>
        public static byte[] lua_tobytes(IntPtr L, int index)
        {
            UIntPtr length;
            IntPtr p = lua_tolstring(L, index, out length);
            if (p == IntPtr.Zero)
            {
                return null;
            }
            byte[] bytes = new byte[(int)length];
            Marshal.Copy(p, bytes, 0, bytes.Length);
            return bytes;
        }

        // pushing values
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_pushnil(IntPtr L);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_pushnumber(IntPtr L, double number);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl, EntryPoint = "lua_pushboolean")]
        static extern void lua_pushboolean_(IntPtr L, int value);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        static extern void lua_pushlstring(IntPtr L, byte[] str, UIntPtr size);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_pushcclosure(IntPtr L, IntPtr fn, int n);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr lua_newuserdata(IntPtr L, UIntPtr size);

        public static void lua_pushboolean(IntPtr L, bool value)
        {
            lua_pushboolean_(L, value ? 1 : 0);
        }

        /// <summary>
        /// Pushes the UTF-8 bytes of str, or nil for null.
        /// </summary>
        public static void lua_pushstring(IntPtr L, string str)
        {
            if (str == null)
            {
                lua_pushnil(L);
                return;
            }
            lua_pushbytes(L, Encoding.UTF8.GetBytes(str));
        }

        public static void lua_pushbytes(IntPtr L, byte[] bytes)
        {
            lua_pushlstring(L, bytes, (UIntPtr)bytes.Length);
        }

        /// <summary>
        /// Pushes function as a Lua function. What Lua gets is a small Lua closure around the C
        /// function, which turns an error reported by the C function into a Lua error on the Lua
        /// side, so no error ever unwinds through the .NET frames. The delegate is kept alive.
        /// </summary>
        public static void lua_pushstdcallcfunction(IntPtr L, LuaCSFunction function)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            if (translator == null)
            {
                ObjectTranslator.pushRawFunction(L, function);
                return;
            }
            translator.pushFunction(L, function);
        }

        // tables
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_createtable(IntPtr L, int narr, int nrec);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_rawget(IntPtr L, int index);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_rawset(IntPtr L, int index);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_rawgeti(IntPtr L, int index, int n);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_rawseti(IntPtr L, int index, int n);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int lua_getmetatable(IntPtr L, int index);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int lua_setmetatable(IntPtr L, int index);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int lua_setfenv(IntPtr L, int index);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int lua_next(IntPtr L, int index);

        public static void lua_newtable(IntPtr L)
        {
            lua_createtable(L, 0, 0);
        }

        /// <summary>
        /// t[k] = v with t at index, k and v on top. A nil or NaN key is refused with a
        /// LuaException (Lua would raise "table index is nil").
        /// </summary>
        public static void lua_settable(IntPtr L, int index)
        {
            index = absIndex(L, index);
            if (isPlainTable(L, index))
            {
                LuaTypes keyType = lua_type(L, -2);
                if (keyType == LuaTypes.LUA_TNIL || (keyType == LuaTypes.LUA_TNUMBER && double.IsNaN(lua_tonumber(L, -2))))
                {
                    lua_settop(L, -3);
                    throw new LuaException("table index is nil or NaN");
                }
                lua_rawset(L, index);
                return;
            }
            protectedAccess(L, index, 2, false);
        }

        /// <summary>
        /// t[k] = v with t at index and v on top.
        /// </summary>
        public static void lua_setfield(IntPtr L, int index, string k)
        {
            index = absIndex(L, index);
            lua_pushstring(L, k);
            lua_insert(L, -2);
            if (isPlainTable(L, index))
            {
                lua_rawset(L, index);
                return;
            }
            protectedAccess(L, index, 2, false);
        }

        /// <summary>
        /// Pushes t[k] with t at index and k on top (k is replaced).
        /// </summary>
        public static void lua_gettable(IntPtr L, int index)
        {
            index = absIndex(L, index);
            if (isPlainTable(L, index))
            {
                lua_rawget(L, index);
                return;
            }
            protectedAccess(L, index, 1, true);
        }

        public static void lua_getfield(IntPtr L, int index, string k)
        {
            index = absIndex(L, index);
            lua_pushstring(L, k);
            lua_gettable(L, index);
        }

        static int absIndex(IntPtr L, int index)
        {
            if (index < 0 && index > LuaIndexes.LUA_REGISTRYINDEX)
            {
                return lua_gettop(L) + index + 1;
            }
            return index;
        }

        static bool isPlainTable(IntPtr L, int index)
        {
            if (lua_type_(L, index) != (int)LuaTypes.LUA_TTABLE)
            {
                return false;
            }
            if (lua_getmetatable(L, index) == 0)
            {
                return true;
            }
            lua_settop(L, -2);
            return false;
        }

        /// <summary>
        /// Runs the indexing (get) or assignment through the translator's helper in a protected call,
        /// with the key (and value) on top.
        /// </summary>
        static void protectedAccess(IntPtr L, int index, int count, bool get)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            if (translator == null)
            {
                lua_settop(L, -count - 1);
                throw new LuaException("indexing needs a state made by LuaState");
            }
            translator.protectedAccess(L, index, count, get);
        }

        // calls
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int lua_pcall(IntPtr L, int nArgs, int nResults, int errfunc);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        static extern int luaL_loadbuffer(IntPtr L, byte[] buff, UIntPtr size, [MarshalAs(UnmanagedType.LPUTF8Str)] string name);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void luaL_where(IntPtr L, int level);

        /// <summary>
        /// Loads Lua source or LuaJIT bytecode as a function on top; on failure the message is on
        /// top and the status is not 0.
        /// </summary>
        public static int luaL_loadbuffer(IntPtr L, byte[] buff, string name)
        {
            return luaL_loadbuffer(L, buff, (UIntPtr)buff.Length, name);
        }

        // references
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int luaL_ref(IntPtr L, int t);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void luaL_unref(IntPtr L, int t, int reference);

        /// <summary>
        /// Pops the top value into a registry reference.
        /// </summary>
        public static int lua_ref(IntPtr L)
        {
            return luaL_ref(L, LuaIndexes.LUA_REGISTRYINDEX);
        }

        public static void lua_getref(IntPtr L, int reference)
        {
            lua_rawgeti(L, LuaIndexes.LUA_REGISTRYINDEX, reference);
        }

        public static void lua_unref(IntPtr L, int reference)
        {
            luaL_unref(L, LuaIndexes.LUA_REGISTRYINDEX, reference);
        }

        // garbage collection
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl, EntryPoint = "lua_gc")]
        static extern int lua_gc_(IntPtr L, int what, int data);

        /// <summary>
        /// A collection or a step runs __gc metamethods, which may be Lua functions that raise
        /// errors: those run protected on a state made by LuaState.
        /// </summary>
        public static int lua_gc(IntPtr L, LuaGCOptions what, int data)
        {
            if (what == LuaGCOptions.LUA_GCCOLLECT || what == LuaGCOptions.LUA_GCSTEP)
            {
                ObjectTranslator translator = ObjectTranslator.FromState(L);
                if (translator != null)
                {
                    return translator.collectGarbage(L, what, data);
                }
            }
            return lua_gc_(L, (int)what, data);
        }

        // luanet

        /// <summary>
        /// The key into ObjectTranslator.objects of the C# object pushed at index, or -1 for any
        /// other value.
        /// </summary>
        public static int luanet_rawnetobj(IntPtr L, int index)
        {
            if (lua_type_(L, index) != (int)LuaTypes.LUA_TUSERDATA)
            {
                return -1;
            }
            index = absIndex(L, index);
            if (lua_getmetatable(L, index) == 0)
            {
                return -1;
            }
            lua_pushbytes(L, s_Mark);
            lua_rawget(L, -2);
            bool ours = lua_toboolean_(L, -1) != 0;
            lua_settop(L, -3);
            if (!ours)
            {
                return -1;
            }
            return Marshal.ReadInt32(lua_touserdata(L, index));
        }

        /// <summary>
        /// Pushes a new userdata block holding key, the form of every C# object pushed to Lua.
        /// </summary>
        public static void luanet_newudata(IntPtr L, int key)
        {
            IntPtr block = lua_newuserdata(L, (UIntPtr)4);
            Marshal.WriteInt32(block, key);
        }
    }
}
