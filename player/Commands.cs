/*
 * Carries out text commands the way a player's taps and typing would, by finding live scene
 * objects through reflection. Execute splits a line into words and sends the rest to Call, Set,
 * Touch or Show, or returns a wait time. Call, Set and Show find their object through Target,
 * which parses Type[#n].member, resolves the type with FindType and picks the n-th object Unity
 * finds of it. Argument text goes through Convert to the parameter or widget type. Every failure
 * is thrown as an exception for the caller to print.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player
{
    // The player's typed commands, each standing for what a tap or typing does where a scene wires a button or field.
    public static class Commands
    {
        // Runs one command; gives the seconds to run frames before the next command, or -1 for quit.
        public static double Execute(string line, TextWriter output)
        {
            // Runs of spaces count as one separator, so "call  A.B   1" gives the words call, A.B
            // and 1.
            var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                // A blank line does nothing and asks for no wait, so the next command may run on
                // the next frame.
                return 0;
            }

            var rest = words.Skip(1).ToArray();
            switch (words[0])
            {
                case "call":
                    Call(rest);
                    return 0;
                case "set":
                    Set(rest);
                    return 0;
                case "touch":
                    // The path is joined again with single spaces, so a path may hold spaces, but
                    // double spaces in it become single.
                    Touch(string.Join(" ", rest));
                    return 0;
                case "show":
                    Show(rest[0], output);
                    return 0;
                case "wait":
                    // Parsed with the invariant culture, so "wait 1.5" means one and a half
                    // seconds whatever the machine's locale.
                    return double.Parse(rest[0], CultureInfo.InvariantCulture);
                case "quit":
                    return -1;
                default:
                    throw new ArgumentException("unknown command: " + words[0]);
            }
        }

        // call <Type>[#n].<Method> [args…], or call <Type>[#n].<field> to press the Button that field holds
        public static object Call(params string[] words)
        {
            var target = Target(words[0], out var member);
            var args = words.Skip(1).ToArray();
            // Takes the first public instance method of that name that accepts this many
            // arguments, with any further parameters optional: with one argument, Bar(int a, bool
            // b = false) matches but Bar(int a, int b) does not.
            var method = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == member && m.GetParameters().Length >= args.Length
                    && m.GetParameters().Skip(args.Length).All(p => p.IsOptional));
            // Only with no arguments and no matching method is the member read as a public field
            // holding a Button.
            if (method == null && args.Length == 0 && target.GetType().GetField(member)?.GetValue(target) is Button button)
            {
                // the button that field holds, pressed: its listeners run if it is active and interactable
                button.OnPointerClick(null);
                return null;
            }
            if (method == null)
            {
                throw new ArgumentException("no public method " + member + " with " + args.Length + " arguments on " + target.GetType().Name);
            }

            var parameters = method.GetParameters();
            // Each given argument is converted to its parameter's type, and each missing one takes
            // the parameter's default: "call Foo.Bar 3" calls Bar(3, false) for the signature
            // above.
            var values = parameters.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
            // An exception thrown inside the method comes out wrapped in a
            // TargetInvocationException, which is why the caller prints the inner exception's
            // message.
            return method.Invoke(target, values);
        }

        // set <Type>[#n].<field> <value>: types into the InputField (or sets the Toggle, Slider, Dropdown) that field holds.
        public static void Set(params string[] words)
        {
            var target = Target(words[0], out var member);
            var value = string.Join(" ", words.Skip(1));
            // Unlike Call, this also finds non-public fields, so a private serialized widget
            // reference can be set.
            var field = target.GetType().GetField(member, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (field == null)
            {
                throw new ArgumentException("no field " + member + " on " + target.GetType().Name);
            }

            switch (field.GetValue(target))
            {
                case InputField input:
                    // The text is set between activating and deactivating the field, as a player's
                    // focus and leaving would frame an edit.
                    input.ActivateInputField();
                    input.text = value;
                    input.DeactivateInputField();
                    break;
                case Toggle toggle:
                    // Only "1" or "true" in any case turns the toggle on; any other value turns it
                    // off.
                    toggle.isOn = (bool)Convert(value, typeof(bool));
                    break;
                case Slider slider:
                    slider.value = float.Parse(value, CultureInfo.InvariantCulture);
                    break;
                case Dropdown dropdown:
                    // The value is the option's index, not its caption.
                    dropdown.value = int.Parse(value, CultureInfo.InvariantCulture);
                    break;
                default:
                    throw new ArgumentException(member + " holds no input widget");
            }
        }

        // touch <object path>: taps the 3-D town or map at that object.
        public static void Touch(string path)
        {
            var target = PlayerLoop.FindByPath(path);
            if (target == null)
            {
                throw new ArgumentException("no object at " + path);
            }
            Input.Tap(target);
        }

        // show <Type>[#n]: the texts that object shows, with their paths.
        public static void Show(string name, TextWriter output)
        {
            // The appended dot makes Target split off an empty member, so a full type name with
            // dots stays whole: "Scenes.Foo#1" becomes "Scenes.Foo#1." and names the second Foo.
            var target = Target(name + ".", out _);
            // Passing false skips texts on inactive objects, so only what is on screen is listed.
            foreach (var text in target.GetComponentsInChildren<Text>(false))
            {
                output.WriteLine("show: " + Path(text.transform, target.transform) + ": " + text.text);
            }
        }

        private static Component Target(string spec, out string member)
        {
            // The last dot separates the member, so the type part may be a namespace-qualified
            // name.
            var dot = spec.LastIndexOf('.');
            member = spec.Substring(dot + 1);
            var typeName = spec.Substring(0, dot);
            var index = 0;
            // Without "#n" the first object found is used: "Panel#2.Close" picks the third Panel,
            // "Panel.Close" the first.
            var hash = typeName.IndexOf('#');
            if (hash >= 0)
            {
                index = int.Parse(typeName.Substring(hash + 1), CultureInfo.InvariantCulture);
                typeName = typeName.Substring(0, hash);
            }

            var type = FindType(typeName);
            var objects = Object.FindObjectsOfType(type);
            // An index at or past the count fails and reports how many objects were found.
            if (index >= objects.Length)
            {
                throw new ArgumentException("no active " + typeName + " #" + index + " (" + objects.Length + " active)");
            }
            return (Component)objects[index];
        }

        private static Type FindType(string name)
        {
            // Every loaded assembly is searched, and only Component types qualify, since the
            // result must be found in the scene.
            var types = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => a.GetTypes())
                .Where(t => typeof(Component).IsAssignableFrom(t) && (t.Name == name || t.FullName == name))
                .ToList();
            // Both zero and several matches fail: two classes named Foo in different namespaces
            // make "Foo" ambiguous until one is named in full.
            if (types.Count != 1)
            {
                throw new ArgumentException(types.Count == 0 ? "no type " + name : name + " is ambiguous: give its full name");
            }
            return types[0];
        }

        private static object Convert(string value, Type type)
        {
            if (type == typeof(string))
            {
                return value;
            }
            if (type == typeof(bool))
            {
                return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
            }
            if (type.IsEnum)
            {
                // Enum names match in any case, so "north" and "North" give the same value.
                return Enum.Parse(type, value, true);
            }
            // Other types are parsed in the invariant culture: "2.5" becomes 2.5 as a double, but
            // as an int it throws a FormatException.
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private static string Path(Transform transform, Transform root)
        {
            var names = new List<string>();
            // Walks up the parents and stops before the root, so the path is relative to the
            // object Show was asked about.
            for (var t = transform; t != null && t != root; t = t.parent)
            {
                names.Insert(0, t.name);
            }
            // A text on the root itself gives no names and is labelled with the root's name;
            // otherwise a text at Panel/Header/Title under Panel gives "Header/Title".
            return names.Count == 0 ? root.name : string.Join("/", names);
        }
    }
}
