// Stand-in for Illumina BeadStudio's column-plug-in API, which cannot be had here.
// It holds only what LOHScorePlugin uses, and plain records that a host fills with a sample's SNPs.
using System.Collections.Generic;

namespace Illumina.BeadStudio.ColumnPlugin
{
    public enum GenotypeCall : byte
    {
        NC,
        AA,
        AB,
        BB
    }

    public class ClusterPosition
    {
        public float RMean { get; set; }
        public float RDev { get; set; }
    }

    public interface ISNPRecord
    {
        int ChromosomePosition { get; }
        string Chromosome { get; }
        ClusterPosition ClusterPositionAA { get; }
        ClusterPosition ClusterPositionAB { get; }
        ClusterPosition ClusterPositionBB { get; }
        float HetFreq { get; }
        byte Call { get; }
    }

    public interface ISampleAndChromosomeData
    {
        int NumberOfSnpRecord { get; }
        ISNPRecord GetSNPRecord(int index);
    }

    public abstract class ColumnPlugin
    {
        public abstract List<float> EvaluateAlgorithm(ISampleAndChromosomeData projectData);
        public abstract string Name { get; }
        public abstract string Author { get; }
        public abstract string Version { get; }
        public abstract string Company { get; }
        public abstract string Url { get; }
        public abstract string Description { get; }
        public abstract string CreateDate { get; }
        public abstract string DefaultColumnName { get; }
        public abstract object AlgorithmProperties { get; set; }
    }

    // A SNP record and a sample as the host hands them to a plug-in.
    public class SNPRecord : ISNPRecord
    {
        public int ChromosomePosition { get; set; }
        public string Chromosome { get; set; }
        public ClusterPosition ClusterPositionAA { get; set; }
        public ClusterPosition ClusterPositionAB { get; set; }
        public ClusterPosition ClusterPositionBB { get; set; }
        public float HetFreq { get; set; }
        public byte Call { get; set; }
    }

    public class SampleData : ISampleAndChromosomeData
    {
        private readonly List<ISNPRecord> _records;

        public SampleData(List<ISNPRecord> records)
        {
            _records = records;
        }

        public int NumberOfSnpRecord
        {
            get { return _records.Count; }
        }

        public ISNPRecord GetSNPRecord(int index)
        {
            return _records[index];
        }
    }
}
