/*
 * Builds a compiled Scribe script in memory by parsing source text and serializing its expression
 * tree in the layout ScriptReader reads. The script is written as an .xnb to a temporary folder
 * and loaded through a ContentManager that has no graphics device. The loaded Script then runs on
 * a fresh VirtualMachine, which is polled until its thread stops before its variables are checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Scribe;
using Xunit;

namespace BattleArenaGame.Tests
{
    public class ScribeMonoGameTests
    {
        // The layout ScriptReader reads: a node once in full, every later reference to it as a Link node
        // (own unused id, Values[0] = the target id).
        private static void WriteNode(BinaryWriter writer, ExpressionTreeNode node, HashSet<long> written, ref long nextLinkId)
        {
            // HashSet.Add returns false for an id already written, which makes this occurrence a
            // link.
            bool isLink = !written.Add(node.Id);
            Expression expression = isLink
                ? new Expression(ExpressionType.Link, string.Empty, new[] { new ExpressionValue(DataType.Number, node.Id.ToString()) }, DebugState.Blank)
                : node.Expression;

            // Link ids count down from -1 (−1, −2, …), so each link gets its own id; nextLinkId is
            // passed by ref so the count carries across the whole recursion.
            writer.Write(isLink ? nextLinkId-- : node.Id);
            writer.Write((int)expression.ExpressionType);
            // Null keywords and parsed values become empty strings, since
            // BinaryWriter.Write(string) throws on null.
            writer.Write(expression.Keyword ?? string.Empty);
            writer.Write(expression.Values.Length);
            foreach (ExpressionValue value in expression.Values)
            {
                writer.Write((int)value.DataType);
                writer.Write(value.ParsedValue ?? string.Empty);
            }

            // A link carries no children, so a node reached again is written only once and
            // recursion through it stops there.
            ExpressionTreeNode[] children = isLink || node.Children == null ? new ExpressionTreeNode[0] : node.Children;
            writer.Write(children.Length);
            foreach (ExpressionTreeNode child in children)
                WriteNode(writer, child, written, ref nextLinkId);
        }

        private static byte[] CompileToXnb(string name, string text)
        {
            MemoryStream body = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(body);
            writer.Write((byte)1); // type reader count (7-bit encoded)
            writer.Write("Scribe.Content.ScriptReader, Scribe.MonoGame");
            writer.Write(0);       // reader version
            writer.Write((byte)0); // shared resources
            writer.Write((byte)1); // object of type reader #1
            writer.Write(name);
            long nextLinkId = -1;
            WriteNode(writer, Parser.Parse(text, name).Root, new HashSet<long>(), ref nextLinkId);
            writer.Flush();

            return XnbFile.Wrap(body);
        }

        [Fact]
        public void L2_ContentManagerLoadsACompiledScriptThatRuns()
        {
            string directory = Path.Combine(Path.GetTempPath(), "scribe-content-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            try
            {
                string text =
                    "@i = 0\n" +
                    "while @i < 3\n\t@i += 1\n" +
                    "if @i == 3\n\t@r = \"three\"\nelse\n\t@r = \"other\"\n" +
                    "function twice a\n\t@t = @a * 2\n" +
                    "#twice @i";
                File.WriteAllBytes(Path.Combine(directory, "loop.xnb"), CompileToXnb("loop", text));

                GameServiceContainer services = new GameServiceContainer();
                services.AddService(typeof(IGraphicsDeviceService), new NoGraphicsDeviceService());
                ContentManager content = new ContentManager(services, directory);
                Script script = content.Load<Script>("loop");

                Assert.Equal("loop", script.Name);
                VirtualMachine vm = new VirtualMachine();
                ScriptThread thread = script.Process(vm);
                // Process returns a thread that may still be running, so this waits through up to
                // about 5000 one-millisecond sleeps.
                for (int i = 0; thread.IsRunning && i < 5000; i++)
                    System.Threading.Thread.Sleep(1);

                Assert.False(thread.IsRunning);
                // The loop stops at 3, so the if takes the "three" branch, and #twice called with
                // @i = 3 gives 6.
                Assert.Equal(3f, vm.GetLiteral("i"));
                Assert.Equal("three", vm.GetLiteral("r"));
                Assert.Equal(6f, vm.GetLiteral("t"));
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }
    }
}
