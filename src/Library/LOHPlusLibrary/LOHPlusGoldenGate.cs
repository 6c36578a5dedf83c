/*
 * Compares a condition sample with a normal reference, locus by locus and over genomic windows,
 * for loss-of-heterozygosity calls. For two-channel and one-channel signal, SetVariationModel fits
 * a line mapping condition signal onto normal signal, rewrites the input arrays in place with it,
 * and keeps spreads from get_mad. The p-value methods then scale new differences by those spreads
 * before calling cerrf. Write and Read save and restore that fitted state in one fixed order.
 * LohPlusStatistical instead keeps per-locus het rates and scans windows inside each chromosome to
 * score regions, average values and estimate copy number.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
namespace LohPlus
{
    public struct GenomePosition
    {
        public int chr;
        public int coord;
        public GenomePosition(int chr_id, int chr_coord)
        {
            chr = chr_id;
            coord = chr_coord;
        }
    };
    /**
     * This class is used in GoldenGate chips 
     */
    public partial class LohPlusGoldenGate
    {
        /// <summary>
        /// Genotype codes shared by the models; AB is 2 and BB is 1, and any other value counts as
        /// uncalled.
        /// </summary>
        public static int AA = 0;
        public static int BB = 1;
        public static int AB = 2;
        /// <summary>
        /// The _mad fields hold get_mad spreads; each M/B pair is the multiplier and offset of a
        /// channel map, _grn/_red for the normal sample and _cgrn/_cred for the condition sample.
        /// </summary>
        double _mad_beta=0;
        double _mad_aa=0;
        double _mad_bb=0;
        double _grn_M=0;
        double _grn_B=0;
        double _red_M=0;
        double _red_B=0;
        double _cgrn_M=0;
        double _cgrn_B=0;
        double _cred_M=0;
        double _cred_B=0;
        [DllImport("MathRoutines.dll")]
        static extern unsafe void fit_line_irls(double* x, double* y, int n, double* coef);
        [DllImport("MathRoutines.dll")]
        static extern double cerrf(double zval);
        [DllImport("MathRoutines.dll")]
        static extern unsafe double get_mad(double* vals, int n);
        public LohPlusGoldenGate()
        {
            _mad_beta = 0;
            _mad_bb = 0;
            _mad_aa = 0;
            _grn_M = 0;
            _grn_B = 0;
            _red_M = 0;
            _red_B = 0;
            _cgrn_M = 0;
            _cgrn_B = 0;
            _cred_M = 0;
            _cred_B = 0;
        }

        /// <summary>
        /// Field order must match Read exactly, with _mad_aa, _mad_bb and _mad_beta first, whatever
        /// their declaration order.
        /// </summary>
        public void Write(BinaryWriter bw)
        {
            bw.Write(_mad_aa);
            bw.Write(_mad_bb);
            bw.Write(_mad_beta);
            bw.Write(_grn_M);
            bw.Write(_grn_B);
            bw.Write(_red_M);
            bw.Write(_red_B);
            bw.Write(_cgrn_M);
            bw.Write(_cgrn_B);
            bw.Write(_cred_M);
            bw.Write(_cred_B);
        }

        public void Read(BinaryReader br)
        {
            _mad_aa = br.ReadDouble();
            _mad_bb = br.ReadDouble();
            _mad_beta = br.ReadDouble();
            _grn_M = br.ReadDouble();
            _grn_B = br.ReadDouble();
            _red_M = br.ReadDouble();
            _red_B = br.ReadDouble();
            _cgrn_M = br.ReadDouble();
            _cgrn_B = br.ReadDouble();
            _cred_M = br.ReadDouble();
            _cred_B = br.ReadDouble();
        }

        /// <summary>
        /// Normal and cond each hold green in element 0 and red in element 1, mapped by the stored
        /// coefficients first. AB compares log ratios scaled by _mad_beta. BB uses the red relative
        /// difference, for example xrt 1.2 and xrn 0.8 give 0.4/2.0 = 0.2 before dividing by
        /// _mad_bb. Any other code takes the green AA branch.
        /// </summary>
        public double GetLohPvalue(double[] normal, double[] cond, int genotype)
        {
            double p_value;
            double xgn = normal[0] * _grn_M + _grn_B;
            double xrn = normal[1] * _red_M + _red_B;
            double xgt = cond[0] * _cgrn_M + _cgrn_B;
            double xrt = cond[1] * _cred_M + _cred_B;
            double beta;
            if (genotype == AB)
            {
                beta = Math.Log(xrn)/Math.Log(xrn*xgn);
                beta -= Math.Log(xrt) / Math.Log(xrt*xgt);
                beta /= _mad_beta;
                p_value = cerrf(beta);
            }
            else if (genotype == BB)
            {
                beta = (xrt - xrn) / (xrt + xrn);
                p_value = cerrf(beta / _mad_bb);
            }
            else
            {
                beta = (xgt - xgn) / (xgt + xgn);
                p_value = cerrf(beta / _mad_aa);
            }
            return p_value;
        }

        /// <summary>
        /// Row 0 is green and row 1 red, one column per locus; values are overwritten in place.
        /// </summary>
        void xform(double[,] vals, double grn_m, double grn_b, double red_m, double red_b)
        {
            int n = vals.GetLength(1);
            for (int i = 0; i < n; i++)
            {
                vals[0, i] = grn_m * vals[0, i] + grn_b;
                vals[1, i] = red_m * vals[1, i] + red_b;
            }
        }

        // The normal is the reference; each channel of cond is fitted onto the same channel of normal over the called loci.
        unsafe void GetNormCoef(double[,] normal, double[,] cond, int[] genotype, double[,] normal_coef, double[,] cond_coef)
        {
            int n = normal.GetLength(1);
            double[] x = new double[n];
            double[] y = new double[n];
            double[] coef = new double[2];
            for (int channel = 0; channel < 2; channel++)
            {
                // Only AA, AB or BB loci enter the fit; they are packed from index 0, so n_called
                // is the number of points passed.
                int n_called = 0;
                for (int i = 0; i < n; i++)
                {
                    if (genotype[i] == AA || genotype[i] == AB || genotype[i] == BB)
                    {
                        x[n_called] = cond[channel, i];
                        y[n_called] = normal[channel, i];
                        n_called++;
                    }
                }
                fixed (double* x_ptr = &x[0], y_ptr = &y[0], coef_ptr = &coef[0])
                {
                    fit_line_irls(x_ptr, y_ptr, n_called, coef_ptr);
                }
                // The normal map is pinned to offset 0 and multiplier 1, so only the condition
                // channels are rescaled; index 0 holds the offset and index 1 the multiplier.
                normal_coef[channel, 0] = 0;
                normal_coef[channel, 1] = 1;
                cond_coef[channel, 0] = coef[0];
                cond_coef[channel, 1] = coef[1];
            }
        }

        /// <summary>
        /// Both input arrays are transformed in place, so callers lose their raw signal after this
        /// call.
        /// </summary>
        public unsafe void SetVariationModel(double[,] normal, double[,] cond, int[] genotype)
        {
            double[,] normal_coef = new double[2, 2];
            double[,] cond_coef = new double[2, 2];
            GetNormCoef(normal, cond, genotype, normal_coef, cond_coef);
            _grn_M = normal_coef[0, 1]; _grn_B = normal_coef[0, 0];
            _red_M = normal_coef[1, 1]; _red_B = normal_coef[1, 0];

            _cgrn_M = cond_coef[0, 1]; _cgrn_B = cond_coef[0, 0];
            _cred_M = cond_coef[1, 1]; _cred_B = cond_coef[1, 0];

            xform(normal, _grn_M, _grn_B, _red_M, _red_B);
            xform(cond, _cgrn_M, _cgrn_B, _cred_M, _cred_B);

            int n = normal.GetLength(1);
            double[] lrr = new double[n];
            double[] beta_aa = new double[n];
            double[] beta_bb = new double[n];

            int n_aa = 0, n_bb = 0;
            for (int i = 0; i < n; i++)
            {
                // This log-ratio difference is formed for every locus, called or not, and
                // _mad_beta is taken over all n of them.
                lrr[i] = Math.Log(normal[1, i]) / Math.Log(normal[1, i] * normal[0, i]);
                lrr[i] -= Math.Log(cond[1, i]) / Math.Log(cond[1, i] * cond[0, i]);
                // Only the first n_aa and n_bb entries are filled, and only those counts are
                // passed to get_mad.
                if (genotype[i] == LohPlusGoldenGate.AA)
                {
                    beta_aa[n_aa] = (cond[0, i] - normal[0, i])/(cond[0,i]+normal[0,i]);
                    n_aa++;
                }

                if (genotype[i] == LohPlusGoldenGate.BB)
                {
                    beta_bb[n_bb] = (cond[1, i] - normal[1, i])/(cond[1,i]+normal[1,i]);
                    n_bb++;
                }

            }
            fixed (double* lrr_ptr = &lrr[0], beta_aa_ptr = &beta_aa[0], beta_bb_ptr = &beta_bb[0])
            {
                _mad_beta = get_mad(lrr_ptr, n);
                _mad_aa = get_mad(beta_aa_ptr, n_aa);
                _mad_bb = get_mad(beta_bb_ptr, n_bb);
            }
        }
    }



    /**
     * This class is used in Infinum ll Chip
     */
    public class LohPlusInf
    {

        /// <summary>
        /// _coef_A multiplies and _coef_B offsets condition signal, as fitted by SetVariationModel;
        /// _mad scales beta in the p-value methods.
        /// </summary>
        double _var_slope;
        double _var_bgnd;
        double _coef_A;
        double _coef_B;
        double _mad;
        [DllImport("MathRoutines.dll")]
        static extern unsafe void fit_line_irls(double* x, double* y, int n, double* coef);
        [DllImport("MathRoutines.dll")]
        static extern double cerrf(double zval);
        [DllImport("MathRoutines.dll")]
        static extern double unifavg(double p, int N);
        [DllImport("MathRoutines.dll")]
        static extern double tdist(int df, double tval);
        [DllImport("MathRoutines.dll")]
        static extern unsafe double get_mad(double* vals, int n);
        [DllImport("MathRoutines.dll")]
        static extern double fisher(int a, int b, int c, int d);

        /// <summary>
        /// Starts as the identity map (multiplier 1, offset 0) with zero spread until
        /// SetVariationModel or Read runs.
        /// </summary>
        public LohPlusInf()
        {
            _var_slope = 0;
            _var_bgnd = 0;
            _coef_A = 1;
            _coef_B = 0;
            _mad = 0;
        }

        public void Write(BinaryWriter bw)
        {
            bw.Write(_var_slope);
            bw.Write(_var_bgnd);
            bw.Write(_coef_A);
            bw.Write(_coef_B);
            bw.Write(_mad);
        }

        public void Read(BinaryReader br)
        {
            _var_slope = br.ReadDouble();
            _var_bgnd = br.ReadDouble();
            _coef_A = br.ReadDouble();
            _coef_B = br.ReadDouble();
            _mad = br.ReadDouble();
        }

        /// <summary>
        /// Condition is x and normal is y, so coef[1] becomes the multiplier and coef[0] the
        /// offset; with A 0.5 and B 0.1, a cond value of 2.0 becomes 1.1. Cond is rewritten before
        /// beta is computed.
        /// </summary>
        public unsafe void SetVariationModel(double[] normal, double[] cond)
        {
            int n = normal.Length;
            double[] coef = new double[2];
            double[] beta = new double[n];
            fixed (double* normal_ptr = &normal[0], cond_ptr = &cond[0], coef_ptr = &coef[0])
            {
                fit_line_irls(cond_ptr, normal_ptr, n, coef_ptr);
            }
            _coef_A = coef[1];
            _coef_B = coef[0];
            xform(cond, _coef_A, _coef_B);
            for (int i = 0; i < n; i++)
                beta[i] = (cond[i] - normal[i]) / (cond[i] + normal[i]);
            fixed (double* beta_ptr = &beta[0])
            {
                _mad = get_mad(beta_ptr, n);
            }
        }

        /// <summary>
        /// Averages cerrf over loci position to position+nsnps-1, which must lie inside both
        /// arrays, and passes the mean and count to unifavg.
        /// </summary>
        public double GetLohRegionPvalue(double[] normal_sig, double[] cond_sig, int position, int nsnps)
        {
            double pvalue = 0;
            int max_i = position + nsnps;
            for (int i = position; i < max_i; i++)
            {
                double beta = (cond_sig[i] - normal_sig[i]) / (cond_sig[i] + normal_sig[i]);
                pvalue += cerrf(beta / _mad);
            }
            pvalue /= nsnps;
            return unifavg(pvalue, nsnps);
        }

        public double GetLohRegionPvalueFisher(bool[] selected, int position, int nsnps, int Nselected)
        {
            int n = 0;
            int max_i = position + nsnps;
            for (int i = position; i < max_i; i++)
            {
                if (selected[i]) n++;
            }
            // The 2x2 table is selected-inside, unselected-inside, selected-outside,
            // unselected-outside; 100 loci, 20 selected and a 10-locus window holding 6 give 6, 4,
            // 14, 76.
            return fisher(n, nsnps - n, Nselected - n, selected.Length - Nselected - nsnps + n);
        }

        public double GetLohPvalue(double normal_sig, double cond_sig)
        {
            double beta = (cond_sig - normal_sig) / (cond_sig + normal_sig);
            double pvalue = cerrf(beta / _mad);
            // Folds to a two-sided value: 0.9 gives 0.2 and 0.3 gives 0.6.
            pvalue = pvalue > 0.5 ? 2 * (1 - pvalue) : 2 * pvalue;
            return pvalue;
        }

        void xform(double[] vals, double a, double b)
        {
            int n = vals.Length;
            for (int i = 0; i < n; i++)
            {
                vals[i] = a * vals[i] + b;
            }
        }
    }

    public class LohPlusStatistical
    {
        public static int AA = 0;
        public static int BB = 1;
        public static int AB = 2;
        /// <summary>
        /// Probability that getLohRegionScores gives an AB call in its window term; homozygous
        /// calls get 1 minus it.
        /// </summary>
        double _errorrate = 0.001;
        double _delta_var;
        /// <summary>
        /// Locus count from SetVariationModel; the window methods loop this many times, so their
        /// arrays must be at least this long.
        /// </summary>
        int _nloci;
        double[] _hetrate;

        [DllImport("MathRoutines.dll")]
        static extern unsafe double get_mad(double* vals, int n);
        [DllImport("MathRoutines.dll")]
        static extern unsafe double get_mean(double* vals, int pos);
        [DllImport("MathRoutines.dll")]
        static extern double cerrf(double zval);
        [DllImport("MathRoutines.dll")]
        static extern void adjustp(double[] pvals, int n);
        [DllImport("MathRoutines.dll")]
        static extern double fisher(int a, int b, int c, int d);
        [DllImport("MathRoutines.dll")]
        static extern unsafe void fit_line_irls(double* x, double* y, int n, double* coef);
        [DllImport("MathRoutines.dll")]
        static extern double unifavg(double val, int n);

        /// <summary>
        /// Only the row count and column 6 are read; the cluster columns are ignored here.
        /// </summary>
        public void SetVariationModel(double[,] cluster)
        {
            _nloci = cluster.GetLength(0);
            _hetrate = new double[_nloci];
            for (int i = 0; i < _nloci; i++)
                _hetrate[i] = cluster[i, 6];
        }

        public double getLocusPvalue(double R, int gt, double[] cluster)
        {
            double z = 0;
            if (gt == AA)
            {
                // The deviation term grows with the cluster mean by _delta_var; a gt other than AA
                // or AB falls to the BB columns.
                z = (R - cluster[0]) / (cluster[1] + _delta_var * cluster[0]);
            }
            else if (gt == AB)
                z = (R - cluster[2]) / (cluster[3] + _delta_var * cluster[2]);
            else
                z = (R - cluster[4]) / (cluster[5] + _delta_var * cluster[4]);
            return cerrf(z);
        }

        public void adjustLocusPvalues(double[] pvals)
        {
            adjustp(pvals, pvals.Length);
        }


        /// <summary>
        /// Here the window is the full width each side, not half. The left scan stops at the first
        /// index out of range or on another chromosome, and the ++/-- step back inside. With coords
        /// 0, 400, 900, 2000, window 1000 and i = 1, the loci 0..2 are averaged.
        /// </summary>
        public void averageLocusValues(double[] vals, int[] coord, string[] chr, int window, out double[] averaged)
        {
            int n = vals.Length;
            averaged = new double[n];
            for (int i = 0; i < n; i++)
            {

                int max_d = 0, min_d = 0;
                for (min_d = i; min_d >= 0; min_d--)
                {
                    if ((coord[i] - coord[min_d] > window) || chr[min_d] != chr[i])
                        break;
                }
                for (max_d = i; max_d < n; max_d++)
                {
                    if (coord[max_d] - coord[i] > window || chr[max_d] != chr[i])
                        break;
                }
                min_d++;
                max_d--;
                for (int j = min_d; j <= max_d; j++)
                    averaged[i] += vals[j];
                averaged[i] /= (max_d - min_d + 1);
                averaged[i] = unifavg(averaged[i], max_d - min_d + 1);

                // Folds the averaged value into a two-sided one, as 0.8 becomes 0.4.
                averaged[i] = averaged[i] < 0.5 ? 2 * averaged[i] : 2 * (1 - averaged[i]);
            }
        }

        public unsafe void getCopyNumberEstimate(int[] coord, string[] chr, int W, double[,] theta_cluster, double[,] R_cluster, double[] theta, double[] R, out int[] copy_numb)
        {
            int half_window = W / 2;
            // Normalized theta from 0 to 1 goes into 21 bins by index = n_theta*20, so 0.5 lands
            // in bin 10.
            int binsize = 21;
            int[] histo = new int[binsize];
            int n = _nloci;
            copy_numb = new int[n];

            // If a locus has the same window bounds as the one before it, it copies that result
            // without rebuilding the histogram.
            int pre_min_d = -1;
            int pre_max_d = -1;
            for (int i = 0; i < n; )
            {
                //calculate hetrate around test snp
                double hetrate = 0;
                int min_d = 0, max_d = 0;
                // The left scan counts locus i and the right scan starts at i+1, so each het rate
                // is added once.
                for (min_d = i; min_d >= 0; min_d--)
                {
                    if ((coord[i] - coord[min_d] > half_window) || chr[min_d] != chr[i])
                        break;
                    hetrate += _hetrate[min_d];
                }


                for (max_d = i + 1; max_d < n; max_d++)
                {
                    if (coord[max_d] - coord[i] > half_window || chr[max_d] != chr[i])
                        break;
                    hetrate += _hetrate[max_d];
                }
                min_d++;
                max_d--;
                //propagate copy number from last snp to this if they are in the same window
                if (pre_min_d == min_d && pre_max_d == max_d)
                {
                    copy_numb[i] = copy_numb[i - 1];
                    i++;
                    continue;
                }
                pre_min_d = min_d;
                pre_max_d = max_d;
                // A bin needs more than twice the window's mean het rate per bin to count as a
                // peak; a het-rate sum of 10.5 gives 1.0.
                float thresh = (float)(2 * hetrate / binsize);


                double[] estimate = new double[max_d - min_d + 1];
                for (int j = min_d; j <= max_d; j++)
                {
                    double n_theta = 0;

                    if (theta[j] < theta_cluster[j, 1])
                    {
                        // Theta below the AB cluster maps linearly onto 0..0.5 and above it onto
                        // 0.5..1; estimate is the log of R over the R expected by interpolating
                        // between neighboring clusters.
                        n_theta = 0.5 * (theta[j] - theta_cluster[j, 0]) / (theta_cluster[j, 1] - theta_cluster[j, 0]);
                        estimate[j - min_d] = Math.Log(R[j] / ((1 - 2 * n_theta) * R_cluster[j, 0] + 2 * n_theta * R_cluster[j, 1]));
                    }
                    else
                    {
                        n_theta = 0.5 + 0.5 * (theta[j] - theta_cluster[j, 1]) / (theta_cluster[j, 2] - theta_cluster[j, 1]);
                        estimate[j - min_d] = Math.Log(R[j] / ((1 - n_theta) * 2 * R_cluster[j, 1] + 2 * (n_theta - 0.5) * R_cluster[j, 2]));
                    }
                    // A NaN or infinite n_theta skips the histogram, but its estimate entry is
                    // already written and still enters the mean.
                    if (double.IsNaN(n_theta) || double.IsInfinity(n_theta))
                        continue;

                    if (n_theta < 0) n_theta = 0;
                    if (n_theta > 1) n_theta = 1;
                    int index = (int)(n_theta * (binsize - 1));
                    histo[index]++;
                }

                // find peaks for diff copy
                bool hasDecreased = false;
                int peak = 0;
                int peak1 = 0, peak2 = 0;

                // Counts local maxima above thresh, with bins 0 and 20 allowed as edge peaks;
                // hasDecreased turns true on a rise and false on a fall, so flat tops count once.
                if (histo[0] > histo[1] && histo[0] > thresh) peak++;
                for (int j = 1; j < binsize - 1; j++)
                {
                    if (histo[j] > thresh && histo[j] >= histo[j - 1] && histo[j] > histo[j + 1])
                    {
                        if ((histo[j] == histo[j - 1] && hasDecreased == true) || histo[j] > histo[j - 1]) peak++;
                        // peak1 and peak2 record the bins of the second and third peaks, used for
                        // higher copy numbers.
                        if (peak == 2) peak1 = j;
                        if (peak == 3) peak2 = j;

                    }
                    // allow equal signal
                    if (histo[j] > histo[j - 1])
                        hasDecreased = true;
                    else if (histo[j] < histo[j - 1])
                        hasDecreased = false;

                }


                double LRR = 0;
                fixed (double* ptr = &estimate[0])
                {
                    LRR = get_mean(ptr, max_d - min_d + 1);
                }

                // The mean log ratio must pass -0.1 or 0.1 before a two- or four-peak window gets
                // a call.
                bool isLog2TestLower = (LRR < -0.1);
                bool isLog2TestHigher = (LRR > 0.1);
                if ((histo[binsize - 1] > thresh) && (histo[binsize - 2] < histo[binsize - 1] || (histo[binsize - 2] == histo[binsize - 1] && hasDecreased == true))) peak++;
                // Three peaks call 2 copies. With four peaks and high LRR, peaks at bins 7 and 13
                // give (20/7 + 20/7)/2 + 0.5 = 3.36, stored as 3. int.MinValue marks no call.
                if (peak == 3) copy_numb[i] = 2;
                if (peak == 2)
                {
                    if (isLog2TestLower)
                        copy_numb[i] = 1;
                    else
                        copy_numb[i] = int.MinValue;
                }
                if (peak == 4)
                {
                    if (isLog2TestHigher)
                        copy_numb[i] = (int)(((float)(binsize - 1) / peak1 + (float)(binsize - 1) / (binsize - 1 - peak2)) / 2 + .5f);
                    else if (isLog2TestLower)
                        copy_numb[i] = 1;
                    else
                        copy_numb[i] = int.MinValue;
                }
                if (peak > 4 || peak < 2) copy_numb[i] = int.MinValue;

                // The histogram is shared across loci, so it must be emptied before the next
                // window.
                Array.Clear(histo, 0, binsize);
                if (copy_numb[i] == int.MinValue)
                {
                    i++;
                    continue;
                }
                int k;
                // A call is copied to following loci on the same chromosome within half_window/10,
                // which is 50000 for W = 1000000, and i jumps past them.
                for (k = i; k < n; k++)
                {
                    if ((chr[i] != chr[k]) || (coord[k] > (coord[i] + half_window / 10))) break;
                    copy_numb[k] = copy_numb[i];
                }
                i = k;
            }
        }

        /// <summary>
        /// For each locus, loci on its chromosome within W/2 each side give two log10 likelihoods;
        /// their difference goes in scores.
        /// </summary>
        public void getLohRegionScores(int[] gt, int[] coord, string[] chr, int W, out double[] scores)
        {

            int half_window = W / 2;
            int n = _nloci;
            scores = new double[n];

            for (int i = 0; i < n; )
            {
                int min_d = 0, max_d = 0;
                for (min_d = i; min_d >= 0; min_d--)
                {
                    if ((coord[i] - coord[min_d] > half_window) || chr[min_d] != chr[i])
                        break;
                }

                for (max_d = i; max_d < n; max_d++)
                {
                    if (coord[max_d] - coord[i] > half_window || chr[max_d] != chr[i])
                        break;
                }
                min_d++;
                max_d--;
                double log_prob_hetrate = 0;
                double log_prob_window = 0;
                for (int j = min_d; j <= max_d; j++)
                {

                    // An AB call with het rate 0.5 adds log10(0.001) - log10(0.5) = -2.70; a
                    // homozygous call adds about 0.30. Runs of homozygous calls raise the score,
                    // and calls coded -1 add nothing.
                    if (gt[j] == LohPlusStatistical.AB)
                    {
                        // The guards keep Log10 away from zero, leaving out AB calls at rate 0 and
                        // homozygous calls at rate 1.
                        if (_hetrate[j] > 0)
                        {
                            log_prob_window += Math.Log10(_errorrate);
                            log_prob_hetrate += Math.Log10(_hetrate[j]);
                        }
                    }
                    else if (gt[j] == LohPlusStatistical.AA || gt[j] == LohPlusStatistical.BB)
                    {
                        if (_hetrate[j] < 1)
                        {
                            log_prob_window += Math.Log10(1 - _errorrate);
                            log_prob_hetrate += Math.Log10(1 - _hetrate[j]);
                        }
                    }
                }

                scores[i] = log_prob_window - log_prob_hetrate;
                for (int j = i; j < n; j++)
                {
                    if ((chr[i] != chr[j]) || (coord[j] > (coord[i] + half_window / 10))) break;
                    scores[j] = scores[i];
                }
                i++;


            }

        }
    }
}
