// Working replacement for uLua's LuaInterface library (outside code), written from the project's
// callers: LuaBase, LuaFunction and LuaTable, C# handles on Lua values held by registry references.
using System;

namespace LuaInterface
{
    /// <summary>
    /// A Lua value held in the registry. Dispose (or the finalizer) does not release the reference
    /// itself: it queues it through LuaDisposer.AddDispose, and LuaProxy releases it on the main
    /// thread. A handle whose state is closed releases nothing.
    /// </summary>
    public abstract class LuaBase : IDisposable
    {
        protected int _Reference;
        protected LuaState _Interpreter;
        bool m_Disposed;

        protected LuaBase(int reference, LuaState interpreter)
        {
            _Reference = reference;
            _Interpreter = interpreter;
        }

        ~LuaBase()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public virtual void Dispose(bool disposeManagedResources)
        {
            if (m_Disposed)
            {
                return;
            }
            m_Disposed = true;
            LuaState state = _Interpreter;
            if (_Reference <= 0 || state == null || state.IsClosed)
            {
                return;
            }
            try
            {
                LuaDisposer.AddDispose(state.L, _Reference);
            }
            catch (Exception e)
            {
                // From the finalizer thread nothing may escape; the state is going away anyway.
                if (disposeManagedResources)
                {
                    throw;
                }
                Console.Error.WriteLine("LuaInterface: " + e.Message);
            }
        }

        /// <summary>
        /// Pushes the value, or nil once disposed or when it belongs to another state.
        /// </summary>
        internal void push(IntPtr L, LuaState state)
        {
            if (m_Disposed || state != _Interpreter || state.IsClosed)
            {
                LuaDLL.lua_pushnil(L);
                return;
            }
            LuaDLL.lua_getref(L, _Reference);
        }
    }

    public class LuaFunction : LuaBase
    {
        public LuaFunction(int reference, LuaState interpreter) : base(reference, interpreter)
        {
        }

        /// <summary>
        /// Calls the function protected. The result follows pcall's form: [0] is true and [1] on
        /// are the function's results. A Lua error is thrown as a LuaScriptException.
        /// </summary>
        public object[] CallNoGC(object[] args)
        {
            int oldTop = _Interpreter.beginCall(this, args == null ? 0 : args.Length);
            if (args != null)
            {
                foreach (object arg in args)
                {
                    _Interpreter.pushArgument(oldTop, arg);
                }
            }
            return _Interpreter.endCall(oldTop, args == null ? 0 : args.Length, true);
        }

        public void CallNoGC_noret(object[] args)
        {
            int oldTop = _Interpreter.beginCall(this, args == null ? 0 : args.Length);
            if (args != null)
            {
                foreach (object arg in args)
                {
                    _Interpreter.pushArgument(oldTop, arg);
                }
            }
            _Interpreter.endCall(oldTop, args == null ? 0 : args.Length, false);
        }

        public void Call0_noret()
        {
            int oldTop = _Interpreter.beginCall(this, 0);
            _Interpreter.endCall(oldTop, 0, false);
        }

        public void Call1_noret(object arg1)
        {
            int oldTop = _Interpreter.beginCall(this, 1);
            _Interpreter.pushArgument(oldTop, arg1);
            _Interpreter.endCall(oldTop, 1, false);
        }

        public void Call2_noret(object arg1, object arg2)
        {
            int oldTop = _Interpreter.beginCall(this, 2);
            _Interpreter.pushArgument(oldTop, arg1);
            _Interpreter.pushArgument(oldTop, arg2);
            _Interpreter.endCall(oldTop, 2, false);
        }

        public void Call3_noret(object arg1, object arg2, object arg3)
        {
            int oldTop = _Interpreter.beginCall(this, 3);
            _Interpreter.pushArgument(oldTop, arg1);
            _Interpreter.pushArgument(oldTop, arg2);
            _Interpreter.pushArgument(oldTop, arg3);
            _Interpreter.endCall(oldTop, 3, false);
        }

        public void Call4_noret(object arg1, object arg2, object arg3, object arg4)
        {
            int oldTop = _Interpreter.beginCall(this, 4);
            _Interpreter.pushArgument(oldTop, arg1);
            _Interpreter.pushArgument(oldTop, arg2);
            _Interpreter.pushArgument(oldTop, arg3);
            _Interpreter.pushArgument(oldTop, arg4);
            _Interpreter.endCall(oldTop, 4, false);
        }

        public override string ToString()
        {
            return "function";
        }
    }

    public class LuaTable : LuaBase
    {
        public LuaTable(int reference, LuaState interpreter) : base(reference, interpreter)
        {
        }

        public override string ToString()
        {
            return "table";
        }
    }
}
