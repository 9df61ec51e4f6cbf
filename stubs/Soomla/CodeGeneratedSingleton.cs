// Stand-in for the Soomla Traceback SDK's Soomla.Traceback.Singletons.CodeGeneratedSingleton: a MonoBehaviour that
// exists once per type, created on a new GameObject by code on first request.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Traceback.Singletons
{
    public abstract class CodeGeneratedSingleton : MonoBehaviour
    {
        static readonly Dictionary<Type, CodeGeneratedSingleton> instances = new Dictionary<Type, CodeGeneratedSingleton>();

        /// <summary>True keeps the singleton's GameObject across scene loads.</summary>
        protected abstract bool DontDestroySingleton { get; }

        /// <summary>Runs once, when this object has become the single instance of its type.</summary>
        protected virtual void InitAfterRegisteringAsSingleInstance() { }

        /// <summary>The single instance of T, created at once on a new GameObject when there is none.</summary>
        public static T GetSynchronousCodeGeneratedInstance<T>() where T : CodeGeneratedSingleton
        {
            CodeGeneratedSingleton instance;
            if (!instances.TryGetValue(typeof(T), out instance) || instance == null)
            {
                instance = new GameObject(typeof(T).Name).AddComponent<T>();
                instance.RegisterAsSingleInstance();
            }
            return (T)instance;
        }

        protected virtual void Awake()
        {
            RegisterAsSingleInstance();
        }

        /// <summary>A second object of the same type destroys itself.</summary>
        void RegisterAsSingleInstance()
        {
            CodeGeneratedSingleton current;
            if (instances.TryGetValue(GetType(), out current) && current != null)
            {
                if (current != this)
                {
                    Destroy(gameObject);
                }
                return;
            }
            instances[GetType()] = this;
            if (DontDestroySingleton)
            {
                DontDestroyOnLoad(gameObject);
            }
            InitAfterRegisteringAsSingleInstance();
        }
    }
}
