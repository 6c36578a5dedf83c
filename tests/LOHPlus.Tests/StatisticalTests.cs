/*
 * Tests LohPlusStatistical's steps one at a time: a locus p-value from R against its call's
 * cluster, and Benjamini–Hochberg adjustment done in place. It also tests windowed combining of
 * p-values along a chromosome, and copy-number calls that separate a diploid stretch from a
 * homozygous one at half R.
 */
using LohPlus;
using Xunit;

namespace LOHPlus.Tests
{
    public class StatisticalTests
    {
        [Fact]
        public void LocusPvalueMeasuresRFromTheGenotypesCluster()
        {
            LohPlusStatistical model = new LohPlusStatistical();
            // The asserts show the array as (mean, sd) pairs for AA, AB and BB. The p-value is the
            // normal CDF of (R − mean) / sd, e.g. AB at 0.97 = 0.9 + 0.07 gives Φ(1) ≈ 0.841345.
            double[] cluster = { 1.1, 0.08, 0.9, 0.07, 1.05, 0.09 };
            Assert.Equal(0.5, model.getLocusPvalue(0.9, LohPlusStatistical.AB, cluster), 9);
            Assert.Equal(0.841345, model.getLocusPvalue(0.97, LohPlusStatistical.AB, cluster), 5);
            Assert.Equal(0.841345, model.getLocusPvalue(1.18, LohPlusStatistical.AA, cluster), 5);
            Assert.Equal(0.5, model.getLocusPvalue(1.05, LohPlusStatistical.BB, cluster), 9);
        }

        [Fact]
        public void AdjustLocusPvaluesByBenjaminiHochberg()
        {
            double[] pvals = { 0.01, 0.04, 0.03, 0.2 };
            new LohPlusStatistical().adjustLocusPvalues(pvals);
            // Sorted p-values are 0.01, 0.03, 0.04, 0.2, giving p·4/rank = 0.04, 0.06, 0.0533,
            // 0.2. Taking minimums from the top lowers 0.06 to 0.0533, and results go back in the
            // input order.
            Assert.Equal(new[] { 0.04, 0.053333, 0.053333, 0.2 }, pvals, (a, b) => System.Math.Abs(a - b) < 1e-5);
        }

        [Fact]
        public void AverageLocusValuesFindsARunOfSmallPvalues()
        {
            int n = 40;
            double[] vals = new double[n];
            int[] coord = new int[n];
            string[] chr = new string[n];
            for (int i = 0; i < n; i++)
            {
                // The first ten loci are 0.001 and the rest range from 0.1 to 0.9. Loci are 1000
                // apart, and chromosome 2 starts at locus 30.
                vals[i] = i < 10 ? 0.001 : 0.1 + 0.8 * ((i * 7) % 9) / 8.0;
                coord[i] = 1000 * i;
                chr[i] = i < 30 ? "1" : "2";
            }
            // With 3000, locus 6 takes loci 3 to 9, the two ends exactly 3000 away, and leaves out
            // locus 10 at 4000. The expected value 2 × 0.007^7 / 5040 is about 3.27e-19.
            new LohPlusStatistical().averageLocusValues(vals, coord, chr, 3000, out double[] averaged);
            Assert.True(averaged[4] < 0.001);
            // locus 6 averages loci 3 to 9 alone: 2 * (7 * 0.001)^7 / 7!
            Assert.Equal(1, averaged[6] / (2 * System.Math.Pow(0.007, 7) / 5040), 6);
            // Loci 20 and 35 have only large p-values within 3000. Locus 35 is on chromosome 2.
            Assert.True(averaged[20] > 0.1);
            Assert.True(averaged[35] > 0.1);
        }

        [Fact]
        public void CopyNumberIsTwoForDiploidAndOneForHomozygousLoss()
        {
            int n = 60;
            double[,] cluster = new double[n, 7];
            double[,] theta_cluster = new double[n, 3];
            double[,] r_cluster = new double[n, 3];
            double[] theta = new double[n];
            double[] r = new double[n];
            int[] coord = new int[n];
            string[] chr = new string[n];
            for (int i = 0; i < n; i++)
            {
                // Column 6 is the only one of the seven set per locus; the rest stay zero. Theta
                // clusters are 0.05, 0.5 and 0.95, all with R 1.0.
                cluster[i, 6] = 0.5;
                theta_cluster[i, 0] = 0.05; theta_cluster[i, 1] = 0.5; theta_cluster[i, 2] = 0.95;
                r_cluster[i, 0] = 1.0; r_cluster[i, 1] = 1.0; r_cluster[i, 2] = 1.0;
                // Loci 0 to 29 cycle through all three thetas at R 1.0. Loci 30 to 59 alternate
                // between the two homozygous thetas at R 0.5.
                theta[i] = i < 30 ? theta_cluster[i, i % 3] : theta_cluster[i, 2 * (i % 2)];
                r[i] = i < 30 ? 1.0 : 0.5;
                coord[i] = 1000 * i;
                chr[i] = "1";
            }
            LohPlusStatistical model = new LohPlusStatistical();
            model.SetVariationModel(cluster);
            model.getCopyNumberEstimate(coord, chr, 20000, theta_cluster, r_cluster, theta, r, out int[] copy_numb);
            // Locus 10 lies in the mixed stretch and locus 50 deep in the homozygous half-R
            // stretch, both more than 20 loci from the boundary at 30.
            Assert.Equal(2, copy_numb[10]);
            Assert.Equal(1, copy_numb[50]);

            // the loss on a chromosome of its own: the het at the end of chromosome 1 stays out of its window
            theta[29] = theta_cluster[29, 1];
            // After this, locus 30 starts chromosome 2, so its window can hold only homozygous
            // half-R loci. That holds only if the window stops at the chromosome's edge.
            for (int i = 30; i < n; i++)
                chr[i] = "2";
            // The same model and arrays are reused, and copy_numb is replaced by a new array.
            model.getCopyNumberEstimate(coord, chr, 20000, theta_cluster, r_cluster, theta, r, out copy_numb);
            Assert.Equal(1, copy_numb[30]);
        }
    }
}
