/*
 * Tests LohPlusInf, a model over one intensity per locus. It checks single-locus and region LOH
 * p-values on a synthetic sample in which one block of loci falls. It also checks a Fisher p-value
 * over a boolean selection and that a model written and read back scores identically.
 */
using System;
using System.IO;
using LohPlus;
using Xunit;

namespace LOHPlus.Tests
{
    public class InfTests
    {
        // a condition sample at twice the normal's scale, whose first 20 loci fell to a third
        static LohPlusInf SetModel(out double[] normal, out double[] cond)
        {
            int n = 200;
            // Seed 2 keeps the sample, and so the assertions, repeatable. Normal values are
            // uniform in [500, 2000), and the condition is twice normal with ±1% noise.
            Random random = new Random(2);
            normal = new double[n];
            cond = new double[n];
            for (int i = 0; i < n; i++)
            {
                normal[i] = 500 + 1500 * random.NextDouble();
                // For loci 0 to 19 the condition is also divided by 3, e.g. normal 900 gives about
                // 600 rather than 1800.
                cond[i] = 2 * normal[i] * (1 + 0.02 * (random.NextDouble() - 0.5)) / (i < 20 ? 3 : 1);
            }
            LohPlusInf model = new LohPlusInf();
            model.SetVariationModel(normal, cond);
            return model;
        }

        [Fact]
        public void LohPvaluesOfLociAndRegions()
        {
            LohPlusInf model = SetModel(out double[] normal, out double[] cond);
            // Locus 100 keeps the twofold scale and should not look like loss, while locus 5 lies
            // in the fallen block.
            Assert.True(model.GetLohPvalue(normal[100], cond[100]) > 0.01);
            Assert.True(model.GetLohPvalue(normal[5], cond[5]) < 1e-6);
            // One region starts at locus 0, inside the fallen block. The other starts at locus
            // 100, far from it.
            Assert.True(model.GetLohRegionPvalue(normal, cond, 0, 10) < 1e-6);
            Assert.True(model.GetLohRegionPvalue(normal, cond, 100, 10) > 0.01);
        }

        [Fact]
        public void FisherPvalueOfARegionOfSelectedLoci()
        {
            bool[] selected = { true, true, true, true, true, false, false, false, false, false };
            // 252 is C(10,5), the number of ways to place five selected loci among ten. All five
            // selected sit in the first five, so this is the single most extreme placement, with p
            // = 1/252, checked to nine places.
            Assert.Equal(1.0 / 252, new LohPlusInf().GetLohRegionPvalueFisher(selected, 0, 5, 5), 9);
        }

        [Fact]
        public void ModelReadBackGivesTheSamePvalue()
        {
            LohPlusInf model = SetModel(out double[] normal, out double[] cond);
            MemoryStream stream = new MemoryStream();
            model.Write(new BinaryWriter(stream));
            stream.Position = 0;
            LohPlusInf read = new LohPlusInf();
            read.Read(new BinaryReader(stream));
            // Exact equality means Read must restore every value that GetLohPvalue uses.
            Assert.Equal(model.GetLohPvalue(normal[100], cond[100]), read.GetLohPvalue(normal[100], cond[100]));
        }
    }
}
