/*
 * Exercises the Yggdrasil mechanics library through xUnit facts, each building its own objects and
 * asserting exact results: walking dialogue nodes, rolling loot with seeded Random instances,
 * calendar arithmetic, the day/night clock and palette blend, growth and experience curves, stat
 * modifiers, the profiler's XML report and a string table loaded through ContentManager. Seeded
 * Random instances make the loot and die-roll results repeatable. The profiling fact uses a fresh
 * name because ProfileManager is reached through static calls. StringTableXnb feeds the last fact
 * by writing a compiled content file for the ContentManager to read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using Yggdrasil.Mechanics.Chrono;
using Yggdrasil.Mechanics.Dialogue;
using Yggdrasil.Mechanics.Growth;
using Yggdrasil.Mechanics.Loot;
using Yggdrasil.Mechanics.Stats;
using Yggdrasil.Utilities;
using Yggdrasil.Utilities.Profiling;

namespace BattleArenaGame.Tests
{
    public class YggdrasilMechanicsTests
    {
        /// <summary>
        /// Builds the key/value pairs that BranchingTextNode, the growth handlers and
        /// StringTableXnb take as params arguments; generic inference saves spelling out the types
        /// at each call.
        /// </summary>
        private static KeyValuePair<TKey, TValue> Pair<TKey, TValue>(TKey key, TValue value)
        {
            return new KeyValuePair<TKey, TValue>(key, value);
        }

        [Fact]
        public void L10_DialogueTreeWalksTextForkBranchAndImageNodes()
        {
            // The tree is built leaves first because each node takes its successor in its
            // constructor; farewell has a null successor and ends every path through the tree.
            var farewell = new TextNode("Elder", "Farewell.", null);
            var picture = new ImageNode("Elder", null, null, new Rectangle(0, 0, 64, 64), farewell);
            var shop = new TextNode("Elder", "Here are my wares.", picture);
            var menu = new BranchingTextNode("Elder", "What do you want?", Pair<string, IDialogueNode>("buy", shop), Pair<string, IDialogueNode>("leave", farewell));
            var ask = new ForkTextNode("Elder", "Will you help?", menu, farewell);
            var greeting = new TextNode("Elder", "Hello, traveller.", ask);

            var marker = new DialogueMarker(greeting);
            Assert.Equal("Hello, traveller.", ((TextNode)marker.Current).Text);
            // MoveNext takes the answer the current node needs: null for plain text and image
            // nodes, a bool for the fork and a branch key for the menu.
            Assert.True(marker.MoveNext(null));
            Assert.Same(ask, marker.Current);
            Assert.True(marker.MoveNext(true));
            Assert.Same(menu, marker.Current);
            Assert.True(marker.MoveNext("buy"));
            Assert.Equal("Here are my wares.", ((TextNode)marker.Current).Text);
            Assert.True(marker.MoveNext(null));
            Assert.Equal(new Rectangle(0, 0, 64, 64), ((ImageNode)marker.Current).Destination);
            Assert.True(marker.HasNext(null));
            Assert.True(marker.MoveNext(null));
            Assert.Same(farewell, marker.Current);
            // At the last node HasNext and MoveNext both report false.
            Assert.False(marker.HasNext(null));
            Assert.False(marker.MoveNext(null));

            // Reset returns the marker to the node it was constructed with.
            marker.Reset();
            Assert.Same(greeting, marker.Current);
        }

        [Fact]
        public void DialogueForkChoosesByBoolOrIntAndRejectsOtherAnswers()
        {
            var yes = new TextNode("A", "yes", null);
            var no = new TextNode("A", "no", null);
            var fork = new ForkTextNode("A", "?", yes, no);

            // A fork accepts a bool or an int; 2 picks the first node and 0 the second, just as
            // true and false do.
            Assert.Same(yes, fork.GetNext(true));
            Assert.Same(no, fork.GetNext(false));
            Assert.Same(yes, fork.GetNext(2));
            Assert.Same(no, fork.GetNext(0));
            // Any other answer type throws ArgumentException naming the data parameter.
            ArgumentException error = Assert.Throws<ArgumentException>(() => fork.GetNext("yes"));
            Assert.Equal("data", error.ParamName);

            var branches = new BranchingTextNode("A", "?", Pair<string, IDialogueNode>("x", yes));
            // A key the branching node was not given surfaces as KeyNotFoundException rather than
            // a null successor.
            Assert.Throws<KeyNotFoundException>(() => branches.GetNext("y"));
        }

        [Fact]
        public void L10_LootTableGeneratesItemsFromItsPools()
        {
            // With Random(7), sword and arrow (chances 2 and 1.5) drop and arrow's quantity lands
            // on its maximum of 10; gold's range starts at 0, but a zero quantity is never listed,
            // so its asserted range starts at 1.
            var weapons = new LootPool(5, null, new LootPoolEntry("sword", 1, 1, 2f), new LootPoolEntry("arrow", 3, 10, 1.5f));
            var coins = new LootPool(5, null, new LootPoolEntry("gold", 0, 20, 0.5f));
            var table = new LootTable(weapons, coins);

            LootPair[] loot = table.GenerateLoot(new Random(7));

            Assert.Contains(loot, pair => pair.ItemId == "sword" && pair.Quantity == 1);
            Assert.Contains(loot, pair => pair.ItemId == "arrow" && pair.Quantity == 10);
            LootPair gold = loot.Single(pair => pair.ItemId == "gold");
            Assert.InRange(gold.Quantity, 1, 20);
            // LootPair.ToString prints the item id, " x" and the quantity.
            Assert.Equal("arrow x10", loot.Single(pair => pair.ItemId == "arrow").ToString());
        }

        [Fact]
        public void LootSkipsZeroChanceAndUnnamedEntriesAndStopsAtThePoolLimit()
        {
            // Both entries are skipped: ghost has zero chance, and the second has a
            // whitespace-only id despite a chance of 2.
            var nothing = new LootPool(5, null, new LootPoolEntry("ghost", 1, 1, 0f), new LootPoolEntry(" ", 1, 1, 2f));
            Assert.Empty(new LootTable(nothing).GenerateLoot(new Random(1)));

            // Three entries with chance 2 compete, but a MaximumNumberOfItems of 1 caps the pool
            // at one item.
            var limited = new LootPool(1, null, new LootPoolEntry("a", 1, 1, 2f), new LootPoolEntry("b", 1, 1, 2f), new LootPoolEntry("c", 1, 1, 2f));
            Assert.Single(new LootTable(limited).GenerateLoot(new Random(0)));

            // A quantity rolled down to zero adds nothing.
            var unlucky = new LootPool(5, null, new LootPoolEntry("dust", 0, 3, 0.000001f));
            Assert.Empty(new LootTable(unlucky).GenerateLoot(new Random(3)));
        }

        [Fact]
        public void LootTableSurvivesXmlAndBinaryRoundTrips()
        {
            // The first pool carries a test script and a fractional chance, so both round trips
            // can be checked for them.
            var table = new LootTable(
                new LootPool(2, "script", new LootPoolEntry("sword", 1, 2, 0.25f)),
                new LootPool(1, null, new LootPoolEntry("gold", 5, 9, 1f), new LootPoolEntry("gem", 1, 1, 0.1f)));

            LootTable fromXml = LootTable.FromXml(XElement.Parse(LootTable.ToXml(table).ToString()));
            var stream = new MemoryStream();
            LootTable.ToBinary(new BinaryWriter(stream), table);
            stream.Position = 0;
            LootTable fromBinary = LootTable.FromBinary(new BinaryReader(stream));

            // Both copies must agree on pool count, item limit, entry text and chance; entry
            // ToString prints the id, the [min - max] range and the raw chance with a percent
            // sign, so 1 prints as 1% and 0.1 as 0.1%.
            foreach (LootTable copy in new[] { fromXml, fromBinary })
            {
                Assert.Equal(2, copy.Pools.Length);
                Assert.Equal(2, copy.Pools[0].MaximumNumberOfItems);
                Assert.Equal(new[] { "gold [5 - 9] 1%", "gem [1 - 1] 0.1%" }, copy.Pools[1].Entries.Select(entry => entry.ToString()));
                Assert.Equal(0.25f, copy.Pools[0].Entries[0].Chance);
            }
            // The script is checked on the XML copy alone.
            Assert.Equal("script", fromXml.Pools[0].TestScript);
        }

        [Fact]
        public void L10_GameDateTimeCountsMinutesHoursDaysMonthsAndYears()
        {
            // Constructor arguments run month, day, year, hour, minute, as the formatted
            // 0001-12-30 23:59 shows.
            var lastMinute = new GameDateTime(12, 30, 1, 23, 59);
            Assert.Equal("0001-12-30 23:59", lastMinute.Format());

            // One minute past 23:59 on month 12, day 30 rolls over to year 2, month 1, day 1, so
            // the calendar has 12 months of 30 days.
            GameDateTime newYear = lastMinute.AddMinutes(1);
            Assert.Equal(new[] { 2, 1, 1, 0, 0 }, new[] { newYear.Year, newYear.Month, newYear.Day, newYear.Hour, newYear.Minute });
            Assert.Equal("0002-01-01", newYear.ToDateString());
            // Among Format's arguments, index 4 is the minute, 5 the hour on a 12-hour clock where
            // 0 shows as 12, and 6 the AM/PM marker.
            Assert.Equal("12:00 AM", newYear.Format("{5}:{4:00} {6}"));
            Assert.Equal("1:30 PM", newYear.SetTime(13, 30).Format("{5}:{4:00} {6}"));
            Assert.Equal("12:00 PM", newYear.AddHours(12).Format("{5}:{4:00} {6}"));

            // Forty-five days from month 1, day 1 crosses the 30-day first month and lands on
            // month 2, day 16; 6.5 hours then adds 06:30.
            GameDateTime later = newYear.AddDays(45).AddHours(6.5f);
            Assert.Equal("0002-02-16 06:30", later.Format());
            Assert.Equal("0002-02-16 00:00", later.ClearTime().Format());
            // ClearTime zeroes the hour and minute; ClearDate keeps the time.
            Assert.Equal("06:30", later.ClearDate().ToTimeString());
            // SetDate takes month, day, year in the constructor's order, so (3, 4, 5) gives
            // 0005-03-04.
            Assert.Equal("0005-03-04 06:30", later.SetDate(3, 4, 5).Format());

            // The later date is passed first; the span from newYear to later is 1 month, 15 days,
            // 6 hours and 30 minutes.
            var span = new GameTimeSpan(later, newYear);
            Assert.Equal(new GameTimeSpan(1, 15, 6, 30), span);
            Assert.Equal(span, GameTimeSpan.Subtract(GameTimeSpan.Add(span, span), span));
            Assert.Equal("0y, 1m, 15d, 6h, 30m", span.Format());
            // Adding the span to newYear and subtracting it from later land on the same ticks, so
            // span arithmetic round-trips.
            Assert.Equal(later.Ticks, newYear.AddTimeSpan(span).Ticks);
            Assert.Equal(newYear.Ticks, later.SubtractTimeSpan(span).Ticks);
            // The two-argument constructor takes hours and minutes: 1 hour 30 minutes is 90
            // minutes.
            Assert.Equal(90f, new GameTimeSpan(1, 30).TotalMinutes);
        }

        [Fact]
        public void L10_DayNightCycleAdvancesTheClockAndBlendsThePalette()
        {
            var night = new Color(0, 0, 0, 255);
            var dawn = new Color(200, 100, 50, 255);
            var day = new Color(255, 255, 255, 255);
            var dusk = new Color(100, 0, 100, 255);
            var cycle = new DayNightCycle { Palette = new[] { night, dawn, day, dusk } };

            // A new cycle starts at 08:00 and, at default settings, one real second becomes one
            // game minute; fractions carry over, so the first half-second changes nothing and the
            // second completes the minute.
            Assert.Equal("08:00", cycle.InGameDateTime.ToTimeString());
            cycle.Update(0.5f);
            Assert.Equal("08:00", cycle.InGameDateTime.ToTimeString());
            cycle.Update(0.5f);
            Assert.Equal("08:01", cycle.InGameDateTime.ToTimeString());

            // While paused, Update adds no time.
            cycle.IsPaused = true;
            cycle.Update(5f);
            Assert.Equal("08:01", cycle.InGameDateTime.ToTimeString());
            cycle.IsPaused = false;
            cycle.SpeedMultiplier = 2f;
            cycle.SecondsToMinutesConversionRate = 30f;
            // The step is 0.5 seconds times speed 2 times 30 minutes per second, giving 30
            // minutes: 08:01 becomes 08:31.
            cycle.Update(0.5f);
            Assert.Equal("08:31", cycle.InGameDateTime.ToTimeString());

            GameDateTime today = cycle.InGameDateTime;
            // Palette entry i sits at hour 6i, and colors in between are blended linearly: 06:00
            // is exactly dawn, 03:00 is halfway from night (0,0,0) to dawn (200,100,50), giving
            // (100,50,25), and 21:00 is halfway from dusk at 18:00 back round to night, giving
            // (50,0,50).
            Assert.Equal(dawn, cycle.GetColorByTime(today.SetTime(6, 0)));
            Assert.Equal(new Color(100, 50, 25, 255), cycle.GetColorByTime(today.SetTime(3, 0)));
            Assert.Equal(new Color(50, 0, 50, 255), cycle.GetColorByTime(today.SetTime(21, 0)));
            Assert.Equal(24f, DayNightCycle.HoursPerDay);

            // Without a palette the result has alpha 0, even for a null time.
            cycle.Palette = null;
            Assert.Equal(0, cycle.GetColorByTime(null).A);
        }

        [Fact]
        public void L10_GrowthHandlersComputeCurvesDieRollsAndPatterns()
        {
            IGrowthHandler curve = new CurveGrowthHandler<string>(Pair("hp", Tuple.Create(10, 5, 1)));
            // level i adds 10 + 5i + 1: 16 + 21 + 26
            Assert.Equal(63, curve.CalculateGrowth("hp", 3));
            // Level 0 sums no levels and yields 0.
            Assert.Equal(0, curve.CalculateGrowth("hp", 0));

            // A pattern handler returns the fixed value stored for a key and ignores the level; an
            // unknown key throws.
            IGrowthHandler pattern = new PatternGrowthHandler<int>(Pair(1, 4), Pair(2, -1));
            Assert.Equal(4, pattern.CalculateGrowth(1, null));
            Assert.Equal(-1, pattern.CalculateGrowth(2, null));
            Assert.Throws<KeyNotFoundException>(() => pattern.CalculateGrowth(3, null));

            // The tuple (1, 7) gives rolls from 1 to 6, so its upper bound is exclusive; with seed
            // 5, the 200 rolls reach all six faces.
            var dieRoll = new DieRollGrowthHandler<string>(new Random(5), Pair("str", Tuple.Create(1, 7)));
            int[] rolls = Enumerable.Range(0, 200).Select(i => dieRoll.CalculateGrowth("str", null)).ToArray();
            Assert.All(rolls, roll => Assert.InRange(roll, 1, 6));
            Assert.Equal(6, rolls.Distinct().Count());
        }

        [Fact]
        public void L10_ExperienceLevelLevelsUpAsPointsArrive()
        {
            // A default ExperienceLevel starts at level 1 and needs 500 total points.
            var fresh = new ExperienceLevel();
            Assert.Equal(1, fresh.CurrentLevel);
            Assert.Equal(500, fresh.TotalExperiencePointsNeeded);

            var level = new ExperienceLevel { CurrentLevel = 1 };
            int levelUps = 0;
            level.LeveledUp += (sender, args) => levelUps++;

            Assert.Equal(500, level.TotalExperiencePointsNeeded);
            // Thresholds are cumulative at 500 per level: 499 points leaves 1 needed, and the
            // 500th reaches level 2, whose total need is 1000, so progress is 500 of 1000, or 0.5.
            level.AddExperiencePoints(499);
            Assert.Equal(1, level.CurrentLevel);
            Assert.Equal(1, level.ExperiencePointsNeeded);
            level.AddExperiencePoints(1);
            Assert.Equal(2, level.CurrentLevel);
            Assert.Equal(1000, level.TotalExperiencePointsNeeded);
            Assert.Equal(0.5f, level.LevelProgress);

            // Setting the points directly to 2600 passes the 500, 1000, 1500, 2000 and 2500
            // thresholds, giving level 6 and raising LeveledUp once per level, five times.
            level.CurrentExperiencePoints = 2600;
            Assert.Equal(6, level.CurrentLevel);
            Assert.Equal(5, levelUps);

            // ForceLevelUp adds one level regardless of points.
            level.ForceLevelUp();
            Assert.Equal(7, level.CurrentLevel);

            // Setting the level moves the points to that level's floor, 1000 for level 3; adding
            // 1200 gives 2200, past 1500 and 2000, so the level becomes 5.
            level.CurrentLevel = 3;
            Assert.Equal(1000, level.CurrentExperiencePoints);
            Assert.Equal(1500, level.TotalExperiencePointsNeeded);
            level.AddExperiencePoints(1200);
            Assert.Equal(5, level.CurrentLevel);

            // The asserted values fit 100 points per level above level 1: 350 points is level 4,
            // level 3 needs 200, and level 0 needs 0 rather than a negative amount.
            ExperiencePointGrowthHandler growth = ExperiencePointGrowthHandler.DefaultImplementation(100);
            Assert.Equal(4, growth.CalculateLevelFromExperience(350));
            Assert.Equal(0, growth.CalculateExperienceFromLevel(0));
            Assert.Equal(200, growth.CalculateExperienceFromLevel(3));
        }

        [Fact]
        public void L10_StatsCombineWithFlatAndPercentageModifiers()
        {
            const int Strength = 1, Agility = 2, Luck = 3;
            var stats = new StatSet();
            stats[Strength] = 10;
            stats[Agility] = 8;
            var modifiers = new StatModifierSet();
            // A false flag makes an offset flat and true makes it a fraction of the base value:
            // Agility 8 plus half is 12.
            modifiers[Strength] = new Offset(5, false);
            modifiers[Agility] = new Offset(0.5f, true);
            modifiers[Luck] = new Offset(3, false);

            // Combine returns a new set: Luck, absent from stats, starts from 0 and takes its flat
            // 3, while the source keeps Strength at 10.
            StatSet total = StatSet.Combine(stats, modifiers);
            Assert.Equal(15, total[Strength]);
            Assert.Equal(12, total[Agility]);
            Assert.Equal(3, total[Luck]);
            Assert.Equal(10, stats[Strength]);

            var bonus = new StatSet();
            bonus[Agility] = 2;
            bonus[Luck] = 1;
            // Combining two stat sets adds values key by key and keeps keys present in only one of
            // them.
            StatSet sum = StatSet.Combine(stats, bonus);
            Assert.Equal(new[] { 10, 10, 1 }, new[] { sum[Strength], sum[Agility], sum[Luck] });

            var info = new StatInfo(Strength, "STR", "Strength", "Hits harder", 0, 99);
            // AddValue applies the offset and stores the result, as the next line shows: 10 plus 3
            // is 13, then 13 plus half of 13 is 19.5, truncated to 19.
            Assert.Equal(13, info.AddValue(stats, 3));
            Assert.Equal(19, info.AddValue(stats, new Offset(0.5f, true)));
            // Subtracting a percentage offset from an int removes that fraction: 10 minus half is
            // 5.
            Assert.Equal(5, 10 - new Offset(0.5f, true));

            var stream = new MemoryStream();
            stats.Serialize(new BinaryWriter(stream));
            stream.Position = 0;
            StatSet copy = StatSet.Deserialize(new BinaryReader(stream));
            // Both sides are ordered by key so the comparison does not depend on enumeration
            // order.
            Assert.Equal(stats.OrderBy(pair => pair.Key), copy.OrderBy(pair => pair.Key));
        }

        [Fact]
        public void L10_ProfileManagerWritesXmlReportOfItsEntries()
        {
            // A unique name keeps entries recorded elsewhere through the static ProfileManager out
            // of this profile.
            string name = "yggdrasil-test-" + Guid.NewGuid().ToString("N");
            ProfileEntry first = ProfileManager.StartProfile(name);
            System.Threading.Thread.Sleep(20);
            // Stop returns the elapsed time, which the entry also keeps as TimeSpan; the bounds
            // around the 20 ms sleep leave room for timer and scheduler slack.
            TimeSpan firstTime = first.Stop();
            ProfileManager.StartProfile(name).Stop();

            Assert.True(firstTime >= TimeSpan.FromMilliseconds(15));
            Assert.True(firstTime < TimeSpan.FromMilliseconds(500));
            Assert.Equal(firstTime, first.TimeSpan);

            XDocument report = ProfileManager.CreateXmlReport();
            // The report holds a single Profile element for this name, with its entries in start
            // order and the min, average and max times.
            XElement profile = report.Root.Elements("Profile").Single(element => (string)element.Element("name") == name);
            XElement[] entries = profile.Element("ProfileEntries").Elements("ProfileEntry").ToArray();
            Assert.Equal(2, entries.Length);
            Assert.Equal(first.Id, (long)entries[0].Element("id"));
            Assert.True((float)profile.Element("max") >= (float)profile.Element("average"));
            Assert.True((float)profile.Element("average") >= (float)profile.Element("min"));
            Assert.True((float)profile.Element("max") >= 0.015f);
            // The document also carries an XML comment naming Yggdrasil.ProfileManager.
            Assert.Contains(report.Nodes().OfType<XComment>(), comment => comment.Value.Contains("Yggdrasil.ProfileManager"));

        }

        /// <summary>
        /// Builds the bytes of a compiled string table file so ContentManager can load one without
        /// a content pipeline: a body naming StringTableReader, then the entry count and each key
        /// and value as length-prefixed strings, handed to XnbFile.Wrap.
        /// </summary>
        private static byte[] StringTableXnb(params KeyValuePair<string, string>[] values)
        {
            var body = new MemoryStream();
            var writer = new BinaryWriter(body);
            writer.Write((byte)1); // type reader count (7-bit encoded)
            writer.Write("Yggdrasil.Content.StringTableReader, Yggdrasil");
            writer.Write(0);       // reader version
            writer.Write((byte)0); // shared resources
            writer.Write((byte)1); // object of type reader #1
            // The count is a 4-byte int, and each pair is written key first.
            writer.Write(values.Length);
            foreach (var pair in values)
            {
                writer.Write(pair.Key);
                writer.Write(pair.Value);
            }
            // The flush makes the MemoryStream hold every byte before it is wrapped.
            writer.Flush();

            return XnbFile.Wrap(body);
        }

        [Fact]
        public void L10_StringTableLoadsFromContentAndLooksUpStrings()
        {
            // A fresh temp directory serves as the content root and is deleted in the finally
            // block, even when an assertion fails.
            string directory = Path.Combine(Path.GetTempPath(), "yggdrasil-strings-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            try
            {
                File.WriteAllBytes(Path.Combine(directory, "strings.xnb"), StringTableXnb(Pair("title", "CydeNo"), Pair("exit", "Exit Game")));
                var services = new GameServiceContainer();
                // Registered so that loading through ContentManager can find a graphics device
                // service.
                services.AddService(typeof(IGraphicsDeviceService), new NoGraphicsDeviceService());
                var content = new ContentManager(services, directory);

                StringTable table = content.Load<StringTable>("strings");

                Assert.Equal(2, table.Count);
                Assert.Equal("Exit Game", table["exit"]);
                // A missing key reads as null rather than throwing, and the setter replaces an
                // existing value.
                Assert.Null(table["missing"]);
                table["exit"] = "Quit";
                Assert.Equal(new[] { "exit=Quit", "title=CydeNo" }, table.Select(pair => pair.Key + "=" + pair.Value).OrderBy(s => s));
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }
    }
}
