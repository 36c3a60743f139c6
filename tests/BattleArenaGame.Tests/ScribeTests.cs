/*
 * Runs the Scribe script engine end to end: each test builds a VirtualMachine, registers commands,
 * packages or enums, runs a script chunk, and then checks the variables it left behind or the
 * files and output it produced. The shared helper RunToEnd loads a chunk as a ScriptThread, starts
 * it, and waits until it stops. Most tests read results back with GetLiteral. The error test does
 * not run the whole chunk. It parses the chunk and processes single statement nodes by hand, so it
 * can check the "chunk(line): " prefix of each exception.
 */
using System;
using System.IO;
using System.Threading;
using Scribe;
using Xunit;

namespace BattleArenaGame.Tests
{
    public class ScribeTests
    {
        /// <summary>
        /// Script target whose Say method becomes the "say" command once its tagged methods are
        /// registered. Each call appends text as many times as the count asks, and a count of zero
        /// or less appends nothing, so Said grows across calls within one test.
        /// </summary>
        public sealed class Recorder
        {
            public string Said = string.Empty;

            [ScriptCommand("say")]
            public void Say(string text, int times)
            {
                for (int i = 0; i < times; i++)
                    Said += text;
            }
        }

        /// <summary>
        /// Loads the chunk, runs it, and then polls IsRunning with 1 ms sleeps for at most 5000
        /// rounds. This covers a Run that returns before the thread has finished, and the final
        /// assert fails the test if the script is still running.
        /// </summary>
        internal static void RunToEnd(VirtualMachine vm, string chunk)
        {
            ScriptThread thread = vm.LoadChunk(chunk);
            vm.Run(thread);
            for (int i = 0; thread.IsRunning && i < 5000; i++)
                Thread.Sleep(1);
            Assert.False(thread.IsRunning);
        }

        [Fact]
        public void L1_ScriptRunsLiteralsArithmeticLoopsAndTaggedCommands()
        {
            VirtualMachine vm = new VirtualMachine();
            Recorder recorder = new Recorder();
            Helper.RegisterTaggedMethods(recorder, vm);

            // Worked through: x is (2 + 3) * 4 = 20, and the loop runs for i = 0, 1, 2, so "ab" is
            // said twice on each of 3 passes ("ab" six times) before a single "!".
            RunToEnd(vm, "@name = \"ab\"\n@x = 2 + 3 * 4\n@i = 0\nwhile @i < 3\n\t@i += 1\n\tsay @name 2\nsay \"!\" 1");

            Assert.Equal(20f, vm.GetLiteral("x")); // operators apply left to right
            Assert.Equal(3f, vm.GetLiteral("i"));
            Assert.Equal("abababababab!", recorder.Said);
        }

        [Fact]
        public void ConditionalChainTakesOnlyTheMatchingBranchAndFunctionsTakeArguments()
        {
            VirtualMachine vm = new VirtualMachine();
            // With v = 5, the first test fails and the elseif holds, so r becomes "mid". The @no
            // && test is false, so both is false. An if body holding only a comment falls to its
            // else. The function call passes 4 and 5, so sum is 9.
            RunToEnd(vm,
                "@v = 5\n" +
                "if @v > 10\n\t@r = \"big\"\nelseif @v > 3\n\t@r = \"mid\"\nelse\n\t@r = \"small\"\n" +
                "@no = false\nif @no && @v < 10\n\t@both = true\nelse\n\t@both = false\n" +
                "if @v > 10\n\t// nothing yet\nelse\n\t@empty = \"else\"\n" +
                "if\n\t@bare = true\n" +
                "function add a b\n\t@sum = @a + @b\n" +
                "#add 4 @v\n" +
                "@after = true");

            Assert.Equal("mid", vm.GetLiteral("r"));
            Assert.Equal(false, vm.GetLiteral("both")); // the bare @no before && counts
            Assert.Equal("else", vm.GetLiteral("empty"));
            Assert.Equal(true, vm.GetLiteral("bare")); // an if with nothing to test holds, as an else
            Parser.Parse("#add\n@alias\nwhile\n\tyield\ngoto"); // keywords alone on their lines parse
            Assert.Equal(9f, vm.GetLiteral("sum"));
            Assert.Null(vm.GetLiteral("a")); // arguments stay local to the call
            Assert.Equal(true, vm.GetLiteral("after"));
        }

