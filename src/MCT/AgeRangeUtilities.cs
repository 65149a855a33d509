namespace MCT
{
    public static class AgeRangeUtilities
    {
        /// <summary>
        /// The age range of the norms for an age in years: up to 59 the youngest range, from 70 the
        /// oldest.
        /// </summary>
        public static AgeRange AgeToAgeRange(int age)
        {
            if (age >= 70)
                return AgeRange.From70To79;
            if (age >= 60)
                return AgeRange.From60To69;
            return AgeRange.From20To59;
        }
    }
}
