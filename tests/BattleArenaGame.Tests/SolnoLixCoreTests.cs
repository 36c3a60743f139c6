/*
 * Exercises the SolnoLix core library: string encryption and its wire form, timed and pausable
 * tasks run by a TaskManager, angle and direction math, binary object storage and cloning, file
 * versions, XML conversion of drawing types, identity managers, command-line parsing, delay
 * timers, random extensions, HTML reports and the Debugging guard helpers. The small nested
 * classes give tests a serializable payload, a task that counts its update and kill callbacks, and
 * a report with fixed content. Each test builds its own objects, so no state carries between
 * tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SolnoLix.Core;
using SolnoLix.Core.Extensions;
using SolnoLix.Core.Math;
using SolnoLix.Core.Pattern;
using SolnoLix.Core.Security;
using SolnoLix.Core.Storage;
using SolnoLix.Core.Utilities;
using SolnoLix.Core.Utilities.Reporting;
using Xunit;

namespace BattleArenaGame.Tests
{
    public class SolnoLixCoreTests
    {
        /// <summary>
        /// Serializable payload holding a reference-type list, so that the round trip and the clone
        /// check can show the list is rebuilt rather than shared.
        /// </summary>
        [Serializable]
        public sealed class SaveData
        {
            public string Name;
            public List<int> Scores = new List<int>();
        }

        /// <summary>
        /// Counts OnUpdate and OnKill calls so that tests can see which callbacks the manager makes
        /// while the task is paused or killed.
        /// </summary>
        private sealed class CountingTask : TaskBase
        {
            public int Updates, Kills;
            protected override void OnUpdate(float delta) { Updates++; }
            protected override void OnKill() { Kills++; }
        }

        /// <summary>
        /// Report with a fixed title and a single body line, so the generated document's wrapper
        /// can be matched exactly.
        /// </summary>
        private sealed class ScoreReport : HtmlReportGeneratorBase
        {
            public override string ReportTitle { get { return "Scores"; } }
            protected override void WriteContent(System.Text.StringBuilder stringBuilder) { stringBuilder.AppendLine("<body>Ari 7</body>"); }
        }

        [Fact]
        public void L3_EncryptedStringSurvivesTheWireAndTasksRunOnTime()
        {
            EncryptedString password = new EncryptedString(AlgorithmType.Encrypted, "hunter2 ü");
            byte[] bytes = password.GetBytes("tRlSd");
            Assert.DoesNotContain("hunter2", System.Text.Encoding.UTF8.GetString(bytes));
            // Reading the bytes back rebuilds the value, including the non-ASCII character, so the
            // round trip keeps UTF-8 text intact.
            EncryptedString received = EncryptedString.FromBinary(new BinaryReader(new MemoryStream(bytes)));
            Assert.Equal("hunter2 ü", received.Data);

            TaskManager tasks = new TaskManager();
            List<string> calls = new List<string>();
            // The one-second task has not fired after 0.6 s. By 1.8 s it has fired exactly once
            // and left the manager, so the count drops to zero.
            tasks.Add(new MethodTask(1f, () => calls.Add("done")));
            tasks.Update(0.6f);
            Assert.Empty(calls);
            tasks.Update(0.6f);
            tasks.Update(0.6f);
            Assert.Equal(new[] { "done" }, calls);
            Assert.Equal(0, tasks.Count);
        }

        [Fact]
        public void AnglesReduceToDirectionsInScreenCoordinates()
        {
            // Y grows downward here, so (0, -1) points North and (1, 1) points SouthEast. (1, 0.1)
            // is only slightly off the x axis, so it still reduces to East.
            Assert.Equal(Direction.North, new Angle(new Tuple<float, float>(0f, -1f)).ToDirection());
            Assert.Equal(Direction.East, new Angle(new Tuple<float, float>(1f, 0.1f)).ToDirection());
            Assert.Equal(Direction.SouthEast, new Angle(new Tuple<float, float>(1f, 1f)).ToDirection());
            Assert.Equal(Direction.NorthWest, new Angle(new Tuple<float, float>(-1f, -1f)).ToDirection());

            // Facing East, with a range that wraps around zero: just above East is inside it, West is not.
            Assert.True(new Angle(350).IsInRange(new Angle(-22), new Angle(22)));
            // 370 degrees wraps to 10, which lies inside -22 to 22 just as 350 (that is, -10)
            // does, while 180 lies outside.
            Assert.True(new Angle(370).IsInRange(new Angle(-22), new Angle(22)));
            Assert.False(new Angle(180).IsInRange(new Angle(-22), new Angle(22)));
        }

        [Fact]
        public void TasksSkipUpdatesWhilePausedAndDieOnce()
        {
            TaskManager tasks = new TaskManager();
            CountingTask task = new CountingTask();
            tasks.Add(task);

            // While paused, the manager's update skips OnUpdate. After unpausing, the next update
            // counts once.
            task.Pause();
            tasks.Update(1f);
            Assert.Equal(0, task.Updates);
            task.Unpause();
            tasks.Update(1f);
            Assert.Equal(1, task.Updates);

            // A second Kill does not call OnKill again. The following update removes the task
            // without calling OnUpdate, so Updates stays at 1.
            task.Kill();
            task.Kill();
            tasks.Update(1f);
            Assert.Equal(1, task.Kills);
            Assert.Equal(1, task.Updates);
            Assert.Equal(0, tasks.Count);

            // A method task killed early (a notification dismissed by hand) never calls its method.
            bool called = false;
            MethodTask early = new MethodTask(1f, () => called = true);
            tasks.Add(early);
            early.Kill();
            tasks.Update(5f);
            Assert.False(called);
        }

        [Fact]
        public void BinaryFormatterWritesAndClonesObjectsOnThisRuntime()
        {
            SaveData data = new SaveData { Name = "Ari" };
            data.Scores.Add(7);

            MemoryStream stream = new MemoryStream();
            // A mixed collection round-trips in order, with the user class and a boxed int coming
            // back as their own types.
            new BinaryWriter(stream).WriteObjectCollection(new object[] { data, 42 });
            stream.Position = 0;
            object[] read = new BinaryReader(stream).ReadObjects();
            Assert.Equal("Ari", ((SaveData)read[0]).Name);
            Assert.Equal(42, read[1]);

            // A stream names the types to build: one of the runtime's that is no plain value is not built.
            stream = new MemoryStream();
            new BinaryWriter(stream).WriteObject(new Exception("saved"));
            stream.Position = 0;
            Assert.Throws<System.Runtime.Serialization.SerializationException>(() => new BinaryReader(stream).ReadObject());

            // Adding to the clone's list leaves the original's list as [7], so Clone copies the
            // list and does not share it.
            SaveData clone = data.Clone();
            clone.Scores.Add(8);
            Assert.NotSame(data, clone);
            Assert.Equal(new[] { 7 }, data.Scores);
        }

        [Fact]
        public void EncryptedStringsUseAFreshKeyPerValueAndKeepTheirSalt()
        {
            EncryptedString first = new EncryptedString(AlgorithmType.Encrypted, "same");
            EncryptedString second = new EncryptedString(AlgorithmType.Encrypted, "same");
            // Each value gets its own 48-byte salt, and two encryptions of the same text get
            // different salts. Passing a salt to the constructor keeps it unchanged.
            Assert.Equal(48, first.Salt.Length);
            Assert.NotEqual(Convert.ToBase64String(first.Salt), Convert.ToBase64String(second.Salt));

            EncryptedString reused = new EncryptedString(AlgorithmType.Encrypted, "other", first.Salt);
            Assert.Equal("other", reused.Data);
            Assert.Equal(Convert.ToBase64String(first.Salt), Convert.ToBase64String(reused.Salt));

            // The same text under the same salt is encrypted differently each time, and still reads back.
            EncryptedString again = new EncryptedString(AlgorithmType.Encrypted, "same", first.Salt);
            // Equal text under an equal salt still gives different bytes, yet Data decrypts back
            // to the original text.
            Assert.NotEqual(first.GetBytes("d"), again.GetBytes("d"));
            Assert.Equal("same", again.Data);
        }

        [Fact]
        public void FileVersionsParseAndCompareAndXmlValuesRoundTrip()
        {
            // Spaces around each part are dropped, so " 1 . 10" prints as "1.10".
            FileVersion loaded = new FileVersion(" 1 . 10");
            Assert.Equal("1.10", loaded.ToString());
            Assert.True(loaded == new FileVersion(1, 10));
            // Parts compare as whole numbers, so 1.10 is greater than 1.9 because 10 > 9. A
            // version with a single part, "3", equals 3.0.
            Assert.True(loaded > new FileVersion("1.9") && loaded < new FileVersion("2.0"));
            Assert.True(loaded >= new FileVersion(1, 10) && !(loaded <= new FileVersion(0, 99)));
            Assert.Equal(new FileVersion(3, 0), new FileVersion("3"));
            Assert.True(FileVersion.Empty < loaded);

            System.Drawing.Rectangle bounds = new System.Drawing.Rectangle(4, 5, 60, 70);
            Assert.Equal(bounds, XmlHelper.ElementToRectangle(XmlHelper.RectangleToElement("Bounds", bounds)));
            // Besides its own round-trip form, a rectangle can be read from edges: Right 64 = 4 +
            // 60 and Bottom 75 = 5 + 70.
            Assert.Equal(bounds, XmlHelper.ElementToRectangle(System.Xml.Linq.XElement.Parse("<Bounds Left=\"4\" Top=\"5\" Right=\"64\" Bottom=\"75\" />")));
            Assert.Equal(new System.Drawing.Point(-3, 8), XmlHelper.ElementToPoint(XmlHelper.PointToElement("At", new System.Drawing.Point(-3, 8))));
            Assert.Equal(new System.Drawing.Size(16, 32), XmlHelper.ElementToSize(XmlHelper.SizeToElement("Tile", new System.Drawing.Size(16, 32))));
            System.Drawing.Color tint = System.Drawing.Color.FromArgb(128, 10, 20, 30);
            Assert.Equal(tint, XmlHelper.ElementToColor(XmlHelper.ColorToElement("Tint", tint)));
            // With no A attribute, alpha defaults to 255.
            Assert.Equal(System.Drawing.Color.FromArgb(255, 1, 2, 3), XmlHelper.ElementToColor(System.Xml.Linq.XElement.Parse("<Tint R=\"1\" G=\"2\" B=\"3\" />")));
            Assert.Equal(Angle.QuarterCircle.Radians, XmlHelper.ElementToAngle(XmlHelper.AngleToElement("Facing", Angle.QuarterCircle)).Radians, 5);
            // The Units attribute lets an angle be read in degrees.
            Assert.Equal(180, XmlHelper.ElementToAngle(System.Xml.Linq.XElement.Parse("<Facing Units=\"degrees\">180</Facing>")).Degrees);
            Assert.Equal(Direction.West, XmlHelper.ElementToEnum<Direction>(new System.Xml.Linq.XElement("Facing", "West")));
            // A null element yields the given default, 7.
            Assert.Equal(7, XmlHelper.ElementToInt(null, 7));
        }

        [Fact]
        public void IdentityManagersCountOnAndCommandLinesParseSwitches()
        {
            // Ids start at 10 and rise by 5 each call. The long manager starts at 1, and each new
            // Guid is non-empty and differs from the last.
            IntIdentityManager ints = new IntIdentityManager(10, 5);
            Assert.Equal(new[] { 10, 15, 20 }, new[] { ints.GetNewId(), ints.GetNewId(), ints.GetNewId() });
            LongIdentityManager longs = new LongIdentityManager();
            Assert.Equal(1L, longs.GetNewId());
            Assert.Equal(2L, longs.GetNewId());
            GuidIdentityManager guids = new GuidIdentityManager();
            Guid first = guids.GetNewId();
            Assert.NotEqual(Guid.Empty, first);
            Assert.NotEqual(first, guids.GetNewId());

            CommandLine line = new CommandLine(new[] { "-Port:14242", "/host:127.0.0.1:80", "game.exe", "-windowed", "-sound:false", "-level:x" });
            Assert.Equal(5, line.ArgumentCount);
            // Key lookup ignores case: "-Port" is found as "port" and "/host" as "HOST".
            Assert.Equal(14242, line.GetNumber("port", 0));
            Assert.Equal("127.0.0.1:80", line.GetString("HOST"));
            Assert.True(line.ContainsKey("windowed"));
            // A switch without a value is present and reads as the empty string.
            Assert.Equal(string.Empty, line.GetString("windowed"));
            Assert.False(line.GetBoolean("sound", true));
            Assert.True(line.GetBoolean("windowed", true));
            // A value that is not a number, such as "x", falls back to the default 3. A key that
            // is absent falls back to its default as well.
            Assert.Equal(3, line.GetNumber("level", 3));
            Assert.Equal("none", line.GetString("game.exe", "none"));
        }

        [Fact]
        public void DelayTimersFireEachDelayAndRandomValuesStayInRange()
        {
            // Traced with a delay of 0.25: after 0.1 there is 0.15 left; after 0.2 it has still
            // not fired; at 0.3 it fires and the elapsed time resets to 0, so the extra 0.05 is
            // not carried over. A following 0.2 does not reach 0.25.
            DelayTimer timer = new DelayTimer(0.25f);
            Assert.False(timer.Update(0.1f));
            Assert.Equal(0.15f, timer.TimeRemaining, 4);
            Assert.False(timer.Update(0.1f));
            Assert.True(timer.Update(0.1f));
            Assert.Equal(0f, timer.TimeElapsed);
            Assert.False(timer.Update(0.2f));
            // Setting Delay restarts the count: remaining becomes the full 1 s, not 1 minus the
            // 0.2 already elapsed.
            timer.Delay = 1f;
            Assert.Equal(1f, timer.TimeRemaining);

            // A fixed seed makes the 300 draws repeat identically from run to run.
            Random random = new Random(5);
            string[] names = { "a", "b", "c" };
            HashSet<object> picked = new HashSet<object>();
            HashSet<int> rolls = new HashSet<int>();
            for (int i = 0; i < 300; ++i)
            {
                // The sums span 2 through 12, all 11 values, as with two six-sided dice.
                rolls.Add(random.NextDie(2, 6));
                Assert.InRange(random.NextFloat(-2f, 3f), -2f, 3f);
                Assert.InRange(random.NextAngle(new Angle(10), new Angle(20)).Degrees, 10, 20);
                Assert.InRange(random.NextAngle().Radians, 0f, Angle.MaxAngle.Radians);
                // Offsets of -10 to 10 around 90 give roughly 80 to 100, and the check allows a
                // degree of slack below.
                Assert.InRange(random.NextAngle(new Angle(90), new Angle(-10), new Angle(10)).Degrees, 79, 100);
                picked.Add(random.NextNode(names));
            }
            Assert.Equal(3, picked.Count);
            Assert.Equal(11, rolls.Count);
            Assert.Equal(2, rolls.Min());
            Assert.Equal(12, rolls.Max());
        }

        [Fact]
        public void HtmlReportsWrapTheTitleStyleAndContent()
        {
            // The report is disposable, so a using block disposes it when the block ends.
            using (ScoreReport report = new ScoreReport())
            {
                string html = report.GenerateHtmlDocument();
                Assert.Equal("html", report.OutputFormat);
                Assert.StartsWith("<!DOCTYPE HTML>", html);
                Assert.Contains("<head>" + Environment.NewLine + "<title>Scores</title>", html);
                // After the head, the document holds a style block that sets a body font-family,
                // then the subclass content, then the closing html tag.
                Assert.Matches("<style>\\s*body[^<]*font-family[^<]*</style>\\s*</head>\\s*<body>Ari 7</body>\\s*</html>\\s*$", html);
            }
        }

        [Fact]
        public void DebuggingGuardsThrowOnlyForBadValues()
        {
            Debugging.ThrowIfFalse(true, new FormatException("bad map"));
            Assert.Equal("bad map", Assert.Throws<FormatException>(() => Debugging.ThrowIfFalse(false, new FormatException("bad map"))).Message);
            Assert.Throws<InvalidOperationException>(() => Debugging.ThrowIfTrue(true, new InvalidOperationException()));
            // Index 2 is valid for three elements, while index 3 throws with the given parameter
            // name.
            Debugging.ThrowIfOutOfRange(2, new[] { 1, 2, 3 }, "index");
            Assert.Equal("index", Assert.Throws<ArgumentOutOfRangeException>(() => Debugging.ThrowIfOutOfRange(3, new[] { 1, 2, 3 }, "index")).ParamName);
            Assert.Throws<ArgumentOutOfRangeException>(() => Debugging.ThrowIfOutOfRange(1.5f, 0f, 1f, "volume"));
            // The message names the bad value and its type, as in "-4 is not a valid Int32".
            Assert.StartsWith("-4 is not a valid Int32", Assert.Throws<ArgumentException>(() => Debugging.ThrowInvalidValue(-4, "quantity")).Message);
            Assert.Equal("item", Assert.Throws<ArgumentNullException>(() => Debugging.ThrowIfNull<string>(null, "missing", "item")).ParamName);
            Assert.Throws<ArgumentException>(() => Debugging.ThrowIfNullOrEmpty(new int[0], "items"));
        }
    }
}
