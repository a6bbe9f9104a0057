using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Threading;
using HarmonyLib;

namespace Evtalix.Tests.Helpers
{
    /// <summary>
    /// Mono's WindowsBase has a working Dispatcher, but DispatcherSynchronizationContext's
    /// constructors throw NotImplementedException, and System.Reactive's ObserveOnDispatcher()
    /// builds one. Install() patches, once per process, both constructors to remember the given
    /// Dispatcher (the current thread's for the parameterless one) and Post to BeginInvoke on it;
    /// it also gives the calling thread its Dispatcher, which ObserveOnDispatcher() looks up.
    /// Install before the first ObserveOnDispatcher() of the process: Mono inlines the throwing
    /// constructor into the caller once that is compiled, and a later patch does not reach it.
    /// </summary>
    public static class DispatcherPatch
    {
        private static readonly ConditionalWeakTable<DispatcherSynchronizationContext, Dispatcher> Dispatchers =
            new ConditionalWeakTable<DispatcherSynchronizationContext, Dispatcher>();
        private static readonly object Gate = new object();
        private static bool installed;

        public static void Install()
        {
            lock (Gate)
            {
                if (!installed)
                {
                    var harmony = new Harmony("Evtalix.Tests.DispatcherPatch");
                    var type = typeof(DispatcherSynchronizationContext);
                    harmony.Patch(type.GetConstructor(Type.EmptyTypes), new HarmonyMethod(typeof(DispatcherPatch), nameof(CreateOnCurrent)));
                    harmony.Patch(type.GetConstructor(new[] { typeof(Dispatcher) }), new HarmonyMethod(typeof(DispatcherPatch), nameof(Create)));
                    harmony.Patch(type.GetMethod(nameof(SynchronizationContext.Post)), new HarmonyMethod(typeof(DispatcherPatch), nameof(Post)));
                    installed = true;
                }
            }
            var unused = Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// Runs the current thread's Dispatcher until the condition holds; false when the timeout
        /// passes first.
        /// </summary>
        public static bool PumpUntil(Func<bool> condition, TimeSpan timeout)
        {
            var dispatcher = Dispatcher.CurrentDispatcher;
            var deadline = DateTime.UtcNow + timeout;
            while (!condition())
            {
                if (DateTime.UtcNow > deadline) return false;
                var frame = new DispatcherFrame();
                dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
                Dispatcher.PushFrame(frame);
                Thread.Sleep(10);
            }
            return true;
        }

        private static bool CreateOnCurrent(DispatcherSynchronizationContext __instance)
        {
            Dispatchers.Add(__instance, Dispatcher.CurrentDispatcher);
            return false;
        }

        private static bool Create(DispatcherSynchronizationContext __instance, Dispatcher __0)
        {
            Dispatchers.Add(__instance, __0);
            return false;
        }

        private static bool Post(DispatcherSynchronizationContext __instance, SendOrPostCallback __0, object __1)
        {
            Dispatchers.TryGetValue(__instance, out var dispatcher);
            dispatcher.BeginInvoke(DispatcherPriority.Normal, __0, __1);
            return false;
        }
    }
}
