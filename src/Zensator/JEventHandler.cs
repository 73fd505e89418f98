using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Zensator
{
    /// <summary>
    /// Event keys; a listener is a method with the same name.
    /// </summary>
    public static class JEvents
    {
        public const string OnGameObjectAssetLoaded = "OnGameObjectAssetLoaded";
        public const string OnTouchDown = "OnTouchDown";
        public const string OnTouchDrag = "OnTouchDrag";
        public const string OnTouchUp = "OnTouchUp";
        public const string OnTouchClick = "OnTouchClick";
    }

    /// <summary>
    /// Message-style events: a listener is any behaviour method, public or not, named after the
    /// key, whose parameters fit the arguments.
    /// </summary>
    public static class JEventHandler
    {
        private const BindingFlags _methodFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>
        /// Calls the method named key on every enabled behaviour of the active objects.
        /// </summary>
        public static void ExecuteEvent(string key, params object[] args)
        {
            foreach (var behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (behaviour != null && behaviour.enabled)
                {
                    invoke(behaviour, key, args);
                }
            }
        }

        /// <summary>
        /// Calls the method on every behaviour of the target's game object, like SendMessage,
        /// without complaining when none has it.
        /// </summary>
        public static void ExecuteEvent(Component target, string method)
        {
            if (target == null)
            {
                return;
            }

            var go = target.gameObject;
            foreach (var behaviour in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (behaviour.gameObject == go)
                {
                    invoke(behaviour, method, null);
                }
            }
        }

        private static void invoke(MonoBehaviour behaviour, string name, object[] args)
        {
            if (args == null)
            {
                args = new object[0];
            }

            var method = find_method(behaviour.GetType(), name, args);
            if (method == null)
            {
                return;
            }

            try
            {
                method.Invoke(behaviour, args);
            }
            catch (TargetInvocationException ex)
            {
                JLogger.WriteError("[JEventHandler][{0}]{1}", name, ex.InnerException ?? ex);
            }
        }

        /// <summary>
        /// The most derived method wins, so an override is called once.
        /// </summary>
        private static MethodInfo find_method(Type type, string name, object[] args)
        {
            for (; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (var member in type.GetMember(name, MemberTypes.Method, _methodFlags))
                {
                    var method = (MethodInfo)member;
                    if (method.IsGenericMethodDefinition == false && parameters_fit(method.GetParameters(), args))
                    {
                        return method;
                    }
                }
            }
            return null;
        }

        private static bool parameters_fit(ParameterInfo[] parameters, object[] args)
        {
            if (parameters.Length != args.Length)
            {
                return false;
            }

            for (int i = 0; i < parameters.Length; ++i)
            {
                var type = parameters[i].ParameterType;
                if (args[i] == null)
                {
                    if (type.IsValueType && Nullable.GetUnderlyingType(type) == null)
                    {
                        return false;
                    }
                }
                else if (type.IsInstanceOfType(args[i]) == false)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
