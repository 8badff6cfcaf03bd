// Stand-in for Unity's Java bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy, AndroidJavaRunnable):
// a Java class name maps to a C# stand-in class marked [JavaClass] (headless; Android is not rebuilt; see README).
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    /// <summary>
    /// Names the Java class that a C# stand-in class plays.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    internal sealed class JavaClassAttribute : Attribute
    {
        public readonly string name;

        public JavaClassAttribute(string name)
        {
            this.name = name;
        }
    }

    /// <summary>
    /// A Java object: its stand-in instance; calls go by method name.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        internal Type _type;
        internal object _target;

        /// <summary>
        /// Builds the stand-in of that class with the arguments (Java objects unwrapped, proxies as they are).
        /// </summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            _type = Find(className);
            _target = Activator.CreateInstance(_type, Unwrap(args));
        }

        internal AndroidJavaObject(Type type, object target)
        {
            _type = type;
            _target = target;
        }

        public void Call(string methodName, params object[] args)
        {
            Invoke(_type, _target, methodName, Unwrap(args));
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return Result<ReturnType>(Invoke(_type, _target, methodName, Unwrap(args)));
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return Result<ReturnType>(Invoke(_type, null, methodName, Unwrap(args)));
        }

        /// <summary>
        /// A static field of the class.
        /// </summary>
        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return Result<FieldType>(_type.GetField(fieldName).GetValue(null));
        }

        public void Dispose()
        {
        }

        internal static Type Find(string className)
        {
            var type = typeof(AndroidJavaObject).Assembly.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<JavaClassAttribute>()?.name == className);
            if (type == null)
            {
                throw new Exception("java.lang.ClassNotFoundException: " + className);
            }
            return type;
        }

        internal static object[] Unwrap(object[] args)
        {
            return args.Select(a => a is AndroidJavaObject o ? o._target : a).ToArray();
        }

        /// <summary>
        /// A Java object comes back wrapped in an AndroidJavaObject; other values as they are.
        /// </summary>
        internal static T Result<T>(object value)
        {
            if (typeof(T) == typeof(AndroidJavaObject) && value != null)
            {
                value = new AndroidJavaObject(value.GetType(), value);
            }
            return (T)value;
        }

        /// <summary>
        /// Calls the method of that name and argument count on the target (on the type when static).
        /// </summary>
        internal static object Invoke(Type type, object target, string methodName, object[] args)
        {
            var flags = BindingFlags.Public | BindingFlags.NonPublic | (target == null ? BindingFlags.Static : BindingFlags.Instance);
            var method = type.GetMethods(flags).FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            if (method == null)
            {
                throw new Exception("java.lang.NoSuchMethodError: " + methodName + " on " + type.Name);
            }
            return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    /// <summary>
    /// A Java class, for its statics.
    /// </summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(Find(className), null)
        {
        }
    }

    /// <summary>
    /// A C# object implementing a Java interface; Java calls reach the subclass's method of the same name.
    /// </summary>
    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface)
        {
        }

        /// <summary>
        /// Calls this object's method named methodName with the arguments (Java objects as AndroidJavaObject);
        /// the callbacks return nothing.
        /// </summary>
        public virtual AndroidJavaObject Invoke(string methodName, object[] args)
        {
            AndroidJavaObject.Invoke(GetType(), this, methodName, args);
            return null;
        }
    }
}
