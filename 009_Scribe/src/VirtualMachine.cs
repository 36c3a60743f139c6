/*
 * Holds a script environment: named literals, named commands and the threads it has started. A
 * child machine copies its parent's literal and command entries once, at construction. Scripts are
 * parsed by Parser, wrapped in a ScriptThread and started by Run. CallMethod looks up a command,
 * converts its arguments with ExpressionValue.DefaultCast and calls it. Dispose stops every thread
 * started through Run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
namespace Scribe
{
    /// <summary>
    /// The primary virtual machine present in LinearScript.  Runs the loaded script chunk as well as registers new functions.
    /// </summary>
    public sealed class VirtualMachine : IDisposable
    {
        public PrintFunction PrintFunction { get; set; }
        public ImportFunction ImportFunction { get; set; }

        public object this[string literalName]
        {
            get { return this.GetLiteral(literalName); }
            set { this.SetLiteral(literalName, value); }
        }

        private Dictionary<string, object> literals = null;
        private List<ScriptThread> threads = null;
        private Dictionary<string, Command> commands = null;
        private static ImportFunction importFunction;

        public VirtualMachine() : this(null) { }

        public VirtualMachine(VirtualMachine parent)
        {
            this.literals = new Dictionary<string, object>();
            this.commands = new Dictionary<string, Command>();
            this.threads = new List<ScriptThread>();
            if (parent != null)
            {
                // These are separate dictionaries, so entries added to or removed from the parent
                // later are not seen by the child, and the reverse holds too.
                foreach (KeyValuePair<string, object> pair in parent.literals)
                    this.literals.Add(pair.Key, pair.Value);
                foreach (KeyValuePair<string, Command> pair in parent.commands)
                    this.commands.Add(pair.Key, pair.Value);
            }
            // The default import reads the file as text and uses the file name without its
            // directory as the chunk name, so "scripts/main.ls" becomes "main.ls". LoadFile goes
            // through this property, so replacing it changes how files are loaded.
            this.ImportFunction = (filePath) =>
            {
                using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    StreamReader reader = new StreamReader(stream);
                    return Parser.Parse(reader.ReadToEnd(), Path.GetFileName(filePath));
                }
            };
        }

        internal void CallMethod(string name, ExpressionValue[] values, DebugState debugState, Dictionary<string, object> localLiterals)
        {
            Command command = this.GetCommand(name);
            // An unknown name throws UnrecognizedCommandException carrying the script position
            // from debugState.
            if (command == null) throw new UnrecognizedCommandException(name, debugState);
            command.Call(ExpressionValue.DefaultCast(this, values, localLiterals), debugState);
        }

        public void SetLiteral(string literalName, object newValue)
        {
            // Assigning null removes the entry, so no literal holds null. GetLiteral returns null
            // both for names never set and for names removed this way.
            if (newValue == null) this.literals.Remove(literalName);
            else this.literals[literalName] = newValue;
        }

        public object GetLiteral(string name)
        {
            object value = null;
            if (this.literals.TryGetValue(name, out value))
                return value;
            return null;
        }

        public void RegisterCommand(string name, Command command)
        {
            // The name is checked for valid characters first and for duplicates second. An
            // existing command is never replaced.
            if (!Validator.ValidateCommandName(name))
                throw new ArgumentException(string.Format("{0} is not a valid command name; only letters, numbers, and underscores are valid.", name), "name");
            if (this.GetCommand(name) != null)
                throw new ArgumentException(string.Format("A command or alias is already registered for the name {0}.", name), "name");
            this.commands.Add(name, command);
        }

        public Command RegisterCommand(string name, object instance, MethodInfo methodInfo)
        {
            Command command = new Command(methodInfo, instance);
            this.RegisterCommand(name, command);
            return command;
        }

        public Command RegisterCommand(string name, object instance, string methodName)
        {
            // GetMethod looks the method up by name alone and throws AmbiguousMatchException if
            // the type has overloads with that name.
            return this.RegisterCommand(name, instance, instance.GetType().GetMethod(methodName));
        }

        public Command GetCommand(string name)
        {
            Command command = null;
            if (!this.commands.TryGetValue(name, out command))
                return null;
            return command;
        }

        public void Run(ScriptThread thread)
        {
            // The thread is recorded before it starts, so Dispose can stop it.
            this.threads.Add(thread);
            thread.Start(this);
        }

        public void RunChunk(string chunk)
        {
            this.Run(this.LoadChunk(chunk));
        }

        public void RunFile(string filePath)
        {
            this.Run(this.LoadFile(filePath));
        }

        public ScriptThread LoadChunk(string chunk)
        {
            // Chunks loaded from a string are always named "chunk" in debug messages. Files are
            // named by ImportFunction.
            return new ScriptThread(Parser.Parse(chunk, "chunk"));
        }

        public ScriptThread LoadFile(string filePath)
        {
            return new ScriptThread(this.ImportFunction(filePath));
        }

        public void Dispose()
        {
            // Dispose leaves the thread list null, so the machine cannot run threads afterwards.
            foreach (ScriptThread thread in threads) thread.Stop();
            threads.Clear();
            threads = null;
        }
    }
}
