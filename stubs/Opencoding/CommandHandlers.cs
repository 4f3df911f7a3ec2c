// Stand-in for Opencoding's debug console (can't be had here): RegisterCommandHandlers finds an object's
// [CommandHandler] methods (parameterless instance methods, private ones and base classes' included) by reflection.
// There is no on-screen console; CommandHandlers.Names lists the commands and Run(name) runs one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Opencoding.CommandHandlerSystem
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandHandlerAttribute : Attribute
    {
        public string Description { get; set; }
    }

    public static class CommandHandlers
    {
        private sealed class Handler
        {
            public string Name, Description;
            public object Target;
            public MethodInfo Method;
        }

        private static readonly List<Handler> handlers = new List<Handler>();

        static CommandHandlers()
        {
            StandIn.Engine.Resetting += () => handlers.Clear();
        }

        /// <summary>Registered command names (method names), in registration order.</summary>
        public static IReadOnlyList<string> Names => handlers.Select(h => h.Name).Distinct().ToList();

        public static void RegisterCommandHandlers(object target)
        {
            if (target == null || handlers.Any(h => ReferenceEquals(h.Target, target))) return;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var type = target.GetType(); type != null; type = type.BaseType)
                foreach (var method in type.GetMethods(flags))
                {
                    var attribute = method.GetCustomAttribute<CommandHandlerAttribute>();
                    if (attribute == null || method.GetParameters().Length != 0) continue;
                    handlers.Add(new Handler { Name = method.Name, Description = attribute.Description, Target = target, Method = method });
                }
        }

        public static void UnregisterCommandHandlers(object target)
        {
            handlers.RemoveAll(h => ReferenceEquals(h.Target, target));
        }

        /// <summary>The description of a registered command (case-insensitive), or null.</summary>
        public static string GetDescription(string name) => Find(name)?.Description;

        /// <summary>Runs the last registered command of that name (case-insensitive); false when there is none.</summary>
        public static bool Run(string name)
        {
            var handler = Find(name);
            if (handler == null) return false;
            try
            {
                handler.Method.Invoke(handler.Target, null);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            return true;
        }

        private static Handler Find(string name) =>
            handlers.LastOrDefault(h => string.Equals(h.Name, name, StringComparison.OrdinalIgnoreCase));
    }
}
