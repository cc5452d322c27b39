// Stand-in for the in-game debug console (IngameDebugConsole): typed commands by name, their
// arguments converted to the parameter types. A later command of the same name replaces the earlier;
// RemoveCommand drops the commands bound to that method.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace IngameDebugConsole
{
    public static class DebugLogConsole
    {
        static readonly Dictionary<string, Delegate> commands = new Dictionary<string, Delegate>(StringComparer.OrdinalIgnoreCase);

        public static void AddCommand(string command, string description, Action method) => commands[command] = method;
        public static void AddCommand<T1>(string command, string description, Action<T1> method) => commands[command] = method;
        public static void AddCommand<FuncResult>(string command, string description, Func<FuncResult> method) => commands[command] = method;
        public static void RemoveCommand(Action method)
        {
            foreach (string command in commands.Where(c => c.Value.Equals(method)).Select(c => c.Key).ToList()) commands.Remove(command);
        }

        public static void ExecuteCommand(string command)
        {
            string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            if (!commands.TryGetValue(words[0], out Delegate method))
            {
                Debug.Log("Can't find command: " + words[0]);
                return;
            }
            ParameterInfo[] parameters = method.Method.GetParameters();
            object[] args;
            try
            {
                if (parameters.Length != words.Length - 1) throw new FormatException();
                args = parameters.Select((p, i) => Convert.ChangeType(words[i + 1], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
            }
            catch (FormatException)
            {
                Debug.Log($"{words[0]} takes {parameters.Length} argument(s): " + string.Join(" ", parameters.Select(p => p.ParameterType.Name)));
                return;
            }
            try { method.DynamicInvoke(args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }
}
