using System;

namespace Assets.Scripts.utility.Singleton
{
    /// <summary>
    /// One instance of T, created on first use; T's constructor may be private.
    /// </summary>
    public class TSingleton<T> where T : class
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = (T)Activator.CreateInstance(typeof(T), true);
                }
                return instance;
            }
        }
    }
}
