// Stand-in for Caliburn.Micro's static IoC: the service locator the bootstrapper plugs its container into.
using System;

namespace Caliburn.Micro
{
    public static class IoC
    {
        /// <summary>
        /// Set by the bootstrapper: gives the instance of the requested type.
        /// </summary>
        public static Func<Type, object> GetInstance = type =>
        {
            throw new InvalidOperationException("IoC is not initialized.");
        };

        public static T Get<T>()
        {
            return (T)GetInstance(typeof(T));
        }
    }
}
