// The host's part: loads a plug-in as the framework does, connects its instrument and calls the
// methods named on the command line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;

static class Program
{
    const string Usage = "usage: example PLUGIN.dll [--offline] ADDRESS [METHOD [ARG...] [+ METHOD [ARG...]]...]";

    static int Main(string[] args)
    {
        // A first word of "viewer" or "connections" selects the other modes, which get the
        // remaining arguments without that word.
        if (args.Length > 0 && args[0] == "viewer")
            return ViewerMode.Run(args.Skip(1).ToArray());
        if (args.Length > 0 && args[0] == "connections")
            return Connections.Run(args.Skip(1).ToArray());
        List<string> rest = args.ToList();
        // Remove takes out the first "--offline" wherever it stands and tells whether it was
        // there, so the flag can go anywhere in the command line.
        bool offline = rest.Remove("--offline");
        if (rest.Count < 2)
        {
            Console.Error.WriteLine(Usage);
            return 2;
        }
        IVFComponentClass instance = CreatePlugin(rest[0]);
        if (instance == null)
            return 2;
        IVFInstrument instrument = instance as IVFInstrument;
        try
        {
            // Only for plug-ins that have the method; it runs before Connect, with the program's
            // folder as its argument.
            if (instance.GetType().GetMethod("LoadCustomBerReader") != null)
                Console.WriteLine("LoadCustomBerReader -> " + Format(Invoke(instance, "LoadCustomBerReader", new[] { AppDomain.CurrentDomain.BaseDirectory })));
            if (instrument != null)
            {
                // Set before Connect, so the instrument connects offline when "--offline" was
                // given.
                instrument.DoNotConnect = offline;
                // Connects with a 10-second timeout, queries identity, and performs no reset.
                instrument.Connect(rest[1], TimeSpan.FromSeconds(10), true, false);
                Console.WriteLine("Connected to " + instrument.Name + " at " + rest[1]);
            }
            // Calls run in command-line order; an exception ends the run before Disconnect and
            // gives exit code 1.
            foreach (List<string> call in SplitCalls(rest.Skip(2)))
                Console.WriteLine(call[0] + " -> " + Format(Invoke(instance, call[0], call.Skip(1).ToArray())));
            if (instrument != null)
                instrument.Disconnect();
            return 0;
        }
        catch (Exception e)
        {
            // Method.Invoke wraps the method's own exception, so the inner one is what gets
            // reported.
            if (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            Console.Error.WriteLine("Error: " + e.GetType().Name + ": " + e.Message);
            return 1;
        }
    }

    /// <summary>Loads the plug-in through its VFInstanceCreator, as the framework does; null (and said) when there is none.</summary>
    public static IVFComponentClass CreatePlugin(string file)
    {
        VFComponent creator;
        // Load returns false when the file has no instance creator.
        if (new VFComponentLoader().Load(file, out creator))
            return creator.CreateInstance();
        Console.Error.WriteLine("No plug-in in " + file);
        return null;
    }

    /// <summary>
    /// "+" separates calls and empty calls are dropped: "A 1 + + B" yields [A, 1] and [B].
    /// </summary>
    static IEnumerable<List<string>> SplitCalls(IEnumerable<string> words)
    {
        List<string> call = new List<string>();
        foreach (string word in words)
        {
            if (word == "+")
            {
                if (call.Count > 0)
                    yield return call;
                call = new List<string>();
            }
            else
                call.Add(word);
        }
        if (call.Count > 0)
            yield return call;
    }

    /// <summary>Calls the public method of that name whose parameters the arguments convert to.</summary>
    public static object Invoke(object target, string name, string[] args)
    {
        // Overloads with the right parameter count are tried in the order GetMethods returns them;
        // the first whose arguments all convert is invoked. Void methods report "done".
        foreach (MethodInfo method in target.GetType().GetMethods().Where(m => m.Name == name && m.GetParameters().Length == args.Length))
        {
            object[] values;
            if (TryConvert(method.GetParameters(), args, out values))
            {
                object result = method.Invoke(target, values);
                return method.ReturnType == typeof(void) ? "done" : result;
            }
        }
        // Also thrown when overloads of that arity exist but none of them accepted the text.
        throw new MissingMethodException(target.GetType().Name + " has no method " + name + " taking " + args.Length + " such argument(s)");
    }

    static bool TryConvert(ParameterInfo[] parameters, string[] args, out object[] values)
    {
        values = new object[args.Length];
        // A conversion failure only rules out this overload; the caught types are the ones Parse,
        // ChangeType and Enum.Parse throw for text that doesn't fit.
        try
        {
            for (int i = 0; i < args.Length; i++)
                values[i] = Convert(parameters[i].ParameterType, args[i]);
            return true;
        }
        catch (FormatException) { return false; }
        catch (ArgumentException) { return false; }
        catch (InvalidCastException) { return false; }
        catch (OverflowException) { return false; }
    }

    static object Convert(Type type, string text)
    {
        // A ref parameter, such as GetCounter's ref double, is converted as its element type; only
        // the return value is printed afterwards.
        if (type.IsByRef)
            type = type.GetElementType();
        // Enum names match without regard to case.
        if (type.IsEnum)
            return Enum.Parse(type, text, true);
        if (type == typeof(TimeSpan))
            return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
        if (type.IsArray)
        {
            // Comma-separated text becomes an array: "1,2,3" for int[] gives {1,2,3}, and empty
            // text gives an empty array instead of one empty element.
            string[] parts = text.Length == 0 ? new string[0] : text.Split(',');
            Array array = Array.CreateInstance(type.GetElementType(), parts.Length);
            for (int i = 0; i < parts.Length; i++)
                array.SetValue(Convert(type.GetElementType(), parts[i]), i);
            return array;
        }
        // Invariant culture, so "0.5" means one half on every locale.
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    public static string Format(object value)
    {
        if (value == null)
            return "null";
        // Strings are checked before IEnumerable so they aren't printed character by character.
        if (value is string)
            return (string)value;
        // Nested collections recurse: a double[] {1.5, 2} prints as "[1.5, 2]".
        if (value is IEnumerable)
            return "[" + string.Join(", ", ((IEnumerable)value).Cast<object>().Select(Format)) + "]";
        if (value is IFormattable)
            return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
        return value.ToString();
    }
}
