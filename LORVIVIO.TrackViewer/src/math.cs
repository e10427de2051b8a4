namespace rage
{
    public static class math
    {
        /// <summary>
        /// Maps x linearly from the range inA..inB onto outA..outB without clamping, so values
        /// outside the input range extrapolate. Example: 0.25 from 0..1 onto 10..90 gives 30.
        /// </summary>
        public static double RampValueUnclamped(double x, double inA, double inB, double outA, double outB)
        {
            return outA + (x - inA) / (inB - inA) * (outB - outA);
        }
    }
}
