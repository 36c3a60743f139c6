/*
 * Gives a derived type one lazily created shared instance. On first access, the Singleton getter
 * builds it by reflection. It prefers a non-public parameterless constructor declared on TDerived
 * itself and otherwise uses a public parameterless one.
 */
using System;
using System.Reflection;

namespace SolnoLix.Core.Pattern
{
    public abstract class SingletonBase<TDerived>
    {
        private static TDerived _singleton = default(TDerived);
        protected static TDerived Singleton
        {
            get
            {
                // When Construct finds no constructor it returns default, so the field stays null
                // and the next access tries again.
                if (_singleton == null)
                    _singleton = Construct();

                return _singleton;
            }
        }

        protected SingletonBase() { }

        private static TDerived Construct()
        {
            // Reflectively locate non-public parameterless constructor; 
            // uses DeclaredOnly to avoid picking up an inherited constructor.
            var type = typeof(TDerived);
            var ctor = type.GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly, null,
                Type.EmptyTypes, null);

            // Reflectively locate public non-parameterized constructor.
            if (ctor == null)
                ctor = type.GetConstructor(Type.EmptyTypes);

            // If neither constructor exists, this yields default(TDerived) instead of throwing.
            return ctor == null ? default(TDerived) : (TDerived)ctor.Invoke(null);
        }
    }
}
