// Working replacement for uLua's LuaInterface library (outside code), written from the project's
// callers: LuaState, one LuaJIT state with the luanet bridge, and the exceptions that carry Lua
// errors to C#. Every call from C# into Lua is a lua_pcall with a traceback handler.
using System;
using System.Collections.Specialized;
using System.Text;

namespace LuaInterface
{
    public class LuaException : Exception
    {
        public LuaException(string message) : base(message)
        {
        }

        public LuaException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// A Lua error (with its stack traceback) thrown to the C# caller; InnerException is the C#
    /// exception that raised it, when there was one.
    /// </summary>
    public class LuaScriptException : LuaException
    {
        string m_Source;

        public LuaScriptException(string message, string source, Exception innerException) : base(message, innerException)
        {
            m_Source = source;
        }

        public override string Source
        {
            get { return m_Source; }
        }
    }

    public class LuaState : IDisposable
    {
        public IntPtr L;
        internal ObjectTranslator translator;

        public LuaState()
        {
            L = LuaDLL.luaL_newstate();
            if (L == IntPtr.Zero)
            {
                throw new LuaException("cannot create a Lua state");
            }
            LuaDLL.luaL_openlibs(L);
            translator = new ObjectTranslator(this, L);
        }

        public bool IsClosed
        {
            get { return L == IntPtr.Zero; }
        }

        IntPtr open()
        {
            if (L == IntPtr.Zero)
            {
                throw new ObjectDisposedException("LuaState");
            }
            return L;
        }

        /// <summary>
        /// Runs chunk (in env when given) and returns its results from [0], or an empty array.
        /// </summary>
        public object[] DoString(string chunk, string chunkName, LuaTable env)
        {
            IntPtr l = open();
            int oldTop = LuaDLL.lua_gettop(l);
            LuaDLL.lua_getref(l, translator.m_HandlerRef);
            if (LuaDLL.luaL_loadbuffer(l, Encoding.UTF8.GetBytes(chunk ?? string.Empty), chunkName ?? "chunk") != 0)
            {
                LuaScriptException e = translator.popError(l, chunkName);
                LuaDLL.lua_settop(l, oldTop);
                throw e;
            }
            if (env != null)
            {
                env.push(l, this);
                if (LuaDLL.lua_istable(l, -1) == 0)
                {
                    LuaDLL.lua_settop(l, oldTop);
                    throw new LuaException("DoString: the environment is not a live table");
                }
                LuaDLL.lua_setfenv(l, -2);
            }
            return pcall(l, oldTop, 0, true, false, chunkName);
        }

        /// <summary>
        /// The function at a dotted path from the globals ("libs.only.IsLowMemoryDevice"), or null.
        /// </summary>
        public LuaFunction GetFunction(string fullPath)
        {
            IntPtr l = open();
            int oldTop = LuaDLL.lua_gettop(l);
            resolve(l, oldTop, fullPath);
            LuaFunction function = null;
            if (LuaDLL.lua_isfunction(l, -1))
            {
                function = new LuaFunction(LuaDLL.lua_ref(l), this);
            }
            LuaDLL.lua_settop(l, oldTop);
            return function;
        }

        /// <summary>
        /// The table at a dotted path from the globals, or null.
        /// </summary>
        public LuaTable GetTable(string fullPath)
        {
            IntPtr l = open();
            int oldTop = LuaDLL.lua_gettop(l);
            resolve(l, oldTop, fullPath);
            LuaTable table = null;
            if (LuaDLL.lua_istable(l, -1) != 0)
            {
                table = new LuaTable(LuaDLL.lua_ref(l), this);
            }
            LuaDLL.lua_settop(l, oldTop);
            return table;
        }

        /// <summary>
        /// The entries of table, converted as ObjectTranslator.getObject does (functions and tables
        /// become LuaFunction and LuaTable, for the caller to dispose); null for a null table.
        /// </summary>
        public ListDictionary GetTableDict(LuaTable table)
        {
            if (table == null)
            {
                return null;
            }
            IntPtr l = open();
            int oldTop = LuaDLL.lua_gettop(l);
            ListDictionary dict = new ListDictionary();
            table.push(l, this);
            if (LuaDLL.lua_istable(l, -1) != 0)
            {
                LuaDLL.lua_pushnil(l);
                while (LuaDLL.lua_next(l, -2) != 0)
                {
                    object key = translator.getObject(l, -2);
                    if (key != null)
                    {
                        dict[key] = translator.getObject(l, -1);
                    }
                    LuaDLL.lua_settop(l, -2);
                }
            }
            LuaDLL.lua_settop(l, oldTop);
            return dict;
        }

        /// <summary>
        /// Closes the state: lua_close runs the __gc of every object Lua still holds. Handles made
        /// from this state release nothing afterwards.
        /// </summary>
        public void Close()
        {
            if (L == IntPtr.Zero)
            {
                return;
            }
            IntPtr l = L;
            LuaDLL.lua_close(l);
            translator.close(l);
            L = IntPtr.Zero;
        }

        public void Dispose()
        {
            Close();
        }

        void resolve(IntPtr l, int oldTop, string fullPath)
        {
            LuaDLL.lua_getref(l, translator.m_HandlerRef);
            LuaDLL.lua_getref(l, translator.m_ResolveRef);
            LuaDLL.lua_pushstring(l, fullPath ?? string.Empty);
            if (LuaDLL.lua_pcall(l, 1, 1, oldTop + 1) != 0)
            {
                LuaScriptException e = translator.popError(l, fullPath);
                LuaDLL.lua_settop(l, oldTop);
                throw e;
            }
        }

        // ---- calls from C# ------------------------------------------------------------------

        /// <summary>
        /// Pushes the traceback handler and function; returns the top to restore.
        /// </summary>
        internal int beginCall(LuaFunction function, int count)
        {
            IntPtr l = open();
            int oldTop = LuaDLL.lua_gettop(l);
            if (!LuaDLL.lua_checkstack(l, count + 4))
            {
                throw new LuaException("Lua stack overflow");
            }
            LuaDLL.lua_getref(l, translator.m_HandlerRef);
            function.push(l, this);
            return oldTop;
        }

        internal void pushArgument(int oldTop, object arg)
        {
            try
            {
                translator.push(L, arg);
            }
            catch
            {
                LuaDLL.lua_settop(L, oldTop);
                throw;
            }
        }

        internal object[] endCall(int oldTop, int count, bool withResults)
        {
            return pcall(L, oldTop, count, withResults, true, "function");
        }

        /// <summary>
        /// Calls the function above the handler at oldTop + 1 and restores the stack. The results
        /// start at [0], or at [1] after a leading true (pcall's form) when statusFirst.
        /// </summary>
        object[] pcall(IntPtr l, int oldTop, int count, bool withResults, bool statusFirst, string source)
        {
            if (LuaDLL.lua_pcall(l, count, withResults ? LuaDLL.LUA_MULTRET : 0, oldTop + 1) != 0)
            {
                LuaScriptException e = translator.popError(l, source);
                LuaDLL.lua_settop(l, oldTop);
                throw e;
            }
            object[] results = null;
            if (withResults)
            {
                int first = oldTop + 2;
                int offset = statusFirst ? 1 : 0;
                results = new object[LuaDLL.lua_gettop(l) - first + 1 + offset];
                if (statusFirst)
                {
                    results[0] = true;
                }
                for (int i = first; i <= LuaDLL.lua_gettop(l); ++i)
                {
                    results[i - first + offset] = translator.getObject(l, i);
                }
            }
            LuaDLL.lua_settop(l, oldTop);
            return results;
        }
    }
}
