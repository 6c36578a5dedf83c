/*
 * Computes a per-locus LOH Score column as a plugin in the column framework. EvaluateAlgorithm
 * reads every SNP record twice: first for chromosome, position and per-genotype cluster
 * statistics, then for its genotype call. It hands these to LohPlusStatistical to score a window
 * around each locus, then limits each score to the range 0 to 100. The window size comes from a
 * static LOHScoreProperties object that AlgorithmProperties reads and replaces, so every instance
 * of the plugin shares it.
 */
using System.Collections.Generic;
using Illumina.BeadStudio.ColumnPlugin;
using LohPlus;

namespace ColumnPluginLibrary
{
    class LOHScoreProperties
    {
        /// <summary>
        /// Full window width in the same units as chromosome positions; getLohRegionScores halves
        /// it, so the default 1000000 reaches 500000 each side of a locus.
        /// </summary>
        private float _algorithmWindow = 1000000;
        public float AlgorithmWindow
        {
            get { return _algorithmWindow; }
            set { _algorithmWindow = value; }
        }
    }
}

namespace ColumnPluginLibrary
{
    class LOHScorePlugin : ColumnPlugin
    {
        /// <summary>
        /// Static, so a window set through AlgorithmProperties applies to every instance of the
        /// plugin.
        /// </summary>
        private static LOHScoreProperties properties = new LOHScoreProperties();

        public override List<float> EvaluateAlgorithm(ISampleAndChromosomeData projectData)
        {
            #region LOH Score
            int numberOfSnpRecords = projectData.NumberOfSnpRecord;

            List<int> coords = new List<int>();
            List<string> chromosomes = new List<string>();
            // Columns 0-5 are the R mean and deviation for the AA, AB and BB clusters, in the
            // layout getLocusPvalue reads; column 6 is the het frequency, the only column
            // SetVariationModel keeps.
            double[,] normal_statistics = new double[numberOfSnpRecords, 7];
            List<int> gt = new List<int>();
            double[] scores;

            for (int i = 0; i < numberOfSnpRecords; i++)
            {
                ISNPRecord snpRecord = projectData.GetSNPRecord(i);
                coords.Add(snpRecord.ChromosomePosition);
                chromosomes.Add(snpRecord.Chromosome);
                normal_statistics[i, 0] = snpRecord.ClusterPositionAA.RMean;
                normal_statistics[i, 1] = snpRecord.ClusterPositionAA.RDev;
                normal_statistics[i, 2] = snpRecord.ClusterPositionAB.RMean;
                normal_statistics[i, 3] = snpRecord.ClusterPositionAB.RDev;
                normal_statistics[i, 4] = snpRecord.ClusterPositionBB.RMean;
                normal_statistics[i, 5] = snpRecord.ClusterPositionBB.RDev;
                normal_statistics[i, 6] = snpRecord.HetFreq;
            }
            LohPlusStatistical lohPlusModel = new LohPlusStatistical();
            // Must run before getLohRegionScores, which takes its locus count and het rates from
            // this call.
            lohPlusModel.SetVariationModel(normal_statistics);

            for (int i = 0; i < numberOfSnpRecords; i++)
            {
                ISNPRecord snpRecord = projectData.GetSNPRecord(i);
                // The plugin's call values are converted to LohPlusStatistical's codes, where AB
                // is 2 and BB is 1.
                switch ((GenotypeCall)(snpRecord.Call))
                {
                    case GenotypeCall.AA:
                        gt.Add(LohPlusStatistical.AA);
                        break;
                    case GenotypeCall.AB:
                        gt.Add(LohPlusStatistical.AB);
                        break;
                    case GenotypeCall.BB:
                        gt.Add(LohPlusStatistical.BB);
                        break;
                    default:
                        // -1 matches no genotype code, so getLohRegionScores leaves such loci out
                        // of every window sum.
                        gt.Add(-1);//unknow
                        break;
                }
            }
            // The float window is truncated to an int; the default gives W = 1000000.
            lohPlusModel.getLohRegionScores(gt.ToArray(), coords.ToArray(), chromosomes.ToArray(), (int)properties.AlgorithmWindow, out scores);

            for (int i = 0; i < numberOfSnpRecords; i++)
            {
                // Infinite or large scores become 100 and negatives become 0; a NaN fails every
                // comparison and stays NaN.
                if (double.IsInfinity(scores[i]) || scores[i] > 100)
                    scores[i] = 100;
                if (scores[i] < 0)
                    scores[i] = 0;
            }

            List<float> score_list = new List<float>();
            for (int i = 0; i < numberOfSnpRecords; i++)
            {
                score_list.Add((float)scores[i]);
            }
            return score_list;
            #endregion
        }

        public override string Name
        {
            get { return "LOH Score"; }
        }

        public override string Author
        {
            get { return "Example Genomics"; }
        }

        public override string Version
        {
            get { return "1.0"; }
        }

        public override string Company
        {
            get { return "Example Genomics Ltd"; }
        }

        public override string Url
        {
            get { return "www.genomics.example"; }
        }

        public override string Description
        {
            get { return "LOH Score calculation"; }
        }

        public override string CreateDate
        {
            get { return "12/13/06"; }
        }

        public override string DefaultColumnName
        {
            get { return "LOH Score"; }
        }

        public override object AlgorithmProperties
        {
            get
            {
                return properties;
            }
            set
            {
                // A value that is not a LOHScoreProperties stores null here.
                properties = value as LOHScoreProperties;
            }
        }
    }
}
