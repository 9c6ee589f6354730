// Stand-in for the Unity engine (UnityEngine): the bridge to the phone's Java side,
// AndroidJavaObject and AndroidJavaClass. Each Java class the scripts name has a C# stand-in in
// stubs/ marked [AndroidJavaStandIn("java.class.Name")], with members under their Java names.
using System;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public class AndroidJavaStandInAttribute : Attribute
    {
        public readonly string JavaClassName;
        public AndroidJavaStandInAttribute(string javaClassName) { JavaClassName = javaClassName; }
    }

    public class AndroidJavaObject : IDisposable
    {
        internal readonly Type type;
        internal readonly object target;

        public AndroidJavaObject(string className, params object[] args)
        {
            type = Find(className);
            object[] converted = null;
            foreach (ConstructorInfo c in type.GetConstructors())
                if (Fits(c.GetParameters(), args, out converted))
                {
                    target = c.Invoke(converted);
                    return;
                }
            throw new MissingMethodException("No constructor " + className + " with " + args.Length + " arguments");
        }

        protected AndroidJavaObject(Type type, object target)
        {
            this.type = type;
            this.target = target;
        }

        static Type Find(string className)
        {
            foreach (Type t in typeof(AndroidJavaObject).Assembly.GetTypes())
            {
                AndroidJavaStandInAttribute a = t.GetCustomAttribute<AndroidJavaStandInAttribute>();
                if (a != null && a.JavaClassName == className)
                    return t;
            }
            // Unity raises an AndroidJavaException for an unknown Java class; this stub throws
            // TypeLoadException instead.
            throw new TypeLoadException("java.lang.ClassNotFoundException: " + className);
        }

        internal static Type FindClass(string className) { return Find(className); }

        static bool Fits(ParameterInfo[] ps, object[] args, out object[] converted)
        {
            converted = null;
            if (ps.Length != args.Length)
                return false;
            converted = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                object a = args[i] is AndroidJavaObject ? ((AndroidJavaObject)args[i]).target : args[i];
                Type p = ps[i].ParameterType;
                if (a == null || p.IsInstanceOfType(a))
                    converted[i] = a;
                else if (p.IsPrimitive && a is IConvertible)
                    converted[i] = Convert.ChangeType(a, p);
                else
                    return false;
            }
            return true;
        }

        object Invoke(string methodName, bool isStatic, object[] args)
        {
            BindingFlags flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            foreach (MethodInfo m in type.GetMethods(flags))
            {
                object[] converted;
                if (m.Name == methodName && Fits(m.GetParameters(), args, out converted))
                {
                    try
                    {
                        return m.Invoke(isStatic ? null : target, converted);
                    }
                    catch (TargetInvocationException e)
                    {
                        // Unity reports an exception thrown on the Java side as an
                        // AndroidJavaException; here the called member's own exception type is
                        // rethrown.
                        throw e.InnerException;
                    }
                }
            }
            // Unity raises an AndroidJavaException for a missing Java method; this stub throws
            // MissingMethodException.
            throw new MissingMethodException("java.lang.NoSuchMethodError: " + type.Name + "." + methodName);
        }

        static T Result<T>(object value)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
                return value == null ? default(T) : (T)(object)new AndroidJavaObject(value.GetType(), value);
            if (value == null)
                return default(T);
            if (value is T)
                return (T)value;
            return (T)Convert.ChangeType(value, typeof(T));
        }

        public void Call(string methodName, params object[] args) { Invoke(methodName, false, args); }
        public T Call<T>(string methodName, params object[] args) { return Result<T>(Invoke(methodName, false, args)); }
        public T CallStatic<T>(string methodName, params object[] args) { return Result<T>(Invoke(methodName, true, args)); }
        public T GetStatic<T>(string fieldName)
        {
            MemberInfo[] members = type.GetMember(fieldName, BindingFlags.Public | BindingFlags.Static);
            if (members.Length == 0)
                throw new MissingFieldException("java.lang.NoSuchFieldError: " + fieldName);
            object value = members[0] is FieldInfo ? ((FieldInfo)members[0]).GetValue(null) : ((PropertyInfo)members[0]).GetValue(null);
            return Result<T>(value);
        }

        /// <summary>
        /// Does nothing here; in Unity, Dispose releases the JNI reference to the Java object.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(FindClass(className), null) { }
    }
}
