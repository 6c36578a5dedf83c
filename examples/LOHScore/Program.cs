// The host's part that Illumina BeadStudio plays for the LOH Score plug-in: it loads the plug-in,
// shows its details, sets its window, feeds it one sample's SNPs and prints the column it fills.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Illumina.BeadStudio.ColumnPlugin;

namespace LOHScoreExample
{
    class Program
    {
        /// <summary>
        /// Main returns 1 when no sample file is named. Otherwise it returns 0 after every plug-in
        /// found has printed its column, even if none is found.
        /// </summary>
        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: LOHScore SAMPLE.tsv [WINDOW]");
                return 1;
            }
            List<ISNPRecord> records = new List<ISNPRecord>();
            foreach (string line in File.ReadAllLines(args[0]))
            {
                string[] fields = line.Split('\t');
                // A line that starts with "Chr" (the header) or that has fewer than ten
                // tab-separated fields is skipped rather than parsed.
                if (line.StartsWith("Chr") || fields.Length < 10)
                    continue;
                // Column order is chromosome, position, call name, HetFreq, then RMean and RDev
                // for AA, AB and BB. Enum.Parse needs a GenotypeCall name such as "AB", and any
                // unparsable field throws.
                records.Add(new SNPRecord
                {
                    Chromosome = fields[0],
                    ChromosomePosition = int.Parse(fields[1]),
                    Call = (byte)Enum.Parse<GenotypeCall>(fields[2]),
                    HetFreq = Number(fields[3]),
                    ClusterPositionAA = new ClusterPosition { RMean = Number(fields[4]), RDev = Number(fields[5]) },
                    ClusterPositionAB = new ClusterPosition { RMean = Number(fields[6]), RDev = Number(fields[7]) },
                    ClusterPositionBB = new ClusterPosition { RMean = Number(fields[8]), RDev = Number(fields[9]) }
                });
            }

            // The assembly is loaded by name. Every ColumnPlugin subclass in it is created and run
            // on the same records, in turn.
            foreach (Type type in Assembly.Load("LOHPlusPlugin").GetTypes())
            {
                if (!type.IsSubclassOf(typeof(ColumnPlugin)))
                    continue;
                // Passing true lets Activator use a non-public parameterless constructor.
                ColumnPlugin plugin = (ColumnPlugin)Activator.CreateInstance(type, true);
                Console.WriteLine($"{plugin.Name} {plugin.Version}, {plugin.Description}");
                Console.WriteLine($"by {plugin.Author}, {plugin.Company}, {plugin.Url}, created {plugin.CreateDate}");
                // AlgorithmProperties is typed as object, so the window is read and written by
                // reflection through a property named AlgorithmWindow.
                object properties = plugin.AlgorithmProperties;
                PropertyInfo window = properties.GetType().GetProperty("AlgorithmWindow");
                // The optional second argument is parsed as a float before it is set, so the
                // window keeps its default unless one is given.
                if (args.Length > 1)
                    window.SetValue(properties, Number(args[1]));
                Console.WriteLine($"AlgorithmWindow = {window.GetValue(properties)}");

                // Output row i pairs records[i] with column[i], so the column is read as one value
                // per record, in input order.
                List<float> column = plugin.EvaluateAlgorithm(new SampleData(records));
                Console.WriteLine($"Chr\tPosition\tCall\t{plugin.DefaultColumnName}");
                for (int i = 0; i < records.Count; i++)
                    Console.WriteLine($"{records[i].Chromosome}\t{records[i].ChromosomePosition}\t{(GenotypeCall)records[i].Call}\t{column[i]:0.###}");
            }
            return 0;
        }

        /// <summary>
        /// Parsing uses the invariant culture, so "0.5" reads the same on any machine locale; bad
        /// text throws FormatException.
        /// </summary>
        static float Number(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