        [Fact]
        public void PackagesArrayTypeRandomAndConsoleWork()
        {
            VirtualMachine vm = new VirtualMachine();
            Scribe.Packages.Array.Register(vm);
            Scribe.Packages.Type.Register(vm);
            Scribe.Packages.Random.Register(vm);
            Scribe.Packages.Console.Register(vm);
            // Registers the enum so scripts can refer to its members as @DataType.Number.
            Helper.RegisterEnum(vm, typeof(DataType));

            StringWriter output = new StringWriter();
            TextWriter original = Console.Out;
            // Console output is swapped for a StringWriter so that the Console package's WriteLine
            // can be checked, and it is put back in finally even if the script fails.
            Console.SetOut(output);
            try
            {
                RunToEnd(vm,
                    "Array.Create \"list\" 2 true 7 8\n" +
                    "Array.AddValue @list 9\n" +
                    "Array.Count \"n\" @list\n" +
                    "Array.GetValue \"second\" @list 1\n" +
                    "Type.Convert \"num\" \"42\" @DataType.Number\n" +
                    "Type.VariableIsType \"isNum\" @num @DataType.Number\n" +
                    "Random.SetSeed 7\n" +
                    "Random.NextInRange \"roll\" 0 1000\n" +
                    "Console.WriteLine \"n=\" @n");
            }
            finally
            {
                Console.SetOut(original);
            }

            // The count comes back as an int (3) while the stored elements come back as floats.
            // Index 1 is the second element, 8, so GetValue is zero-based.
            Assert.Equal(3, vm.GetLiteral("n"));
            Assert.Equal(8f, vm.GetLiteral("second"));
            Assert.Equal(42f, vm.GetLiteral("num"));
            Assert.Equal(true, vm.GetLiteral("isNum"));
            // The roll must match a System.Random seeded with 7, so the package's SetSeed and
            // NextInRange give the same value as that class.
            Assert.Equal(new System.Random(7).Next(0, 1000), vm.GetLiteral("roll"));
            Assert.Equal("n=3" + Environment.NewLine, output.ToString());
        }

        [Fact]
        public void FilePackagesIOAndBIOWriteAndReadBack()
        {
            // A fresh directory named by a GUID keeps runs apart, and it is deleted with all its
            // contents in finally.
            string directory = Path.Combine(Path.GetTempPath(), "scribe-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            try
            {
                VirtualMachine vm = new VirtualMachine();
                Scribe.Packages.IO.Register(directory, vm);
                Scribe.Packages.BIO.Register(directory, vm);

                // The binary file is written and closed, then reopened and read in the same order
                // it was written, so number gets 1.5 and word gets "text".
                RunToEnd(vm,
                    "IO.OpenFile \"log.txt\"\n" +
                    "IO.WriteLineToFile \"log.txt\" \"hello\"\n" +
                    "IO.CloseFile \"log.txt\"\n" +
                    "IO.CheckForFile \"hasLog\" \"log.txt\"\n" +
                    "BIO.OpenFile \"data.bin\" \"Create\"\n" +
                    "BIO.WriteToFile \"data.bin\" 1.5\n" +
                    "BIO.WriteToFile \"data.bin\" \"text\"\n" +
                    "BIO.CloseFile \"data.bin\"\n" +
                    "BIO.OpenFile \"data.bin\" \"Open\"\n" +
                    "BIO.ReadFromFile \"data.bin\" \"number\"\n" +
                    "BIO.ReadFromFile \"data.bin\" \"word\"\n" +
                    "BIO.CloseFile \"data.bin\"");

                Assert.Equal(true, vm.GetLiteral("hasLog"));
                Assert.Equal("hello" + Environment.NewLine, File.ReadAllText(Path.Combine(directory, "log.txt")));
                Assert.Equal(1.5f, vm.GetLiteral("number"));
                Assert.Equal("text", vm.GetLiteral("word"));
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }

        [Fact]
        public void ErrorsRaiseScribeExceptionsWithChunkAndLine()
        {
            VirtualMachine vm = new VirtualMachine();
            Helper.RegisterTaggedMethods(new Recorder(), vm);
            // "test" is the chunk name that appears in each error message as "test(line): ".
            ExpressionTree tree = Parser.Parse("@a = \"x\"\nnosuch 1\n@b = @a - \"y\"\nsay \"x\"", "test");

            ExpressionTreeNode node = tree.Root.Children[0].Children[0];
            UnrecognizedCommandException unknown = Assert.Throws<UnrecognizedCommandException>(() => node.Expression.Process(vm, null));
            Assert.Equal("nosuch", unknown.CommandName);
            Assert.StartsWith("test(2): ", unknown.Message);

            tree.Root.Children[0].Expression.Process(vm, null);
            node = node.Children[0];
            Assert.StartsWith("test(3): ", Assert.Throws<InvalidArithmeticOperatorException>(() => node.Expression.Process(vm, null)).Message);

            node = node.Children[0];
            Assert.StartsWith("test(4): ", Assert.Throws<ArgumentException>(() => node.Expression.Process(vm, null)).Message);
        }
    }
}
