using System;
using System.Reflection;
using DevExpress.SolriNex.Core;

namespace VeldeTro {
  /// <summary>
  /// Makes the text commands that are classes of their own, for names no plug-in registered: a
  /// TextCommand class of a loaded assembly, not abstract, with a constructor that takes nothing,
  /// named after the command with "Command" or "TextCommand" after it.
  /// </summary>
  static class TextCommandFactory {
    static bool IsNamed(Type type, string name) {
      return String.Equals(type.Name, name + "Command", StringComparison.OrdinalIgnoreCase) ||
        String.Equals(type.Name, name + "TextCommand", StringComparison.OrdinalIgnoreCase);
    }

    static Type Find(string name) {
      foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
        if (assembly.IsDynamic)
          continue;
        Type[] types;
        try {
          types = assembly.GetTypes();
        } catch (ReflectionTypeLoadException e) {
          types = e.Types;
        }
        foreach (Type type in types)
          if (type != null && IsNamed(type, name) && type.IsSubclassOf(typeof(TextCommand)) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
            return type;
      }
      return null;
    }

    public static bool Contains(string name) {
      return Find(name) != null;
    }

    public static TextCommand CreateInstance(string name) {
      Type type = Find(name);
      return type == null ? null : (TextCommand)Activator.CreateInstance(type);
    }
  }
}
