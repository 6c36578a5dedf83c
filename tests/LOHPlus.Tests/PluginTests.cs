/*
 * Plays the host for the LOH Score plug-in: it finds the plug-in in the LOHPlusPlugin assembly by
 * reflection and checks its column name and default window. It then scores a 50-SNP sample with a
 * homozygous stretch and checks where scores are zero and where positive. Finally it shrinks the
 * window, expects a different column, and restores the default in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Illumina.BeadStudio.ColumnPlugin;
using Xunit;

namespace LOHPlus.Tests
{
    public class PluginTests
    {
        /// <summary>
        /// Every record gets the same ClusterPosition object and HetFreq 0.5, so only chromosome,
        /// position and call differ between SNPs.
        /// </summary>
        static SNPRecord Snp(string chr, int position, GenotypeCall call)
        {
            ClusterPosition cluster = new ClusterPosition { RMean = 1.0f, RDev = 0.1f };
            return new SNPRecord
            {
                Chromosome = chr, ChromosomePosition = position, Call = (byte)call, HetFreq = 0.5f,
                ClusterPositionAA = cluster, ClusterPositionAB = cluster, ClusterPositionBB = cluster
            };
        }

        [Fact]
        public void HostFillsTheLohScoreColumn()
        {
            // chr 1: hets, a homozygous stretch with one no-call, hets; chr 2: hets
            List<ISNPRecord> records = new List<ISNPRecord>();
            for (int i = 0; i < 40; i++)
            {
                // SNPs 0 to 9 and 30 to 39 are AB and SNP 20 is a no-call. The rest of 10 to 29
                // alternate AA on even and BB on odd indexes, 100,000 apart.
                GenotypeCall call = i < 10 || i >= 30 ? GenotypeCall.AB : i == 20 ? GenotypeCall.NC : i % 2 == 0 ? GenotypeCall.AA : GenotypeCall.BB;
                records.Add(Snp("1", 100000 * (i + 1), call));
            }
            for (int i = 0; i < 10; i++)
                records.Add(Snp("2", 100000 * (i + 1), GenotypeCall.AB));
            SampleData sample = new SampleData(records);

            ColumnPlugin plugin = null;
            // If the assembly holds several ColumnPlugin subclasses, the last one found is the one
            // tested.
            foreach (Type type in Assembly.Load("LOHPlusPlugin").GetTypes())
                if (type.IsSubclassOf(typeof(ColumnPlugin)))
                    plugin = (ColumnPlugin)Activator.CreateInstance(type, true);
            Assert.Equal("LOH Score", plugin.DefaultColumnName);
            object properties = plugin.AlgorithmProperties;
            PropertyInfo window = properties.GetType().GetProperty("AlgorithmWindow");
            // The property value comes back boxed, so the expected value must be the float
            // 1000000f, not an int or double.
            Assert.Equal(1000000f, window.GetValue(properties));

            List<float> scores = plugin.EvaluateAlgorithm(sample);
            Assert.Equal(50, scores.Count);
            Assert.All(scores, score => Assert.InRange(score, 0f, 100f));
            for (int i = 16; i <= 24; i++)
                Assert.True(scores[i] > 0, $"SNP {i} in the homozygous stretch");
            // SNP 15's window holds SNPs 10 to 20 alone: ten homozygous calls and the no-call
            Assert.Equal(10 * Math.Log10(0.999 / 0.5), scores[15], 4);
            // SNPs 0 to 3 have windows holding only heterozygous calls, so they score zero.
            for (int i = 0; i < 4; i++)
                Assert.Equal(0f, scores[i]);
            // Chromosome 2 reuses positions 100,000 to 1,000,000. A window that ignored chromosome
            // would reach chromosome 1's homozygous SNPs at 1,100,000 onward, so zeros here show
            // windows stay within one chromosome.
            for (int i = 40; i < 50; i++)
                Assert.Equal(0f, scores[i]);

            // The finally block puts the default back even if the assertion fails, so this
            // properties object is not left with the narrow window.
            window.SetValue(properties, 300000f);
            try
            {
                Assert.NotEqual(scores, plugin.EvaluateAlgorithm(sample));
            }
            finally
            {
                window.SetValue(properties, 1000000f);
            }
        }
    }
}
