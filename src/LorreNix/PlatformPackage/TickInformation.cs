using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace LorreNix.PlatformPackage
{
    /// <summary>
    /// Class that represents Platform Messages exchange between hardware and the rest of the modules (Analysis Tools, consumer solutions)
    /// </summary>
    [Serializable]
    public class TickInformation
    {
        /// <summary>
        /// SMP Tick
        /// </summary>
        [NonSerialized, JsonIgnore]
        public int ticks;

        /// <summary>
        /// Current DateTime when TickInformation object is created.
        /// </summary>
        [NonSerialized, JsonIgnore]
        public DateTime realTime;

        /// <summary>
        /// Amplitude of FrontLeft actuator
        /// </summary>
        public float frontLeft;

        /// <summary>
        /// Amplitude of FrontRight actuator
        /// </summary>
        public float frontRight;

        /// <summary>
        /// Amplitude of RearLeft actuator
        /// </summary>
        public float rearLeft;

        /// <summary>
        /// Amplitude of RearRight actuator
        /// </summary>
        public float rearRight;

        /// <summary>
        /// Empty TickInformation constructor that initializes to zero all amplifiers. It is mainly used in the framework.
        /// </summary>
        public TickInformation()
        {
            realTime = DateTime.Now;
            ticks = 0;
            frontLeft = 0;
            frontRight = 0;
            rearLeft = 0;
            rearRight = 0;
        }

        /// <summary>
        /// TickInformation constructor that initializes the message with only the amplifiers data.
        /// </summary>
        /// <param name="frontLeft">Amplitude of FrontLeft actuator</param>
        /// <param name="frontRight">Amplitude of FrontRight actuator</param>
        /// <param name="rearLeft">Amplitude of RearLeft actuator</param>
        /// <param name="rearRight">Amplitude of RearRight actuator</param>
        public TickInformation(float frontLeft, float frontRight, float rearLeft, float rearRight)
        {
            realTime = DateTime.Now;
            ticks = 0;
            this.frontLeft = frontLeft;
            this.frontRight = frontRight;
            this.rearLeft = rearLeft;
            this.rearRight = rearRight;
        }

        /// <summary>
        /// TickInformation constructor that initializes the message with all available data.
        /// </summary>
        /// <param name="realTime">Real time when the packet arrived to the computer.</param>
        /// <param name="ticks">SMP Tick</param>
        /// <param name="frontLeft">Amplitude of FrontLeft actuator</param>
        /// <param name="frontRight">Amplitude of FrontRight actuator</param>
        /// <param name="rearLeft">Amplitude of RearLeft actuator</param>
        /// <param name="rearRight">Amplitude of RearRight actuator</param>
        public TickInformation(DateTime realTime, int ticks, float frontLeft, float frontRight, float rearLeft, float rearRight)
        {
            this.realTime = realTime;
            this.ticks = ticks;
            this.frontLeft = frontLeft;
            this.frontRight = frontRight;
            this.rearLeft = rearLeft;
            this.rearRight = rearRight;
        }

        /// <summary>
        /// Copy constructor for TickInformation.
        /// </summary>
        /// <param name="other"></param>
        public TickInformation(TickInformation other)
        {
            realTime = other.realTime;
            ticks = other.ticks;
            frontLeft = other.frontLeft;
            frontRight = other.frontRight;
            rearLeft = other.rearLeft;
            rearRight = other.rearRight;
        }

        /// <summary>
        /// TickInformation constructor that initializes the Tick information from a list of Hexadecimal string (8). It takes only the Tick from the packet.
        /// Used for tick counting purpose
        /// </summary>
        /// <param name="hexList">List of hexadecimal strings from a data packet</param>
        /// <param name="previousTick">Tick of the previous packet, -1 if there is none. Updated with the tick of this packet.</param>
        /// <param name="previousDate">Date of the previous packet. The real time is calculated from it by adding the milliseconds of the elapsed ticks. Updated with the current date.</param>
        public TickInformation(List<string> hexList, ref int previousTick, ref DateTime previousDate)
        {
            if (previousTick == -1)
            {
                previousTick = GetValueFromInformation(hexList, 3, 2);
                previousDate = DateTime.Now;
            }
            ticks = GetValueFromInformation(hexList, 3, 2);
            this.realTime = previousDate.AddMilliseconds(((18761 + ticks - previousTick) % 18761) * TickToMillisecond);
            this.frontLeft = GetValueFromInformation(hexList, 14, 3) / 10000f;
            this.frontRight = GetValueFromInformation(hexList, 11, 3) / 10000f;
            this.rearLeft = GetValueFromInformation(hexList, 5, 3) / 10000f;
            this.rearRight = GetValueFromInformation(hexList, 8, 3) / 10000f;

            previousTick = ticks;
            previousDate = DateTime.Now;
        }

        /// <summary>
        /// TickInformation constructor that initializes the message with the information set directly from a data packet split into list of hexadecimal string (8).
        /// </summary>
        /// <param name="hexList">List of hexadecimal strings from a data packet</param>
        public TickInformation(List<string> hexList)
        {
            ticks = GetValueFromInformation(hexList, 3, 2);
            realTime = System.DateTime.Now;
            this.frontLeft = GetValueFromInformation(hexList, 14, 3) / 10000f;
            this.frontRight = GetValueFromInformation(hexList, 11, 3) / 10000f;
            this.rearLeft = GetValueFromInformation(hexList, 5, 3) / 10000f;
            this.rearRight = GetValueFromInformation(hexList, 8, 3) / 10000f;
        }

        /// <summary>
        /// Converts the hexadecimal string (8) to an integer from the given starting index with the given number of values.
        /// <para>
        /// <b>Remark : </b> Might be changed in the future if we can refactor any data packet to only hexadecimal string array (2) and directly uses BitConverter.toInt16
        /// </para>
        /// </summary>
        /// <param name="information">List of all hexadecimal strings from a data packet</param>
        /// <param name="startIndex">Starting index of our data</param>
        /// <param name="count">Numbers of hexadecimal strings (8) to concatenate and then convert to util integer</param>
        /// <returns>The integer contained in the hexadecimal strings</returns>
        private int GetValueFromInformation(List<string> information, int startIndex, int count)
        {
            return int.Parse(string.Join("", information.GetRange(startIndex, count)), NumberStyles.AllowHexSpecifier | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite);
        }

        /// <summary>
        /// Gets the age of this instance
        /// </summary>
        /// <returns></returns>
        public TimeSpan GetAge()
        {
            return DateTime.Now - realTime;
        }

        /// <summary>
        /// Gets the SMP tick constant conversion to our milliseconds DateTime system.
        /// </summary>
        public static float TickToMillisecond => 0.010660413f;

        /// <summary>
        /// Gets sum of all amplifiers between the front pair, back pair, left pair and right pair according to the given PlatformTickInformationFlag.
        /// </summary>
        /// <param name="flag">Combination of flag to focus on pair of amplifiers.</param>
        /// <returns>Sum of intensity of the amplifiers.</returns>
        public float GetWeight(PlatformWeightFlag flag)
        {
            float weight = 0;
            if (CheckFlag(flag, PlatformWeightFlag.FrontLeft)) weight += frontLeft;
            if (CheckFlag(flag, PlatformWeightFlag.FrontRight)) weight += frontRight;
            if (CheckFlag(flag, PlatformWeightFlag.RearLeft)) weight += rearLeft;
            if (CheckFlag(flag, PlatformWeightFlag.RearRight)) weight += rearRight;
            return weight;
        }

        /// <summary>
        /// Check if the combination of flags contains the needed flag.
        /// </summary>
        /// <param name="flag">Combination of flags.</param>
        /// <param name="needed">Needed combination to return true or false.</param>
        /// <returns><c>true</c> if <paramref name="flag"/> has the needed flag in it</returns>
        private bool CheckFlag(PlatformWeightFlag flag, PlatformWeightFlag needed)
        {
            return (flag & needed) != 0;
        }

        /// <summary>
        /// Gets new TickInformation that is the addiction of all amplitude declared in both TickInformation.
        /// </summary>
        /// <param name="t">Current TickInformation</param>
        /// <param name="u">The other TickInformation</param>
        /// <returns>The addiction of them</returns>
        public static TickInformation operator +(TickInformation t, TickInformation u)
        {
            if (t == null && u == null) return new TickInformation();
            else if (t == null) return u;
            else if (u == null) return t;

            return new TickInformation(t.realTime, t.ticks, t.frontLeft + u.frontLeft,
                t.frontRight + u.frontRight, t.rearLeft + u.rearLeft, t.rearRight + u.rearRight);
        }

        /// <summary>
        /// Gets new TickInformation that is the substract of all amplitude declared in both TickInformation.
        /// </summary>
        /// <param name="t">Current TickInformation</param>
        /// <param name="u">The other TickInformation</param>
        /// <returns>The substract of them</returns>
        public static TickInformation operator -(TickInformation t, TickInformation u)
        {
            return t + u * -1f;
        }

        /// <summary>
        /// Gets new TickInformation that contains the current TickInformation multiplied by ascalar.
        /// </summary>
        /// <param name="t">Current TickInformation</param>
        /// <param name="n">The scalar var</param>
        /// <returns>The multiplication of our TickInformation by the scalar</returns>
        public static TickInformation operator *(TickInformation t, float n)
        {
            if (t == null) return new TickInformation();

            return new TickInformation(t.realTime, t.ticks, t.frontLeft * n,
                t.frontRight * n, t.rearLeft * n, t.rearRight * n);
        }

        /// <summary>
        /// Gets new TickInformation that contains the current TickInformation divided by ascalar.
        /// </summary>
        /// <param name="t">Current TickInformation</param>
        /// <param name="n">The scalar var</param>
        /// <returns>The division of our TickInformation by the scalar</returns>
        public static TickInformation operator /(TickInformation t, float n)
        {
            return t * (1 / n);
        }

        /// <summary>
        /// Gets new TickInformation that contains the current TickInformation multiplied by ascalar. Inverse of the function for commutative purpose.
        /// </summary>
        /// <param name="n">The scalar var</param>
        /// <param name="t">Current TickInformation</param>
        /// <returns>The multiplication of our TickInformation by the scalar</returns>
        public static TickInformation operator *(float n, TickInformation t)
        {
            return new TickInformation(t.realTime, t.ticks, t.frontLeft * n,
                t.frontRight * n, t.rearLeft * n, t.rearRight * n);
        }

        public float GetTotalWeight()
        {
            return frontLeft + frontRight + rearLeft + rearRight;
        }

        public override string ToString()
        {
            return $"TickInformation{{{ticks}; {frontLeft}; {frontRight}; {rearLeft}; {rearRight}}}";
        }
    }
}
