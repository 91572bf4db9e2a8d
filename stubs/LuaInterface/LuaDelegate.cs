// Working replacement for uLua's LuaInterface library (outside code), written from the project's
// callers: a Lua function passed where C# takes a delegate (DelayDelegateTimer.InitTimer, the
// EasyTouch and EventDelegate callbacks...) becomes a delegate of that type that calls it.
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace LuaInterface
{
    internal class LuaDelegate
    {
        static readonly MethodInfo s_Call = typeof(LuaDelegate).GetMethod("Call", BindingFlags.NonPublic | BindingFlags.Instance);

        LuaFunction m_Function;
        Type m_Return;

        /// <summary>
        /// A delegate of type whose call passes its arguments to function and returns its first
        /// result converted to the delegate's return type. A Lua error reaches the delegate's
        /// caller as a LuaScriptException.
        /// </summary>
        internal static Delegate Make(Type type, LuaFunction function)
        {
            MethodInfo invoke = type.GetMethod("Invoke");
            ParameterExpression[] args = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            LuaDelegate target = new LuaDelegate();
            target.m_Function = function;
            target.m_Return = invoke.ReturnType;
            Expression call = Expression.Call(Expression.Constant(target), s_Call,
                Expression.NewArrayInit(typeof(object), args.Select(a => (Expression)Expression.Convert(a, typeof(object)))));
            Expression body = invoke.ReturnType == typeof(void) ? call : Expression.Convert(call, invoke.ReturnType);
            return Expression.Lambda(type, body, args).Compile();
        }

        object Call(object[] args)
        {
            object[] results = m_Function.CallNoGC(args);
            if (m_Return == typeof(void))
            {
                return null;
            }
            object value = results.Length > 1 ? results[1] : null;
            if (value == null)
            {
                return m_Return.IsValueType ? Activator.CreateInstance(m_Return) : null;
            }
            if (m_Return.IsInstanceOfType(value))
            {
                return value;
            }
            if (value is double && m_Return.IsEnum)
            {
                return Enum.ToObject(m_Return, (long)(double)value);
            }
            return Convert.ChangeType(value, m_Return);
        }
    }
}
