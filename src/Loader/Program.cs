/*
 * Runs a line-based shell over the telephony configuration services. Main loads the settings and
 * creates the server objects through Start, then echoes each non-blank input line and prints what
 * Run returns. Run splits the line, picks a command and collects all output, including any
 * exception text, in one StringBuilder, so a failing command never ends the loop. The exec command
 * builds an action's parameter object, fills it through Set by reflection over fields, properties,
 * lists, dictionaries and DataSet cells, and executes it. Dump prints results recursively, with a
 * depth cap and a set of visited objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Visualization.Config.Telephony;

namespace CALBEREL.Atlas.Loader
{
    /// <summary>
    /// The program's start: creates the server objects, signs in the built-in administrator and
    /// plays the admin client's part, one command a line from standard input.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Instance members of any visibility. Used to find constructors, to read and write fields
        /// and properties by name, and to pick the fields Dump prints.
        /// </summary>
        private const BindingFlags cMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// The manager names that ConfigVisTelephonyServices.GetObject knows.
        /// </summary>
        public static readonly string[] ManagerNames =
        {
            "ActionManager.CallCenter.Group", "ActionManager.CallCenter.Group.Container", "ActionManager.CallCenter.Music",
            "ActionManager.CallCenter.Music.Container", "ActionManager.Conferencing", "ActionManager.Satellite",
            "ActionManager.Satellite.Container", "ActionManager.Network", "ActionManager.TelConfig.CTI",
            "ActionManager.TelConfig.CTILog", "ActionManager.TelConfig.CTILogContainer", "ActionManager.FMCConfiguration",
            "ActionManager.MobileControlConfiguration", "ActionManager.TelConfig", "ActionManager.TelConfig.DialParam",
            "ActionManager.TelConfig.DialParamContainer", "ActionManager.TelConfig.PBX", "ActionManager.TelConfig.PBXContainer",
            "ActionManager.TelConfig.PBXContainerFixnet", "ActionManager.TelConfig.PBXContainerFreeSwitch",
            "ActionManager.TelConfig.PBXContainerMobile", "ActionManager.TelConfig.PBXLine", "ActionManager.TelConfig.PBXLineContainer",
            "ActionManager.TelConfig.ActionManagerVirtualLine", "ActionManager.TSP", "MobileControlDevice.ActionManager",
            "MobileControlDeviceContainer.ActionManager"
        };

        /// <summary>
        /// Starts the server objects and runs the shell until end of input or quit.
        /// </summary>
        public static int Main(string[] a_args)
        {
            // The settings file is looked up next to the program's binaries, not in the working
            // directory.
            Start(Path.Combine(AppContext.BaseDirectory, "Atlas.settings.xml"));
            string l_line;
            // ReadLine gives null at end of input, which ends the shell like quit. Blank lines are
            // skipped without echo, so Run never gets an empty argument list from here.
            while ((l_line = Console.ReadLine()) != null)
            {
                if (l_line.Trim() == "quit")
                {
                    break;
                }
                if (l_line.Trim().Length > 0)
                {
                    // Each command is echoed with a leading > so its output can be matched to the
                    // input line.
                    Console.WriteLine("> " + l_line);
                    Console.Write(Run(l_line));
                }
            }
            // The exit code is 0 even when commands failed, because Run turns every error into
            // text.
            return 0;
        }

        /// <summary>
        /// Reads the settings, creates and registers the server objects and signs in the administrator.
        /// </summary>
        public static void Start(string a_settingsFile)
        {
            ATConfigFile.Load(a_settingsFile);
            ServerObjects.Create();
        }

        /// <summary>
        /// Runs one command line and gives back what it prints.
        /// </summary>
        public static string Run(string a_line)
        {
            // All command output and any error go into this buffer. Only the buffer is returned;
            // nothing is printed to the console here.
            var l_out = new StringBuilder();
            try
            {
                // The first word is the command; removing it puts the command's own arguments at
                // index 0. A missing required argument raises ArgumentOutOfRangeException, which
                // the catch below reports as error text.
                List<string> l_args = Split(a_line);
                string l_cmd = l_args[0];
                l_args.RemoveAt(0);
                switch (l_cmd)
                {
                    case "managers":
                        // Only names that GetObject resolves right now are printed, so
                        // unregistered names in ManagerNames are left out.
                        foreach (string l_name in ManagerNames.Where(n => ConfigVisTelephonyServices.GetObject(n) != null))
                        {
                            l_out.AppendLine(l_name);
                        }
                        break;
                    case "actions":
                        // Form: actions MANAGER [OBJECTID [OBJECTTYPE]]. Arg yields empty text for
                        // missing ones; the id and type are only used to ask each action for its
                        // info.
                        Actions(l_out, Manager(l_args[0]), Arg(l_args, 1), Arg(l_args, 2));
                        break;
                    case "param":
                        // Form: param MANAGER ACTION [CONTAINERID [OBJECTID]]. It prints the
                        // parameter object the action offers, without executing it. An unknown
                        // action id makes First throw InvalidOperationException.
                        Dump(l_out, "param", Manager(l_args[0]).Actions.First(a => a.ActionID == l_args[1]).GetParameter(Arg(l_args, 2), Arg(l_args, 3)), 0, new HashSet<object>());
                        break;
                    case "exec":
                        Exec(l_out, l_args);
                        break;
                    case "list":
                        Listing.List(l_out, l_args[0], Arg(l_args, 1));
                        break;
                    case "download":
                        // Takes exactly two arguments and prints the text ServerObjects.Download
                        // gives back.
                        l_out.AppendLine(ServerObjects.Download(l_args[0], l_args[1]));
                        break;
                    default:
                        l_out.AppendLine("unknown command: " + l_cmd);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Constructors and property getters called through reflection wrap what they throw
                // in TargetInvocationException. One level is unwrapped so the message shows the
                // real cause, and ToString adds the stack trace.
                l_out.AppendLine("error: " + (ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex).ToString());
            }
            return l_out.ToString();
        }

        /// <summary>
        /// Splits a command line at blanks; double quotes keep blanks in an argument, and "-" is an empty argument.
        /// </summary>
        public static List<string> Split(string a_line)
        {
            var l_args = new List<string>();
            var l_cur = new StringBuilder();
            bool l_quoted = false, l_any = false;
            // The appended blank lets the loop flush the last argument the same way as the others.
            // Example: exec M A "x y" - N=1 gives exec, M, A, x y, an empty string and N=1.
            foreach (char c in a_line + " ")
            {
                if (c == '"')
                {
                    // A quote toggles quoting but is not kept. It sets l_any so that "" alone
                    // still yields an empty argument, and quotes may sit inside a word: a"b c"
                    // gives ab c.
                    l_quoted = !l_quoted;
                    l_any = true;
                }
                else if (char.IsWhiteSpace(c) && !l_quoted)
                {
                    // Runs of whitespace produce no empty arguments, because l_any stays false
                    // between them. A lone - (quoted or not) becomes the empty string, which is
                    // the way to skip a positional argument.
                    if (l_any)
                    {
                        l_args.Add(l_cur.ToString() == "-" ? string.Empty : l_cur.ToString());
                    }
                    l_cur.Clear();
                    l_any = false;
                }
                else
                {
                    l_cur.Append(c);
                    l_any = true;
                }
            }
            return l_args;
        }

        private static string Arg(List<string> a_args, int a_index)
        {
            // Positional arguments end at the first one that contains = or starts with @. The
            // value at a_index is returned only if no argument up to and including it is such an
            // option; otherwise empty text. Example: for PBX Edit c1 Name=x, index 2 gives c1 and
            // index 3 gives empty text, not Name=x. An index past the end also gives empty text.
            return a_args.Take(a_index + 1).All(a => !a.Contains('=') && !a.StartsWith("@")) && a_index < a_args.Count ? a_args[a_index] : string.Empty;
        }

        private static ATVisualActionManager Manager(string a_name)
        {
            // Anything registered under the name that is not an ATVisualActionManager is rejected
            // like an unknown name.
            return ConfigVisTelephonyServices.GetObject(a_name) as ATVisualActionManager ?? throw new ArgumentException("unknown manager: " + a_name);
        }

        private static void Actions(StringBuilder a_out, ATVisualActionManager a_manager, string a_objectId, string a_objectType)
        {
            foreach (ATVisualAction l_action in a_manager.Actions)
            {
                // The type attribute is read from the action's runtime class; an action without it
                // prints (no type).
                var l_type = l_action.GetType().GetCustomAttribute<ATVisualActionTypeAttribute>();
                a_out.AppendLine($"{l_action.ActionID} | {l_action.DisplayName} | " + (l_type == null ? "(no type)" : $"{l_type.ActionType} {l_type.ActionAuthorizationLevel}{(l_type.IsContainerAction ? " container" : "")}"));
                try
                {
                    // Info is requested per action inside its own try, so an action that throws
                    // only adds a note and the remaining actions are still listed.
                    ATVisualActionInfo l_info = l_action.GetActionInfo(a_objectId, a_objectType, null);
                    // A null info prints no properties.
                    foreach (var l_prop in l_info?.Properties ?? new Dictionary<string, object>())
                    {
                        a_out.AppendLine($"    {l_prop.Key} = {l_prop.Value}");
                    }
                }
                catch (Exception ex)
                {
                    a_out.AppendLine($"    (no action info: {ex.GetType().Name}: {ex.Message})");
                }
            }
        }

        /// <summary>
        /// exec MANAGER ACTION [CONTAINERID [OBJECTID]] [@CLASS | @MANAGER:ACTION] [NAME=VALUE ...]
        /// </summary>
        private static void Exec(StringBuilder a_out, List<string> a_args)
        {
            ATVisualActionManager l_manager = Manager(a_args[0]);
            // Argument layout: 0 is the manager, 1 the action id, 2 and 3 the optional container
            // and object ids (empty when absent, given as -, or taken by an option), then options
            // in order.
            string l_actionId = a_args[1], l_containerId = Arg(a_args, 2), l_objectId = Arg(a_args, 3);
            ATVisualAction l_action = l_manager.Actions.FirstOrDefault(a => a.ActionID == l_actionId) ?? throw new ArgumentException("unknown action: " + l_actionId);
            object l_param = null;
            try
            {
                // An action without a parameter object may throw NotSupportedException here.
                // l_param then stays null until an option supplies one.
                l_param = l_action.GetParameter(l_containerId, l_objectId);
            }
            catch (NotSupportedException)
            {
            }
            // Options are applied left to right, so order matters. @CLASS, @MANAGER:ACTION and
            // Objects= each replace l_param, and NAME=VALUE pairs given before them are set on an
            // object that is then discarded.
            foreach (string l_arg in a_args.Skip(2).Where(a => a.StartsWith("@") || a.Contains('=')))
            {
                if (l_arg.StartsWith("@"))
                {
                    string[] l_from = l_arg.Substring(1).Split(':');
                    // With exactly one colon, another action's parameter object is taken for the
                    // same container and object ids. Otherwise the text before the first colon is
                    // a class name, and that class is instantiated.
                    l_param = l_from.Length == 2 ? Manager(l_from[0]).Actions.First(a => a.ActionID == l_from[1]).GetParameter(l_containerId, l_objectId) : Create(FindType(l_from[0]));
                    continue;
                }
                int l_eq = l_arg.IndexOf('=');
                // Only the first = splits, so a value may itself contain =: Filter=a=b gives name
                // Filter and value a=b.
                string l_name = l_arg.Substring(0, l_eq), l_value = l_arg.Substring(l_eq + 1);
                if (l_name == "Objects")
                {
                    // Objects=id1,id2 makes a multi-select of those ids the parameter, instead of
                    // setting a member.
                    l_param = MultiSelect(l_value);
                    continue;
                }
                Set(l_param ?? throw new InvalidOperationException("the action has no parameter object; name one with @CLASS"), l_name, l_value);
            }
            // A parameter that is not an IATVisualParamObject is passed as null.
            IATVisualActionResult l_result = l_manager.ExecuteAction(l_containerId, l_objectId, null, l_actionId, l_param as IATVisualParamObject);
            a_out.AppendLine("result: " + (l_result == null ? "(null)" : l_result.Result.ToString()));
            if (l_result != null)
            {
                // The result's Param is dumped from depth 0 with a fresh visited set.
                Dump(a_out, "object", l_result.Param, 0, new HashSet<object>());
            }
        }

        private static ATVisualParamObjectMultiSelect MultiSelect(string a_ids)
        {
            var l_multi = new ATVisualParamObjectMultiSelect();
            // Empty entries are dropped and ids are trimmed, so a,,b gives two ids.
            foreach (string l_id in a_ids.Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                l_multi.Add(l_id.Trim());
            }
            return l_multi;
        }

        private static Type FindType(string a_name)
        {
            // Only types of this program's assembly are searched, by simple or full name. When two
            // types share a simple name, the first one GetTypes returns wins.
            return typeof(Program).Assembly.GetTypes().FirstOrDefault(t => t.Name == a_name || t.FullName == a_name) ?? throw new ArgumentException("unknown class: " + a_name);
        }

        private static object Create(Type a_type)
        {
            // The constructor with the fewest parameters is chosen, private ones included.
            // Value-type parameters get their default zero value and reference parameters get
            // null. A type with no instance constructor, such as an interface, makes First throw.
            ConstructorInfo l_ctor = a_type.GetConstructors(cMembers).OrderBy(c => c.GetParameters().Length).First();
            return l_ctor.Invoke(l_ctor.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray());
        }

        /// <summary>
        /// Sets NAME on an object: dotted for nested objects, list items by index (the count adds one),
        /// dictionary entries by key (a GUID key of an empty untyped dictionary is an ATGuid),
        /// NAME/TABLE/ROW/COLUMN for a DataSet cell; a value @CLASS is a new object of that class.
        /// </summary>
        public static void Set(object a_target, string a_name, string a_value)
        {
            // Example: the name Data/Lines/2/Number splits into member Data, table Lines, row 2
            // and column Number. Config.Line.Name walks Config and Line, then sets Name.
            string[] l_cell = a_name.Split('/');
            string[] l_path = l_cell[0].Split('.');
            object l_owner = a_target;
            // Every path part but the last is walked. A null intermediate member is built with
            // Create and written back, so nested objects that do not exist yet are filled in. A
            // missing dictionary key reads as null and so gets a new entry.
            for (int i = 0; i < l_path.Length - 1; i++)
            {
                object l_next = Member(l_owner, l_path[i], out Type l_nextType);
                if (l_next == null)
                {
                    l_next = Create(l_nextType);
                    SetMember(l_owner, l_path[i], l_next);
                }
                l_owner = l_next;
            }
            // The last member is read even for plain values, to learn its type for Convert. For a
            // list, an index equal to the count appends an element here first.
            object l_current = Member(l_owner, l_path[^1], out Type l_type);
            if (l_cell.Length == 4)
            {
                // Tables and columns are looked up by name first, then as a number. If the text is
                // neither, int.Parse throws FormatException.
                DataTable l_table = ((DataSet)l_current).Tables.Contains(l_cell[1]) ? ((DataSet)l_current).Tables[l_cell[1]] : ((DataSet)l_current).Tables[int.Parse(l_cell[1])];
                int l_row = int.Parse(l_cell[2]);
                // A row index equal to the row count appends a new row, so rows are filled one
                // past the end in turn. The count includes deleted rows, matching the indexes
                // DumpTable prints.
                if (l_row == l_table.Rows.Count)
                {
                    l_table.Rows.Add(l_table.NewRow());
                }
                DataColumn l_column = l_table.Columns.Contains(l_cell[3]) ? l_table.Columns[l_cell[3]] : l_table.Columns[int.Parse(l_cell[3])];
                // An empty value sets a non-string cell to DBNull; a string cell gets the empty
                // string.
                l_table.Rows[l_row][l_column] = a_value.Length == 0 && l_column.DataType != typeof(string) ? DBNull.Value : Convert(a_value, l_column.DataType);
                return;
            }
            // A value starting with @ becomes a new object of that class, except for string
            // members, which keep the text as it is.
            SetMember(l_owner, l_path[^1], a_value.StartsWith("@") && l_type != typeof(string) ? Create(FindType(a_value.Substring(1))) : Convert(a_value, l_type));
        }

        private static object Member(object a_owner, string a_name, out Type a_type)
        {
            // List items are addressed by number. The element type comes from the array's element
            // type or the first generic argument, else object.
            if (a_owner is IList l_list && int.TryParse(a_name, out int l_index))
            {
                a_type = a_owner.GetType().IsArray ? a_owner.GetType().GetElementType() : a_owner.GetType().GetGenericArguments().FirstOrDefault() ?? typeof(object);
                // An index equal to the count appends a new element (an empty string for string
                // lists); this lets Set grow a list one item at a time. Add on a fixed-size array
                // throws NotSupportedException.
                if (l_index == l_list.Count)
                {
                    l_list.Add(a_type == typeof(string) ? string.Empty : Create(a_type));
                }
                return l_list[l_index];
            }
            if (a_owner is IDictionary l_dict)
            {
                // The value type is the last generic argument, else the type of the first non-null
                // value, else object. The indexer through IDictionary gives null for a missing key
                // instead of throwing.
                a_type = a_owner.GetType().GetGenericArguments().LastOrDefault() ?? l_dict.Values.Cast<object>().FirstOrDefault(v => v != null)?.GetType() ?? typeof(object);
                return l_dict[Key(l_dict, a_name)];
            }
            // Members are searched from the runtime type up through its base types, field before
            // property at each level. Private members of base classes are therefore reachable, and
            // a derived member hides a base one of the same name.
            for (Type t = a_owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo l_field = t.GetField(a_name, cMembers | BindingFlags.DeclaredOnly);
                if (l_field != null)
                {
                    a_type = l_field.FieldType;
                    return l_field.GetValue(a_owner);
                }
                PropertyInfo l_prop = t.GetProperty(a_name, cMembers | BindingFlags.DeclaredOnly);
                if (l_prop != null)
                {
                    a_type = l_prop.PropertyType;
                    return l_prop.GetValue(a_owner);
                }
            }
            throw new ArgumentException($"{a_owner.GetType().Name} has no member {a_name}");
        }

        private static object Key(IDictionary a_dict, string a_key)
        {
            Type[] l_args = a_dict.GetType().GetGenericArguments();
            object l_any = a_dict.Keys.Cast<object>().FirstOrDefault();
            // A dictionary with two generic arguments gets the key converted to its key type. In
            // an untyped dictionary, an existing key whose text matches is reused. An empty
            // untyped dictionary gets an ATGuid key when the text is a valid GUID, else the
            // string. A non-empty one converts the text to the type of its first key.
            return l_args.Length == 2 ? Convert(a_key, l_args[0]) : a_dict.Keys.Cast<object>().FirstOrDefault(k => k.ToString() == a_key) ?? (l_any == null ? (ATGuid.IsValidGuid(a_key) ? new ATGuid(a_key) : a_key) : Convert(a_key, l_any.GetType()));
        }

        private static void SetMember(object a_owner, string a_name, object a_value)
        {
            // The index must already exist. Set reads the member through Member first, which
            // appends when the index equals the count.
            if (a_owner is IList l_list && int.TryParse(a_name, out int l_index))
            {
                l_list[l_index] = a_value;
                return;
            }
            if (a_owner is IDictionary l_dict)
            {
                l_dict[Key(l_dict, a_name)] = a_value;
                return;
            }
            // If no level has a field or property of that name, nothing is written. Set never
            // reaches this case, because Member throws first.
            for (Type t = a_owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo l_field = t.GetField(a_name, cMembers | BindingFlags.DeclaredOnly);
                if (l_field != null)
                {
                    l_field.SetValue(a_owner, a_value);
                    return;
                }
                PropertyInfo l_prop = t.GetProperty(a_name, cMembers | BindingFlags.DeclaredOnly);
                if (l_prop != null)
                {
                    if (l_prop.CanWrite)
                    {
                        l_prop.SetValue(a_owner, a_value);
                    }
                    else
                    {
                        // A property without a setter is written through its backing field named
                        // <Name>k__BackingField on that level. A getter-only property with no such
                        // field gives a NullReferenceException, which Run reports.
                        t.GetField($"<{a_name}>k__BackingField", cMembers).SetValue(a_owner, a_value);
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Converts a command-line value to a member's type.
        /// </summary>
        public static object Convert(string a_value, Type a_type)
        {
            // For nullable members, empty text means null and anything else converts to the
            // underlying type.
            Type l_type = Nullable.GetUnderlyingType(a_type);
            if (l_type != null)
            {
                return a_value.Length == 0 ? null : Convert(a_value, l_type);
            }
            if (a_type == typeof(string) || a_type == typeof(object))
            {
                return a_value;
            }
            if (a_type.IsEnum)
            {
                // Enum names match case-insensitively. Enum.Parse also accepts numbers and
                // comma-separated flag names.
                return Enum.Parse(a_type, a_value, true);
            }
            if (a_type == typeof(ATGuid))
            {
                // Empty text gives the empty ATGuid, and below the empty Guid, instead of a parse
                // error.
                return a_value.Length == 0 ? ATGuid.Empty : new ATGuid(a_value);
            }
            if (a_type == typeof(Guid))
            {
                return a_value.Length == 0 ? Guid.Empty : Guid.Parse(a_value);
            }
            if (a_type == typeof(byte[]))
            {
                // Text naming an existing file loads that file's bytes; any other text is taken as
                // its UTF-8 bytes.
                return File.Exists(a_value) ? File.ReadAllBytes(a_value) : Encoding.UTF8.GetBytes(a_value);
            }
            // Everything else goes through ChangeType with the invariant culture, so numbers use a
            // dot as the decimal separator. Empty text for a number throws FormatException.
            return System.Convert.ChangeType(a_value, a_type, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Prints an object: each member as name = value, DataSets as rows, collections as items.
        /// </summary>
        public static void Dump(StringBuilder a_out, string a_name, object a_value, int a_depth, HashSet<object> a_seen)
        {
            string l_indent = new string(' ', a_depth * 2);
            // Printed as one line of text: null, strings and other simple types, plus anything
            // deeper than five levels, where the walk stops and ToString is used. This check runs
            // before the visited check, so repeated strings and simple values print every time.
            if (a_value == null || a_value is string || a_value is DBNull || a_value.GetType().IsPrimitive || a_value.GetType().IsEnum
                || a_value is decimal || a_value is DateTime || a_value is TimeSpan || a_value is Guid || a_value is ATGuid || a_value is byte[]
                || a_value is System.Net.IPAddress || a_value is Version || a_depth > 5)
            {
                a_out.AppendLine($"{l_indent}{a_name} = {Text(a_value)}");
                return;
            }
            // A reference object seen anywhere earlier in the same dump, not only among its
            // ancestors, prints (see above). This stops cycles; structs are not tracked.
            if (a_value.GetType().IsClass && !a_seen.Add(a_value))
            {
                a_out.AppendLine($"{l_indent}{a_name} = (see above)");
                return;
            }
            if (a_value is DataSet l_set)
            {
                a_out.AppendLine($"{l_indent}{a_name}: DataSet");
                foreach (DataTable l_table in l_set.Tables)
                {
                    // Tables are printed one level deeper than the DataSet header. A lone
                    // DataTable prints at the current depth with no name line.
                    DumpTable(a_out, l_table, a_depth + 1);
                }
                return;
            }
            if (a_value is DataTable l_dt)
            {
                DumpTable(a_out, l_dt, a_depth);
                return;
            }
            if (a_value is IDictionary l_dict)
            {
                a_out.AppendLine($"{l_indent}{a_name}: {l_dict.Count} entries");
                foreach (DictionaryEntry e in l_dict)
                {
                    Dump(a_out, "[" + Text(e.Key) + "]", e.Value, a_depth + 1, a_seen);
                }
                return;
            }
            // Param objects that are also enumerable are printed member by member instead of as
            // items.
            if (a_value is IEnumerable l_items && !(a_value is IATVisualParamObject))
            {
                // The items are copied to a list first, so their count can be printed before them.
                var l_list = l_items.Cast<object>().ToList();
                a_out.AppendLine($"{l_indent}{a_name}: {l_list.Count} items");
                for (int i = 0; i < l_list.Count; i++)
                {
                    Dump(a_out, $"[{i}]", l_list[i], a_depth + 1, a_seen);
                }
                return;
            }
            a_out.AppendLine($"{l_indent}{a_name}: {a_value.GetType().Name}");
            foreach (MemberInfo l_member in Printed(a_value.GetType()))
            {
                object l_val;
                try
                {
                    // A getter that throws prints the exception type name in parentheses,
                    // unwrapped from TargetInvocationException, and the dump continues.
                    l_val = l_member is FieldInfo f ? f.GetValue(a_value) : ((PropertyInfo)l_member).GetValue(a_value);
                }
                catch (Exception ex)
                {
                    l_val = "(" + (ex.InnerException ?? ex).GetType().Name + ")";
                }
                Dump(a_out, l_member.Name, l_val, a_depth + 1, a_seen);
            }
        }

        private static IEnumerable<MemberInfo> Printed(Type a_type)
        {
            var l_names = new HashSet<string>();
            // Walks from the type up to, but not including, object and ATVisualParamObject, so
            // members declared on those two are never printed.
            for (Type t = a_type; t != null && t != typeof(object) && t != typeof(ATVisualParamObject); t = t.BaseType)
            {
                // Fields are taken when public, or when named m_ and declared in a type of this
                // program's assembly. Properties are taken when public, instance and without index
                // parameters.
                foreach (MemberInfo m in t.GetFields(cMembers | BindingFlags.DeclaredOnly).Where(f => f.IsPublic || (f.Name.StartsWith("m_") && t.Assembly == typeof(Program).Assembly))
                    .Concat<MemberInfo>(t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly).Where(p => p.GetIndexParameters().Length == 0)))
                {
                    // The first member of a name wins, so a derived member hides a base one of the
                    // same name.
                    if (l_names.Add(m.Name))
                    {
                        yield return m;
                    }
                }
            }
        }

        private static void DumpTable(StringBuilder a_out, DataTable a_table, int a_depth)
        {
            string l_indent = new string(' ', a_depth * 2);
            a_out.AppendLine($"{l_indent}table {a_table.TableName}: {a_table.Rows.Count} rows; columns {string.Join(", ", a_table.Columns.Cast<DataColumn>().Select(c => c.ColumnName))}");
            for (int i = 0; i < a_table.Rows.Count; i++)
            {
                DataRow l_row = a_table.Rows[i];
                // Values of a deleted row cannot be read through the indexer without throwing, so
                // such rows print (deleted). They keep their index, so it matches Set's row
                // numbers.
                string l_cells = l_row.RowState == DataRowState.Deleted ? "(deleted)" : string.Join(" | ", a_table.Columns.Cast<DataColumn>().Select(c => $"{c.ColumnName}={Text(l_row[c])}"));
                a_out.AppendLine($"{l_indent}  [{i}] {l_cells}");
            }
        }

        private static string Text(object a_value)
        {
            switch (a_value)
            {
                case null:
                    return "(null)";
                case DBNull _:
                    return "(null)";
                case byte[] b:
                    return $"({b.Length} bytes)";
                case DateTime d:
                    // Dates print to the second, without fraction or kind.
                    return d.ToString("yyyy-MM-dd HH:mm:ss");
                default:
                    // Other values use invariant-culture text, so numbers print the same on any
                    // machine.
                    return System.Convert.ToString(a_value, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }
}
