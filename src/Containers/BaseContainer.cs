/*
 * Keeps a static, string-keyed registry for each interface T: cached instances, factory delegates,
 * and types found by scanning this assembly for implementers of T that carry a Type attribute.
 * GetInstance(string) returns a cached instance, or else builds one with a registered factory and
 * caches it. It never falls back to the scanned types; those are built only through
 * CreateReflectionInstance(string). Static fields belong to each closed generic type, so every
 * container subclass below has its own dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace HealthMonitor.Containers
{
    using HealthMonitor.Constants;
    using HealthMonitor.Interfaces;
    using HealthMonitor.TestAttributes;

    public class BaseContainer<T> where T:class
    {
        #region members

        /// <summary>
        /// Register overwrites an existing key, so a later instance replaces an earlier one.
        /// </summary>
        protected static Dictionary<string, T> container = null;
        protected static Dictionary<string, CreatorDelegate<T>> creatorContainer = null;
        protected static Dictionary<string, Type> registerTypes = null;

        public delegate U CreatorDelegate<U>(params object[] parameters);

        #endregion

        /// <summary>
        /// Runs once per closed T before any static member is used, so the type scan finishes
        /// before the first lookup.
        /// </summary>
        static BaseContainer()
        {
            container = new Dictionary<string, T>();
            creatorContainer = new Dictionary<string, CreatorDelegate<T>>();
            Initialize();
        }
        
        #region methods

        private static void Initialize()
        {
            registerTypes = new Dictionary<string, Type>();
            foreach (Type type in Assembly.GetExecutingAssembly().GetTypes())
            {
                if (typeof(T).IsAssignableFrom(type))
                {
                    // Only the first Type attribute counts. With inherit set to true, attributes
                    // on base classes may also be returned. When two types yield the same key, the
                    // one enumerated later wins.
                    object[] attributes = type.GetCustomAttributes(typeof(TypeAttribute), true);
                    if (attributes.Length > 0)
                    {
                        RegisterType(((TypeAttribute)attributes[0]).PositionalString, type);
                    }
                }
            }
        }

        public static void Register(string type, T value)
        {
            if (container != null && !String.IsNullOrEmpty(type))
            {
                container[type] = value;
            }
        }

        public static void UnRegister(string type)
        {
            // A missing key is ignored, but a null key makes Dictionary.Remove throw.
            if (container != null)
            {
                container.Remove(type);
            }
        }

        public static void RegisterCreator(string type, CreatorDelegate<T> creator)
        {
            if (creatorContainer != null && !string.IsNullOrEmpty(type))
            {
                // Unlike Register, Add throws on a duplicate key, so remove the old creator before
                // replacing it.
                creatorContainer.Add(type, creator);
            }
        }

        public static void UnRegisterCreator(string type)
        {
            if (creatorContainer != null)
            {
                creatorContainer.Remove(type);
            }
        }

        public static void RegisterType(string typeName, Type type)
        {
            if (registerTypes != null)
            {
                registerTypes[typeName] = type;
            }
        }

        /// <summary>
        /// The cache wins: once a key is stored, later calls return the same object and ignore
        /// parameters. The key must not be null, because TryGetValue throws on a null key. An
        /// unknown key with no creator yields null.
        /// </summary>
        public static T GetInstance(string type, params Object[] parameters)
        {
            T instance = null;

            if (container != null && container.TryGetValue(type, out instance))
            {
                return instance;
            }
            instance = CreateInstance(type, parameters);
            return instance;
        }

        /// <summary>
        /// Builds U from a public constructor that matches the parameters, bypassing all three
        /// dictionaries. Nothing is cached, and any failure yields default(U).
        /// </summary>
        public static U GetInstance<U>(params Object[] parameters) where U : T
        {
            try
            {
                return CreateReflectionInstance<U>(parameters);
            }
            catch (Exception)
            {
            }

            return default(U);
        }

        #endregion

        #region private methods

        private static T CreateInstance(string type, params Object[] parameters)
        {
            T instance = null;
            try
            {
                if (creatorContainer != null && creatorContainer.ContainsKey(type))
                {
                    instance = creatorContainer[type](parameters);
                    Register(type, instance);
                }
            }
            catch (Exception)
            {
                // Factory exceptions are swallowed, so a failing creator looks the same as a
                // missing one: the result is null.
                instance = null;
            }
            return instance;
        }

        public static T CreateReflectionInstance(string type, params Object[] parameters)
        {
            T instance = null;

            if (registerTypes != null && !String.IsNullOrEmpty(type) && registerTypes.ContainsKey(type))
            {
                // OptionalParamBinding lets trailing optional constructor parameters be left out.
                // In the behaviour container, key Presence with the single argument "disk" builds
                // BasePresenceBehaviour("disk") with checkExistence true. Constructor failures are
                // not caught here.
                instance = (T)Activator.CreateInstance(registerTypes[type], BindingFlags.OptionalParamBinding, null,
                                                        parameters, null);
            }

            return instance;
        }

        private static U CreateReflectionInstance<U>(params Object[] parameters) where U : T
        {
            U instance = default(U);
            try
            {
                instance = (U)Activator.CreateInstance(typeof(U), parameters);
            }
            catch (Exception)
            {
                instance = default(U);
            }

            return instance;
        }        

        #endregion            
    }

    /// <summary>
    /// Closing the base over ITestBehaviour gives this container its own static dictionaries,
    /// filled by a scan for ITestBehaviour implementers only.
    /// </summary>
    public class TestBehaviourContainer : BaseContainer<ITestBehaviour>
    {
        private void Initialize()
        {
        }        
    }

    public class TestCaseContainer : BaseContainer<ITestCase>
    {
        private void Initialize()
        {
        }           
    }

    public class TestCaseInputContainer : BaseContainer<ITestCaseInput>
    {
        private void Initialize()
        {
        }
    }

    public class TestCaseOutputContainer : BaseContainer<ITestCaseOutput>
    {
        private void Initialize()
        {           

        }
    }
}
