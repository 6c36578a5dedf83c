/*
 * Tests LohPlusGoldenGate, which fits a two-channel variation model from a normal and a condition
 * sample at 300 loci. It then checks LOH p-values at one AB locus and saves the model to a stream.
 * A fresh instance read from that stream must give exactly the same p-value.
 */
using System;
using System.IO;
using LohPlus;
using Xunit;

namespace LOHPlus.Tests
{
    public class GoldenGateTests
    {
        [Fact]
        public void LohPvalueAfterTheModelIsSetAndReadBack()
        {
            int n = 300;
            // Seed 1 makes the noise, and so the fitted model, repeatable.
            Random random = new Random(1);
            double[,] normal = new double[2, n];
            double[,] cond = new double[2, n];
            int[] genotype = new int[n];
            for (int i = 0; i < n; i++)
            {
                // Genotypes cycle 0, 1, 2. Channel 0 is about 2000 for AA, 200 for BB and 1000
                // otherwise, channel 1 mirrors it, and each carries ±1% noise.
                genotype[i] = i % 3;
                double green = genotype[i] == LohPlusGoldenGate.BB ? 200 : genotype[i] == LohPlusGoldenGate.AA ? 2000 : 1000;
                double red = genotype[i] == LohPlusGoldenGate.AA ? 200 : genotype[i] == LohPlusGoldenGate.BB ? 2000 : 1000;
                normal[0, i] = green * (1 + 0.02 * (random.NextDouble() - 0.5));
                normal[1, i] = red * (1 + 0.02 * (random.NextDouble() - 0.5));
                // The condition scales channel 0 by 1.5 and channel 1 by 0.6, then adds 30, giving
                // a shift the model has to learn.
                cond[0, i] = 1.5 * green * (1 + 0.02 * (random.NextDouble() - 0.5)) + 30;
                cond[1, i] = 0.6 * red * (1 + 0.02 * (random.NextDouble() - 0.5)) + 30;
            }
            LohPlusGoldenGate model = new LohPlusGoldenGate();
            model.SetVariationModel(normal, cond, genotype);

            double[] normal_locus = { 1000, 800 };
            // 1530 = 1.5 × 1000 + 30 and 510 = 0.6 × 800 + 30, so this locus follows the learned
            // shift. With channel 1 at 40 instead, that allele has nearly vanished.
            double unchanged = model.GetLohPvalue(normal_locus, new double[] { 1530, 510 }, LohPlusGoldenGate.AB);
            double lost = model.GetLohPvalue(normal_locus, new double[] { 1530, 40 }, LohPlusGoldenGate.AB);
            Assert.InRange(unchanged, 0.05, 0.95);
            Assert.True(lost < 0.001 || lost > 0.999);

            MemoryStream stream = new MemoryStream();
            model.Write(new BinaryWriter(stream));
            // The stream is rewound before reading. The exact Assert.Equal requires the write and
            // read to reproduce the model bit for bit.
            stream.Position = 0;
            LohPlusGoldenGate read = new LohPlusGoldenGate();
            read.Read(new BinaryReader(stream));
            Assert.Equal(unchanged, read.GetLohPvalue(normal_locus, new double[] { 1530, 510 }, LohPlusGoldenGate.AB));
        }
    }
}
