/* MathRoutines: the native statistics that LOHPlusLibrary calls through DllImport("MathRoutines.dll"). */
#include <math.h>
#include <stdlib.h>
#include <string.h>

static int compare_doubles(const void* a, const void* b)
{
    double x = *(const double*)a, y = *(const double*)b;
    return (x > y) - (x < y);
}

static double median(double* vals, int n)
{
    qsort(vals, n, sizeof(double), compare_doubles);
    return n % 2 ? vals[n / 2] : 0.5 * (vals[n / 2 - 1] + vals[n / 2]);
}

/* standard normal CDF */
double cerrf(double z)
{
    return 0.5 * erfc(-z / sqrt(2.0));
}

/* CDF at p of the mean of n independent Uniform(0, 1) values */
double unifavg(double p, int n)
{
    double x = p * n, sum = 0, result;
    int k;
    if (x <= 0) return 0;
    if (x >= n) return 1;
    if (n > 20)
        return cerrf((p - 0.5) * sqrt(12.0 * n));
    if (x > 0.5 * n)
        return 1 - unifavg(1 - p, n);
    /* Irwin-Hall: sum over k <= x of (-1)^k (x-k)^n / (k! (n-k)!) */
    for (k = 0; k <= (int)x; k++)
    {
        double term = exp(n * log(x - k) - lgamma(k + 1.0) - lgamma(n - k + 1.0));
        sum += k % 2 ? -term : term;
    }
    result = sum < 0 ? 0 : sum;
    return result > 1 ? 1 : result;
}

double get_mean(double* vals, int n)
{
    double sum = 0;
    int i;
    for (i = 0; i < n; i++)
        sum += vals[i];
    return n > 0 ? sum / n : 0;
}

/* median absolute deviation, scaled to estimate a standard deviation */
double get_mad(double* vals, int n)
{
    double* work;
    double med, mad;
    int i;
    if (n <= 0) return 0;
    work = malloc(n * sizeof(double));
    memcpy(work, vals, n * sizeof(double));
    med = median(work, n);
    for (i = 0; i < n; i++)
        work[i] = fabs(vals[i] - med);
    mad = median(work, n);
    free(work);
    return 1.4826 * mad;
}

static const double* sort_keys;

static int compare_index(const void* a, const void* b)
{
    return compare_doubles(&sort_keys[*(const int*)a], &sort_keys[*(const int*)b]);
}

/* Benjamini-Hochberg adjustment in place */
void adjustp(double* pvals, int n)
{
    int* order = malloc(n * sizeof(int));
    double running = 1;
    int i;
    for (i = 0; i < n; i++)
        order[i] = i;
    sort_keys = pvals;
    qsort(order, n, sizeof(int), compare_index);
    for (i = n - 1; i >= 0; i--)
    {
        double adjusted = pvals[order[i]] * n / (i + 1);
        if (adjusted < running) running = adjusted;
        pvals[order[i]] = running;
    }
    free(order);
}

static double log_choose(int n, int k)
{
    return lgamma(n + 1.0) - lgamma(k + 1.0) - lgamma(n - k + 1.0);
}

/* one-sided Fisher exact test of [[a, b], [c, d]]: P(X >= a) with the margins fixed */
double fisher(int a, int b, int c, int d)
{
    int row = a + b, col = a + c, total = a + b + c + d;
    int max_x = row < col ? row : col;
    double p = 0;
    int x;
    for (x = a; x <= max_x; x++)
        p += exp(log_choose(row, x) + log_choose(total - row, col - x) - log_choose(total, col));
    return p > 1 ? 1 : p;
}

/* robust line y = coef[0] + coef[1] * x by iteratively reweighted least squares (Tukey bisquare) */
void fit_line_irls(double* x, double* y, int n, double* coef)
{
    double* w = malloc(n * sizeof(double));
    double* resid = malloc(n * sizeof(double));
    int i, iter;
    for (i = 0; i < n; i++)
        w[i] = 1;
    coef[0] = 0;
    coef[1] = 1;
    for (iter = 0; iter < 50; iter++)
    {
        double sw = 0, sx = 0, sy = 0, sxx = 0, sxy = 0, scale, a, b;
        int converged;
        for (i = 0; i < n; i++)
        {
            sw += w[i]; sx += w[i] * x[i]; sy += w[i] * y[i];
            sxx += w[i] * x[i] * x[i]; sxy += w[i] * x[i] * y[i];
        }
        if (sw <= 0 || sw * sxx - sx * sx == 0) break;
        b = (sw * sxy - sx * sy) / (sw * sxx - sx * sx);
        a = (sy - b * sx) / sw;
        converged = iter > 0 && fabs(a - coef[0]) < 1e-10 * (1 + fabs(a)) && fabs(b - coef[1]) < 1e-10 * (1 + fabs(b));
        coef[0] = a; coef[1] = b;
        if (converged) break;
        for (i = 0; i < n; i++)
            resid[i] = y[i] - a - b * x[i];
        scale = 4.685 * get_mad(resid, n);
        if (scale <= 0) break;
        for (i = 0; i < n; i++)
        {
            double u = resid[i] / scale;
            w[i] = fabs(u) < 1 ? (1 - u * u) * (1 - u * u) : 0;
        }
    }
    free(w);
    free(resid);
}
