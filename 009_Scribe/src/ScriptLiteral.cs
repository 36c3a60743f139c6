/*
 * A named handle onto one literal of a VirtualMachine. It stores no value of its own, so every
 * read or write of Value goes through the machine's literal table.
 */
namespace Scribe
{
    public sealed class ScriptLiteral
    {
        public VirtualMachine VirtualMachine { get; private set; }

        public string Name { get; private set; }

        public object Value
        {
            get { return this.VirtualMachine.GetLiteral(this.Name); }
            set { this.VirtualMachine.SetLiteral(this.Name, value); }
        }

        public ScriptLiteral(VirtualMachine virtualMachine, string name, object initialValue = null)
        {
            this.VirtualMachine = virtualMachine;
            this.Name = name;
            // A null initialValue leaves any existing literal of that name unchanged. Clear
            // instead assigns null, which SetLiteral treats as removal.
            if (initialValue != null)
                this.Value = initialValue;
        }

        public void Clear()
        {
            this.Value = null;
        }

        public override string ToString()
        {
            return string.Format("{0} = {1}", this.Name, this.Value == null ? "<null>" : this.Value.ToString());
        }
    }
}
