/*
 * Gives tests throwaway folders under the temp directory, can point an environment variable at
 * one, reads files from them with a missing file read as an empty string, and reaches non-public
 * instance fields and methods through reflection.
 */
using System;
using System.IO;
using System.Reflection;

static class Helpers
{
    /// <summary>
    /// Only instance members of any visibility are found, so static fields or methods cannot be
    /// reached this way.
    /// </summary>
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

    /// <summary>
    /// A fresh folder for a host stand-in, named to it by the environment variable.
    /// </summary>
    public static string NewHome(string variable)
    {
        string home = NewFolder();
        Environment.SetEnvironmentVariable(variable, home);
        return home;
    }

    public static string NewFolder()
    {
        return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "tests-" + Guid.NewGuid().ToString("N"))).FullName;
    }

    public static T Field<T>(object target, string name)
    {
        // If no such field exists, GetField returns null and GetValue then throws
        // NullReferenceException.
        return (T)target.GetType().GetField(name, Members).GetValue(target);
    }

    public static object Call(object target, string name, params object[] args)
    {
        return target.GetType().GetMethod(name, Members).Invoke(target, args);
    }

    public static string Read(string home, string file)
    {
        string path = Path.Combine(home, file);
        return File.Exists(path) ? File.ReadAllText(path) : "";
    }
}
