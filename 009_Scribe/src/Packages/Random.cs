/*
 * Gives scripts random-number commands. A single System.Random generator, seeded from the clock or
 * by script, produces every value, and each command writes its result into the VirtualMachine
 * literal named by its first argument. Register creates the package and registers its tagged
 * methods.
 */
using System;
namespace Scribe.Packages
{
    public sealed class Random : PackageBase
    {
        private int seed = 0;
        private System.Random rng = null;

        public Random(VirtualMachine virtualMachine)
            : base(virtualMachine)
        {
            // The seed is kept so that GetSeed can report the value the generator was built from.
            this.seed = (int)DateTime.Now.Ticks;
            this.rng = new System.Random(this.seed);
        }

        [ScriptCommand("Random.SetSeed")]
        public void SetSeed(int seed)
        {
            this.seed = seed;
            // A new generator built from the same seed repeats the same sequence of results.
            this.rng = new System.Random(seed);
        }

        [ScriptCommand("Random.GetSeed")]
        public void GetSeed(string destinationLiteralName)
        {
            this.VirtualMachine.SetLiteral(destinationLiteralName, this.seed);
        }

        [ScriptCommand("Random.Next")]
        public void Next(string destinationLiteralName)
        {
            this.VirtualMachine.SetLiteral(destinationLiteralName, this.rng.Next());
        }

        [ScriptCommand("Random.NextInRange")]
        public void NextInRange(string destinationLiteralName, int min, int max)
        {
            // The upper bound is exclusive, so min 1 and max 6 gives 1 to 5. A min greater than
            // max throws ArgumentOutOfRangeException.
            this.VirtualMachine.SetLiteral(destinationLiteralName, this.rng.Next(min, max));
        }

        [ScriptCommand("Random.RollDie")]
        public void RollDie(string destinationLiteralName, int faceCount)
        {
            // Adding one makes faceCount itself reachable: faceCount 6 gives 1 to 6.
            this.VirtualMachine.SetLiteral(destinationLiteralName, this.rng.Next(1, faceCount + 1));
        }

        [ScriptCommand("Random.RollDice")]
        public void RollDice(string destinationLiteralName, int dieCount, int faceCount)
        {
            int result = 0;
            // Each die is rolled on its own, so two six-faced dice give a sum from 2 to 12. A
            // dieCount of zero or less leaves the result at 0.
            for (int i = 0; i < dieCount; i++)
                result += this.rng.Next(1, faceCount + 1);
            this.VirtualMachine.SetLiteral(destinationLiteralName, result);
        }

        public static void Register(VirtualMachine virtualMachine)
        {
            var randomPackage = new Random(virtualMachine);
            Helper.RegisterTaggedMethods(randomPackage, virtualMachine);
        }
    }
}
