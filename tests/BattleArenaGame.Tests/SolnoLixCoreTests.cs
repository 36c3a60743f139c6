using System;
using System.Collections.Generic;
using System.IO;
using SolnoLix.Core;
using SolnoLix.Core.Extensions;
using SolnoLix.Core.Math;
using SolnoLix.Core.Security;
using SolnoLix.Core.Utilities;
using Xunit;

namespace BattleArenaGame.Tests
{
    public class SolnoLixCoreTests
    {
        [Serializable]
        public sealed class SaveData
        {
            public string Name;
            public List<int> Scores = new List<int>();
        }

        private sealed class CountingTask : TaskBase
        {
            public int Updates, Kills;
            protected override void OnUpdate(float delta) { Updates++; }
            protected override void OnKill() { Kills++; }
        }

        [Fact]
        public void L3_EncryptedStringSurvivesTheWireAndTasksRunOnTime()
        {
            EncryptedString password = new EncryptedString(AlgorithmType.Encrypted, "hunter2 ü");
            byte[] bytes = password.GetBytes("tRlSd");
            Assert.DoesNotContain("hunter2", System.Text.Encoding.UTF8.GetString(bytes));
            EncryptedString received = EncryptedString.FromBinary(new BinaryReader(new MemoryStream(bytes)));
            Assert.Equal("hunter2 ü", received.Data);

            Assert.Equal(Direction.North, new Angle(new Tuple<float, float>(0f, -1f)).ToDirection());

            TaskManager tasks = new TaskManager();
            List<string> calls = new List<string>();
            tasks.Add(new MethodTask(1f, () => calls.Add("done")));
            tasks.Update(0.6f);
            Assert.Empty(calls);
            tasks.Update(0.6f);
            tasks.Update(0.6f);
            Assert.Equal(new[] { "done" }, calls);
            Assert.Equal(0, tasks.Count);

            RuntimeLog.LogInformation("started");
            Assert.Contains(RuntimeLog.Entries, entry => entry.Message == "started" && entry.Type == RuntimeLogEntryType.Information);
        }

        [Fact]
        public void DirectionsFollowScreenCoordinatesAndReduceToCardinals()
        {
            Assert.Equal(Direction.None, DirectionHelper.FromXY(0f, 0f));
            Assert.Equal(Direction.East, DirectionHelper.FromXY(1f, 0.1f));
            Assert.Equal(Direction.SouthEast, DirectionHelper.FromXY(1f, 1f));
            Assert.Equal(Direction.NorthWest, DirectionHelper.FromXY(-1f, -1f));
            Assert.Equal(Direction.West, DirectionHelper.ToNSWE(Direction.NorthWest, false));
            Assert.Equal(Direction.North, DirectionHelper.ToNSWE(Direction.NorthWest, true));
            Assert.Equal(Direction.South, DirectionHelper.ToNSWE(Direction.South, false));
            Assert.Equal(new Tuple<float, float>(0f, -2f), DirectionHelper.ToVector(Direction.North, 2f));
            Assert.Equal(Direction.South, DirectionHelper.FromAngle(DirectionHelper.ToAngle(Direction.South), null));
            // A narrow cardinal range gives the diagonal band to the ordinal direction.
            Assert.Equal(Direction.SouthEast, DirectionHelper.FromAngle(new Angle(30), new DirectionHelper.DirectionQuadrantRanges(20)));
        }

        [Fact]
        public void TasksSkipUpdatesWhilePausedAndDieOnce()
        {
            TaskManager tasks = new TaskManager();
            CountingTask task = new CountingTask();
            tasks.Add(task);

            task.Pause();
            tasks.Update(1f);
            Assert.Equal(0, task.Updates);
            task.Unpause();
            tasks.Update(1f);
            Assert.Equal(1, task.Updates);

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
            new BinaryWriter(stream).WriteObjectCollection(new object[] { data, 42 });
            stream.Position = 0;
            object[] read = new BinaryReader(stream).ReadObjects();
            Assert.Equal("Ari", ((SaveData)read[0]).Name);
            Assert.Equal(42, read[1]);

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
            Assert.Equal(48, first.Salt.Length);
            Assert.NotEqual(Convert.ToBase64String(first.Salt), Convert.ToBase64String(second.Salt));

            EncryptedString reused = new EncryptedString(AlgorithmType.Encrypted, "other", first.Salt);
            Assert.Equal("other", reused.Data);
            Assert.Equal(Convert.ToBase64String(first.Salt), Convert.ToBase64String(reused.Salt));
        }
    }
}
