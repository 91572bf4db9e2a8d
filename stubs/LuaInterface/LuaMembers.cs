// Working replacement for uLua's LuaInterface library (outside code), written from the project's
// callers: member access by reflection for C# objects and classes pushed to Lua. Methods are called
// with obj:Method(args) (static ones also as Class.Method(args)); the overload is chosen by the
// number of arguments and how well each Lua value converts to the parameter's type.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace LuaInterface
{
    /// <summary>
    /// Looks up a type's public members by name once and caches the result per type and name,
    /// keeping the most derived method of each signature, the most derived field or non-indexed
    /// property, and a nested type. The __index functions try methods first, then a readable
    /// property, a field and a nested type; for objects they then try a string key of an
    /// IDictionary or a zero-based IList index. A call or construction scores each candidate by
    /// summing scoreValue over its arguments and keeps the first with the highest score. It then
    /// converts the arguments with convert and pushes the result followed by every ref or out
    /// value.
    /// </summary>
    internal static class LuaMembers
    {
        /// <summary>
        /// The public members of one name in a type: its methods (the most derived of each
        /// signature), or else a property, field or nested type.
        /// </summary>
        class MemberSet
        {
            public List<MethodBase> m_Methods;
            public PropertyInfo m_Property;
            public FieldInfo m_Field;
            public Type m_Nested;
        }

        /// <summary>
        /// The method chosen for a call: where its arguments start on the stack, and the target.
        /// </summary>
        class Choice
        {
            public MethodBase m_Method;
            public int m_From;
            public object m_Target;
            public int m_Score = -1;
        }

        internal static readonly LuaCSFunction s_Index = index;
        internal static readonly LuaCSFunction s_NewIndex = newIndex;
        internal static readonly LuaCSFunction s_StaticIndex = staticIndex;
        internal static readonly LuaCSFunction s_StaticNewIndex = staticNewIndex;
        internal static readonly LuaCSFunction s_Construct = construct;

        const BindingFlags Public = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;
        // Shared by every state; states may live on different threads.
        static ConcurrentDictionary<Type, ConcurrentDictionary<string, MemberSet>> s_Members = new ConcurrentDictionary<Type, ConcurrentDictionary<string, MemberSet>>();
        static ConcurrentDictionary<Type, ConcurrentDictionary<string, LuaCSFunction>> s_MethodFunctions = new ConcurrentDictionary<Type, ConcurrentDictionary<string, LuaCSFunction>>();

        static MemberSet members(Type t, string name)
        {
            ConcurrentDictionary<string, MemberSet> byName = s_Members.GetOrAdd(t, delegate (Type key) { return new ConcurrentDictionary<string, MemberSet>(); });
            MemberSet set;
            if (byName.TryGetValue(name, out set))
            {
                return set;
            }
            set = new MemberSet();
            List<MethodInfo> methods = new List<MethodInfo>();
            foreach (MemberInfo member in t.GetMember(name, Public))
            {
                if (member is MethodInfo)
                {
                    MethodInfo method = (MethodInfo)member;
                    if (!method.ContainsGenericParameters)
                    {
                        addMostDerived(methods, method);
                    }
                }
                else if (member is PropertyInfo)
                {
                    PropertyInfo property = (PropertyInfo)member;
                    if (property.GetIndexParameters().Length == 0 && (set.m_Property == null || property.DeclaringType.IsSubclassOf(set.m_Property.DeclaringType)))
                    {
                        set.m_Property = property;
                    }
                }
                else if (member is FieldInfo)
                {
                    FieldInfo field = (FieldInfo)member;
                    if (set.m_Field == null || field.DeclaringType.IsSubclassOf(set.m_Field.DeclaringType))
                    {
                        set.m_Field = field;
                    }
                }
                else if (member is Type)
                {
                    set.m_Nested = (Type)member;
                }
            }
            if (methods.Count > 0)
            {
                set.m_Methods = new List<MethodBase>(methods);
            }
            byName[name] = set;
            return set;
        }

        static void addMostDerived(List<MethodInfo> methods, MethodInfo method)
        {
            for (int i = 0; i < methods.Count; ++i)
            {
                if (sameParameters(methods[i], method))
                {
                    if (method.DeclaringType.IsSubclassOf(methods[i].DeclaringType))
                    {
                        methods[i] = method;
                    }
                    return;
                }
            }
            methods.Add(method);
        }

        static bool sameParameters(MethodBase a, MethodBase b)
        {
            ParameterInfo[] pa = a.GetParameters();
            ParameterInfo[] pb = b.GetParameters();
            if (pa.Length != pb.Length)
            {
                return false;
            }
            for (int i = 0; i < pa.Length; ++i)
            {
                if (pa[i].ParameterType != pb[i].ParameterType)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// One C function per type and method name, shared by the type's objects and its class.
        /// </summary>
        static LuaCSFunction methodFunction(Type t, string name, List<MethodBase> candidates)
        {
            ConcurrentDictionary<string, LuaCSFunction> byName = s_MethodFunctions.GetOrAdd(t, delegate (Type key) { return new ConcurrentDictionary<string, LuaCSFunction>(); });
            LuaCSFunction function;
            if (!byName.TryGetValue(name, out function))
            {
                LuaCSFunction made = delegate (IntPtr L) { return callMethod(L, t, name, candidates); };
                function = byName.GetOrAdd(name, made);
            }
            return function;
        }

        static ObjectTranslator self(IntPtr L, out object o)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            if (!translator.findObject(L, 1, out o) || o == null)
            {
                throw new LuaException("attempt to use a destroyed object");
            }
            return translator;
        }

        // ---- __index and __newindex ---------------------------------------------------------

        /// <summary>
        /// __index of objects, after the method and getter tables: returns the value and whether
        /// the Lua side may cache it in the method table (methods only).
        /// </summary>
        static int index(IntPtr L)
        {
            object o;
            ObjectTranslator translator = self(L, out o);
            Type t = o.GetType();
            LuaTypes keyType = LuaDLL.lua_type(L, 2);
            if (keyType == LuaTypes.LUA_TSTRING)
            {
                string name = LuaDLL.lua_tostring(L, 2);
                MemberSet set = members(t, name);
                if (set.m_Methods != null)
                {
                    translator.pushFunction(L, methodFunction(t, name, set.m_Methods));
                    LuaDLL.lua_pushboolean(L, true);
                    return 2;
                }
                if (set.m_Property != null && set.m_Property.GetGetMethod() != null)
                {
                    translator.push(L, set.m_Property.GetValue(set.m_Property.GetGetMethod().IsStatic ? null : o));
                    return 1;
                }
                if (set.m_Field != null)
                {
                    translator.push(L, set.m_Field.GetValue(set.m_Field.IsStatic ? null : o));
                    return 1;
                }
                if (set.m_Nested != null)
                {
                    translator.push(L, set.m_Nested);
                    return 1;
                }
                IDictionary dictionary = o as IDictionary;
                if (dictionary != null && dictionary.Contains(name))
                {
                    translator.push(L, dictionary[name]);
                    return 1;
                }
            }
            else if (keyType == LuaTypes.LUA_TNUMBER && o is IList)
            {
                IList list = (IList)o;
                int i = (int)LuaDLL.lua_tonumber(L, 2);
                if (i < 0 || i >= list.Count)
                {
                    throw new LuaException("index " + i + " is out of range of " + t.Name + " (" + list.Count + ")");
                }
                translator.push(L, list[i]);
                return 1;
            }
            LuaDLL.lua_pushnil(L);
            return 1;
        }

        /// <summary>
        /// __newindex of objects, after the setter table: properties, fields, list elements.
        /// </summary>
        static int newIndex(IntPtr L)
        {
            object o;
            ObjectTranslator translator = self(L, out o);
            Type t = o.GetType();
            LuaTypes keyType = LuaDLL.lua_type(L, 2);
            if (keyType == LuaTypes.LUA_TSTRING)
            {
                string name = LuaDLL.lua_tostring(L, 2);
                if (setMember(translator, L, t, o, members(t, name), false))
                {
                    return 0;
                }
                throw new LuaException("no writable member '" + name + "' in " + t.FullName);
            }
            if (keyType == LuaTypes.LUA_TNUMBER && o is IList)
            {
                IList list = (IList)o;
                int i = (int)LuaDLL.lua_tonumber(L, 2);
                if (i < 0 || i >= list.Count)
                {
                    throw new LuaException("index " + i + " is out of range of " + t.Name + " (" + list.Count + ")");
                }
                list[i] = convert(translator, L, 3, elementType(t));
                return 0;
            }
            throw new LuaException("cannot set a " + LuaDLL.lua_type(L, 2) + " key in " + t.FullName);
        }

        static Type elementType(Type t)
        {
            if (t.IsArray)
            {
                return t.GetElementType();
            }
            foreach (Type i in t.GetInterfaces())
            {
                if (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>))
                {
                    return i.GetGenericArguments()[0];
                }
            }
            return typeof(object);
        }

        static bool setMember(ObjectTranslator translator, IntPtr L, Type t, object o, MemberSet set, bool staticOnly)
        {
            PropertyInfo property = set.m_Property;
            if (property != null && property.GetSetMethod() != null && (!staticOnly || property.GetSetMethod().IsStatic))
            {
                property.SetValue(property.GetSetMethod().IsStatic ? null : o, convert(translator, L, 3, property.PropertyType));
                return true;
            }
            FieldInfo field = set.m_Field;
            if (field != null && !field.IsInitOnly && !field.IsLiteral && (!staticOnly || field.IsStatic))
            {
                field.SetValue(field.IsStatic ? null : o, convert(translator, L, 3, field.FieldType));
                return true;
            }
            return false;
        }

        static Type classOf(IntPtr L, out ObjectTranslator translator)
        {
            object o;
            translator = self(L, out o);
            return (Type)o;
        }

        /// <summary>
        /// __index of classes: static members, methods, nested types, then the Type's own
        /// properties (Name, FullName...).
        /// </summary>
        static int staticIndex(IntPtr L)
        {
            ObjectTranslator translator;
            Type t = classOf(L, out translator);
            if (LuaDLL.lua_type(L, 2) != LuaTypes.LUA_TSTRING)
            {
                LuaDLL.lua_pushnil(L);
                return 1;
            }
            string name = LuaDLL.lua_tostring(L, 2);
            MemberSet set = members(t, name);
            if (set.m_Methods != null)
            {
                translator.pushFunction(L, methodFunction(t, name, set.m_Methods));
                LuaDLL.lua_pushboolean(L, true);
                return 2;
            }
            if (set.m_Property != null && set.m_Property.GetGetMethod() != null && set.m_Property.GetGetMethod().IsStatic)
            {
                translator.push(L, set.m_Property.GetValue(null));
                return 1;
            }
            if (set.m_Field != null && set.m_Field.IsStatic)
            {
                translator.push(L, set.m_Field.GetValue(null));
                return 1;
            }
            if (set.m_Nested != null)
            {
                translator.push(L, set.m_Nested);
                return 1;
            }
            LuaDLL.lua_pushnil(L);
            return 1;
        }

        static int staticNewIndex(IntPtr L)
        {
            ObjectTranslator translator;
            Type t = classOf(L, out translator);
            string name = LuaDLL.lua_tostring(L, 2);
            if (name != null && setMember(translator, L, t, null, members(t, name), true))
            {
                return 0;
            }
            throw new LuaException("no writable static member '" + name + "' in " + t.FullName);
        }

        // ---- calls --------------------------------------------------------------------------

        /// <summary>
        /// Calls the best of the candidates. An instance method takes its object from argument 1
        /// (obj:Method(...)); a static one takes all arguments, or those after argument 1 when
        /// that is an object of the type or the class itself (obj:Static(...), Class:Static(...)).
        /// </summary>
        static int callMethod(IntPtr L, Type t, string name, List<MethodBase> candidates)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            int top = LuaDLL.lua_gettop(L);
            object first;
            bool found = translator.findObject(L, 1, out first);
            bool selfLike = found && first != null && (first == (object)t || t.IsInstanceOfType(first));
            Choice choice = new Choice();
            foreach (MethodBase method in candidates)
            {
                if (!method.IsStatic)
                {
                    if (found && first != null && method.DeclaringType.IsInstanceOfType(first))
                    {
                        consider(translator, L, choice, method, 2, top, first);
                    }
                    continue;
                }
                consider(translator, L, choice, method, 1, top, null);
                if (selfLike)
                {
                    consider(translator, L, choice, method, 2, top, null);
                }
            }
            if (choice.m_Method == null)
            {
                if (LuaDLL.luanet_rawnetobj(L, 1) != -1 && !found)
                {
                    throw new LuaException("attempt to call " + name + " on a destroyed object");
                }
                throw new LuaException("no overload of " + t.FullName + "." + name + " takes (" + describe(L, 1, top) + ")");
            }
            return invoke(translator, L, choice, top);
        }

        /// <summary>
        /// Calling a class constructs an object: class(args).
        /// </summary>
        static int construct(IntPtr L)
        {
            ObjectTranslator translator;
            Type t = classOf(L, out translator);
            int top = LuaDLL.lua_gettop(L);
            if (t.IsValueType && top == 1)
            {
                translator.push(L, Activator.CreateInstance(t));
                return 1;
            }
            Choice choice = new Choice();
            foreach (ConstructorInfo constructor in t.GetConstructors())
            {
                consider(translator, L, choice, constructor, 2, top, null);
            }
            if (choice.m_Method == null)
            {
                throw new LuaException("no constructor of " + t.FullName + " takes (" + describe(L, 2, top) + ")");
            }
            return invoke(translator, L, choice, top);
        }

        static void consider(ObjectTranslator translator, IntPtr L, Choice choice, MethodBase method, int from, int last, object target)
        {
            int value = score(translator, L, method.GetParameters(), from, last);
            if (value > choice.m_Score)
            {
                choice.m_Method = method;
                choice.m_From = from;
                choice.m_Target = target;
                choice.m_Score = value;
            }
        }

        static bool isParams(ParameterInfo[] parameters, int i)
        {
            return i == parameters.Length - 1 && parameters[i].ParameterType.IsArray && parameters[i].IsDefined(typeof(ParamArrayAttribute), false);
        }

        static bool isOut(ParameterInfo parameter)
        {
            return parameter.ParameterType.IsByRef && parameter.IsOut && !parameter.IsIn;
        }

        /// <summary>
        /// How well the Lua values from..last fit the parameters (-1: they don't). Out parameters
        /// take no value, optional ones may be left out, a params array takes the rest.
        /// </summary>
        static int score(ObjectTranslator translator, IntPtr L, ParameterInfo[] parameters, int from, int last)
        {
            int total = 1;
            int arg = from;
            for (int i = 0; i < parameters.Length; ++i)
            {
                ParameterInfo parameter = parameters[i];
                if (isOut(parameter))
                {
                    continue;
                }
                if (isParams(parameters, i))
                {
                    if (arg == last && scoreValue(translator, L, arg, parameter.ParameterType) >= 3)
                    {
                        return total + 3;
                    }
                    Type element = parameter.ParameterType.GetElementType();
                    for (; arg <= last; ++arg)
                    {
                        int s = scoreValue(translator, L, arg, element);
                        if (s == 0)
                        {
                            return -1;
                        }
                        total += s;
                    }
                    return total;
                }
                if (arg > last)
                {
                    if (parameter.IsOptional)
                    {
                        continue;
                    }
                    return -1;
                }
                int value = scoreValue(translator, L, arg, parameter.ParameterType);
                if (value == 0)
                {
                    return -1;
                }
                total += value;
                ++arg;
            }
            return arg > last ? total : -1;
        }

        static int invoke(ObjectTranslator translator, IntPtr L, Choice choice, int last)
        {
            ParameterInfo[] parameters = choice.m_Method.GetParameters();
            object[] args = new object[parameters.Length];
            int arg = choice.m_From;
            for (int i = 0; i < parameters.Length; ++i)
            {
                ParameterInfo parameter = parameters[i];
                Type type = parameter.ParameterType;
                if (isOut(parameter))
                {
                    continue;
                }
                if (isParams(parameters, i))
                {
                    if (arg == last && scoreValue(translator, L, arg, type) >= 3)
                    {
                        args[i] = convert(translator, L, arg, type);
                        break;
                    }
                    Type element = type.GetElementType();
                    Array rest = Array.CreateInstance(element, Math.Max(0, last - arg + 1));
                    for (int k = 0; arg <= last; ++k, ++arg)
                    {
                        rest.SetValue(convert(translator, L, arg, element), k);
                    }
                    args[i] = rest;
                    break;
                }
                if (arg > last)
                {
                    args[i] = defaultValue(parameter);
                    continue;
                }
                args[i] = convert(translator, L, arg, type);
                ++arg;
            }

            object result;
            int count = 0;
            ConstructorInfo constructor = choice.m_Method as ConstructorInfo;
            if (constructor != null)
            {
                result = constructor.Invoke(BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            else
            {
                result = choice.m_Method.Invoke(choice.m_Target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            if (constructor != null || ((MethodInfo)choice.m_Method).ReturnType != typeof(void))
            {
                translator.push(L, result);
                ++count;
            }
            for (int i = 0; i < parameters.Length; ++i)
            {
                if (parameters[i].ParameterType.IsByRef)
                {
                    translator.push(L, args[i]);
                    ++count;
                }
            }
            return count;
        }

        static object defaultValue(ParameterInfo parameter)
        {
            Type type = parameter.ParameterType;
            if (parameter.HasDefaultValue && parameter.DefaultValue != null)
            {
                return type.IsEnum ? Enum.ToObject(type, parameter.DefaultValue) : parameter.DefaultValue;
            }
            return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
        }

        static string describe(IntPtr L, int from, int last)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            StringBuilder sb = new StringBuilder();
            for (int i = from; i <= last; ++i)
            {
                if (i > from)
                {
                    sb.Append(", ");
                }
                object o = translator.getRawNetObject(L, i);
                if (o != null)
                {
                    sb.Append(o.GetType().FullName);
                }
                else
                {
                    sb.Append(LuaDLL.lua_type(L, i).ToString().Substring(5).ToLowerInvariant());
                }
            }
            return sb.ToString();
        }

        // ---- conversion ---------------------------------------------------------------------

        static bool isIntegral(Type t)
        {
            switch (Type.GetTypeCode(t))
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    return !t.IsEnum;
            }
            return false;
        }

        /// <summary>
        /// How well the Lua value at index converts to type: 4 exact, 3 good, 2 loose, 1 weak,
        /// 0 not at all.
        /// </summary>
        static int scoreValue(ObjectTranslator translator, IntPtr L, int index, Type type)
        {
            if (type.IsByRef)
            {
                type = type.GetElementType();
            }
            Type underlying = Nullable.GetUnderlyingType(type);
            bool nullable = underlying != null || !type.IsValueType;
            if (underlying != null)
            {
                type = underlying;
            }
            switch (LuaDLL.lua_type(L, index))
            {
                case LuaTypes.LUA_TNONE:
                case LuaTypes.LUA_TNIL:
                    return nullable ? 2 : 0;
                case LuaTypes.LUA_TBOOLEAN:
                    return type == typeof(bool) ? 4 : type == typeof(object) ? 2 : 0;
                case LuaTypes.LUA_TNUMBER:
                    if (type == typeof(double))
                    {
                        return 4;
                    }
                    if (type == typeof(float) || type == typeof(decimal))
                    {
                        return 3;
                    }
                    if (isIntegral(type))
                    {
                        double d = LuaDLL.lua_tonumber(L, index);
                        return d == Math.Floor(d) ? 4 : 1;
                    }
                    if (type.IsEnum || type == typeof(object))
                    {
                        return 2;
                    }
                    return type == typeof(string) ? 1 : 0;
                case LuaTypes.LUA_TSTRING:
                    if (type == typeof(string))
                    {
                        return 4;
                    }
                    if (type == typeof(object) || type == typeof(byte[]))
                    {
                        return 2;
                    }
                    if (type.IsEnum)
                    {
                        object value;
                        return Enum.TryParse(type, LuaDLL.lua_tostring(L, index), out value) ? 1 : 0;
                    }
                    if (isIntegral(type) || type == typeof(double) || type == typeof(float))
                    {
                        return LuaDLL.lua_isnumber(L, index) ? 1 : 0;
                    }
                    return type == typeof(char) && LuaDLL.lua_objlen(L, index) == (UIntPtr)1 ? 1 : 0;
                case LuaTypes.LUA_TTABLE:
                    if (type == typeof(LuaTable))
                    {
                        return 4;
                    }
                    if (type == typeof(LuaBase))
                    {
                        return 3;
                    }
                    if (type == typeof(UnityEngine.Vector3))
                    {
                        return 2;
                    }
                    return type == typeof(object) ? 1 : 0;
                case LuaTypes.LUA_TFUNCTION:
                    if (type == typeof(LuaFunction))
                    {
                        return 4;
                    }
                    if (type == typeof(LuaBase) || typeof(Delegate).IsAssignableFrom(type) && type != typeof(Delegate) && type != typeof(MulticastDelegate))
                    {
                        return 3;
                    }
                    return type == typeof(object) ? 1 : 0;
                case LuaTypes.LUA_TUSERDATA:
                    int key = LuaDLL.luanet_rawnetobj(L, index);
                    if (key == -1)
                    {
                        return 0;
                    }
                    object o;
                    if (!translator.objects.TryGetValue(key, out o) || o == null)
                    {
                        // A destroyed object passes as null.
                        return nullable ? 1 : 0;
                    }
                    if (o.GetType() == type)
                    {
                        return 4;
                    }
                    if (type.IsInstanceOfType(o))
                    {
                        return type == typeof(object) ? 2 : 3;
                    }
                    return o is Enum && isIntegral(type) ? 1 : 0;
                case LuaTypes.LUA_TLIGHTUSERDATA:
                    return type == typeof(IntPtr) ? 3 : 0;
            }
            return 0;
        }

        /// <summary>
        /// The Lua value at index as type (scoreValue said it fits, or the conversion throws).
        /// </summary>
        internal static object convert(ObjectTranslator translator, IntPtr L, int index, Type type)
        {
            if (type.IsByRef)
            {
                type = type.GetElementType();
            }
            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
            {
                type = underlying;
            }
            if (scoreValue(translator, L, index, type) == 0 && !(underlying != null && LuaDLL.lua_isnil(L, index)))
            {
                throw new LuaException("cannot convert " + describe(L, index, index) + " to " + type.FullName);
            }
            switch (LuaDLL.lua_type(L, index))
            {
                case LuaTypes.LUA_TBOOLEAN:
                    return LuaDLL.lua_toboolean(L, index);
                case LuaTypes.LUA_TNUMBER:
                    if (type == typeof(string))
                    {
                        LuaDLL.lua_pushvalue(L, index);
                        string s = LuaDLL.lua_tostring(L, -1);
                        LuaDLL.lua_settop(L, -2);
                        return s;
                    }
                    return number(LuaDLL.lua_tonumber(L, index), type);
                case LuaTypes.LUA_TSTRING:
                    if (type == typeof(string) || type == typeof(object))
                    {
                        return LuaDLL.lua_tostring(L, index);
                    }
                    if (type == typeof(byte[]))
                    {
                        return LuaDLL.lua_tobytes(L, index);
                    }
                    if (type == typeof(char))
                    {
                        return LuaDLL.lua_tostring(L, index)[0];
                    }
                    if (type.IsEnum)
                    {
                        return Enum.Parse(type, LuaDLL.lua_tostring(L, index));
                    }
                    return number(LuaDLL.lua_tonumber(L, index), type);
                case LuaTypes.LUA_TTABLE:
                    if (type == typeof(UnityEngine.Vector3))
                    {
                        return translator.getVector3(L, index);
                    }
                    return translator.getObject(L, index);
                case LuaTypes.LUA_TFUNCTION:
                    if (typeof(Delegate).IsAssignableFrom(type))
                    {
                        return LuaDelegate.Make(type, (LuaFunction)translator.getObject(L, index));
                    }
                    return translator.getObject(L, index);
                case LuaTypes.LUA_TUSERDATA:
                    object o = translator.getRawNetObject(L, index);
                    if (o is Enum && isIntegral(type))
                    {
                        return Convert.ChangeType(o, type);
                    }
                    return o;
                case LuaTypes.LUA_TLIGHTUSERDATA:
                    return LuaDLL.lua_touserdata(L, index);
            }
            return null;
        }

        static object number(double d, Type type)
        {
            if (type == typeof(double) || type == typeof(object))
            {
                return d;
            }
            if (type == typeof(float))
            {
                return (float)d;
            }
            if (type == typeof(decimal))
            {
                return (decimal)d;
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, (long)d);
            }
            if (type == typeof(char))
            {
                return (char)(int)d;
            }
            if (type == typeof(ulong))
            {
                return (ulong)d;
            }
            return Convert.ChangeType((long)d, type);
        }
    }
}
