/*
 * Connects scripts and host code to a VirtualMachine. It reads a whole stream as text and passes
 * it to Parser.Parse. It stores each member of an enum as a literal. It also registers each public
 * method that carries a ScriptCommandAttribute as a command under the attribute's name.
 */
using System;
using System.IO;
using System.Reflection;
namespace Scribe
{
    public static class Helper
    {
        public static ExpressionTree ImportFromTextStream(Stream stream, string chunkName = "chunk")
        {
            // Disposing the reader also closes the caller's stream, so the stream cannot be used
            // after this call.
            using (StreamReader reader = new StreamReader(stream))
                return Parser.Parse(reader.ReadToEnd(), chunkName);
        }

        public static void RegisterEnum(VirtualMachine virtualMachine, Type enumType)
        {
            foreach (object value in Enum.GetValues(enumType))
            {
                string valueName = Enum.GetName(enumType, value);
                // Each literal is named "TypeName.MemberName", so member Red of an enum Color is
                // stored as "Color.Red" and holds the boxed enum value.
                virtualMachine.SetLiteral(string.Format("{0}.{1}", enumType.Name, valueName), value);
            }
        }

        public static void RegisterTaggedMethods(object package, VirtualMachine virtualMachine)
        {
            // GetMethods returns only public methods, inherited ones included; attributes are read
            // with inherit set to false.
            MethodInfo[] methodInfos = package.GetType().GetMethods();
            for (int i = 0; i < methodInfos.Length; i++)
            {
                MethodInfo methodInfo = methodInfos[i];
                object[] items = methodInfo.GetCustomAttributes(typeof(ScriptCommandAttribute), false);
                if (items.Length > 0)
                {
                    // If a method carries several ScriptCommand attributes, only the last one is
                    // used. RegisterCommand throws on a name that is invalid or already taken.
                    ScriptCommandAttribute attribute = (ScriptCommandAttribute)items[items.Length - 1];
                    virtualMachine.RegisterCommand(attribute.Name, package, methodInfo);
                }
            }
        }
    }
}
