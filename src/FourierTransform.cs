/*
 * Computes a discrete Fourier transform with an iterative radix-2 scheme over a small complex
 * number type. FFT copies the input and reorders it by bit-reversed index, using BitReverse for
 * the reordering. It then merges sub-transforms of size 2, 4, 8 and so on in place. The result is
 * not scaled by the length.
 */
using System;
using UnityEngine;


/// <summary>
/// The operators return new instances and never change their operands.
/// </summary>
public class Complex
{
    private double real, imaginary;

    public Complex(double real, double imaginary)
    {
        this.real = real;
        this.imaginary = imaginary;
    }

    public static Complex operator +(Complex c1, Complex c2)
    {
        return new Complex(c1.real + c2.real, c1.imaginary + c2.imaginary);
    }

    public static Complex operator -(Complex c1, Complex c2)
    {
        return new Complex(c1.real - c2.real, c1.imaginary - c2.imaginary);
    }

    public static Complex operator *(Complex c1, double n)
    {
        return new Complex(c1.real * n, c1.imaginary * n);
    }

    public static Complex operator /(Complex c1, double n)
    {
        return new Complex(c1.real / n, c1.imaginary / n);
    }

    public static Complex operator *(Complex c1, Complex c2)
    {
        // (a+bi)(c+di) = (ac−bd) + (ad+bc)i.
        return new Complex(c1.real * c2.real - c1.imaginary * c2.imaginary, c1.real * c2.imaginary + c1.imaginary * c2.real);
    }

    public double Magnitude()
    {
        return Math.Sqrt(real * real + imaginary * imaginary);
    }
}

public class FourierTransform
{
    public static Complex[] FFT(Complex[] input)
    {
        Complex[] output = new Complex[input.Length];
        Array.Copy(input, output, input.Length);

        Debug.Log("FFT started on " + output.Length + " data.");
        
        // bits is the floor of log2 of the length, so the input length is expected to be a power
        // of two; a length of 8 gives 3.
        int bits = (int)Math.Log(output.Length, 2.0);
        for (int j = 1; j < output.Length; j++)
        {
            int swapPos = BitReverse(j, bits);
            // Each pair is met twice, once from each end. Swapping only when the partner is higher
            // exchanges each pair once; index 0 always maps to itself.
            if (swapPos <= j)
            {
                continue;
            }
            var temp = output[j];
            output[j] = output[swapPos];
            output[swapPos] = temp;
        }
        
        // N is the size of the sub-transforms being merged, i is the start of each block, and k is
        // the offset within its first half.
        for (int N = 2; N <= output.Length; N <<= 1)
        {
            for (int i=0; i < output.Length; i += N)
            {
                for (int k=0; k < N / 2; k++)
                {
                    int evenIndex = i + k;
                    int oddIndex = i + k + (N / 2);
                    try
                    { 
                        var even = output[evenIndex];
                        var odd = output[oddIndex];
                        
                        // The twiddle factor e^(−2πik/N) is applied to the odd half before the
                        // butterfly.
                        double term = -2 * Math.PI * k / N;
                        Complex exp = new Complex(Math.Cos(term), Math.Sin(term)) * odd;
                        
                        output[evenIndex] = even + exp;
                        output[oddIndex] = even - exp;
                    }
                    catch (Exception)
                    {
                        throw new ArgumentException("Trying to access index " + oddIndex + " on " + output.Length + ": the length must be a power of two.");
                    }
                }
            }
        }
        return output;
    }
    
    public static int BitReverse(int n, int bits)
    {
        // reversedN starts as n and gains n's bits in reverse order at the bottom; the final shift
        // and mask drop the original high bits. For n=6 (110) and bits=3, it grows to 27, and 27 &
        // 7 = 3 (011).
        int reversedN = n;
        int count = bits - 1;

        n >>= 1;
        while (n > 0)
        {
            reversedN = (reversedN << 1) | (n & 1);
            count--;
            n >>= 1;
        }

        return ((reversedN << count) & ((1 << bits) - 1));
    }
}
