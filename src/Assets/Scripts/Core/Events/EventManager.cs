/*
 * Keeps event handlers keyed first by EventType and then by each handler's runtime delegate type,
 * and calls them when an event is sent. Registering appends to the list for that pair, and
 * unregistering removes one matching entry. Each SendEvent overload looks up the list for the
 * Action type built from its own type arguments and invokes a copy of it in registration order.
 * The one instance comes from TSingleton.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.utility.Singleton;

namespace Core.Events
{
    /// <summary>
    /// Handlers are kept by event and delegate type. A send reaches only the handlers whose
    /// delegate type is exactly Action with the send's type arguments.
    /// </summary>
    public class EventManager : TSingleton<EventManager>
    {
        private Dictionary<EventType, Dictionary<Type, List<Delegate>>> handlerMap = new Dictionary<EventType, Dictionary<Type, List<Delegate>>>();

        private EventManager()
        {
        }

        public void RegisterEventHandler<T>(EventType eventType, T handler) where T : Delegate
        {
            if (handler == null)
            {
                return;
            }
            Dictionary<Type, List<Delegate>> typeMap;
            if (!handlerMap.TryGetValue(eventType, out typeMap))
            {
                typeMap = new Dictionary<Type, List<Delegate>>();
                handlerMap[eventType] = typeMap;
            }
            List<Delegate> list;
            // The key is handler.GetType(), not T, so an Action passed as T = Delegate is still
            // filed under Action.
            if (!typeMap.TryGetValue(handler.GetType(), out list))
            {
                list = new List<Delegate>();
                typeMap[handler.GetType()] = list;
            }
            // Duplicates are not checked. Registering the same handler twice makes each send call
            // it twice, and one unregister removes only one copy.
            list.Add(handler);
        }

        public void UnRegisterEventHandler<T>(EventType eventType, T handler) where T : Delegate
        {
            if (handler == null)
            {
                return;
            }
            Dictionary<Type, List<Delegate>> typeMap;
            List<Delegate> list;
            if (handlerMap.TryGetValue(eventType, out typeMap) && typeMap.TryGetValue(handler.GetType(), out list))
            {
                // Remove uses delegate equality: a method group for the same instance method
                // compares equal, so passing this.OnX again removes it. A new lambda does not
                // match the old one.
                list.Remove(handler);
            }
        }

        public void SendEvent(EventType eventType)
        {
            foreach (Delegate handler in GetHandlers(eventType, typeof(Action)))
            {
                ((Action)handler)();
            }
        }

        public void SendEvent<T1>(EventType eventType, T1 arg1)
        {
            foreach (Delegate handler in GetHandlers(eventType, typeof(Action<T1>)))
            {
                ((Action<T1>)handler)(arg1);
            }
        }

        public void SendEvent<T1, T2>(EventType eventType, T1 arg1, T2 arg2)
        {
            foreach (Delegate handler in GetHandlers(eventType, typeof(Action<T1, T2>)))
            {
                ((Action<T1, T2>)handler)(arg1, arg2);
            }
        }

        public void SendEvent<T1, T2, T3>(EventType eventType, T1 arg1, T2 arg2, T3 arg3)
        {
            foreach (Delegate handler in GetHandlers(eventType, typeof(Action<T1, T2, T3>)))
            {
                ((Action<T1, T2, T3>)handler)(arg1, arg2, arg3);
            }
        }

        // A copy, so handlers may register or unregister while the send runs.
        private Delegate[] GetHandlers(EventType eventType, Type delegateType)
        {
            Dictionary<Type, List<Delegate>> typeMap;
            List<Delegate> list;
            if (handlerMap.TryGetValue(eventType, out typeMap) && typeMap.TryGetValue(delegateType, out list))
            {
                return list.ToArray();
            }
            // An event with no handlers of that exact signature calls nothing.
            return new Delegate[0];
        }
    }
}
