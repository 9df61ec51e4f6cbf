using System;

namespace CommandLibrary
{
    /// <summary>
    /// Easing curves: each maps the elapsed share of a command, 0 to 1, to the share of the way
    /// covered. Every curve starts at 0 and ends at 1; Back and Elastic overshoot in between.
    /// </summary>
    public static class Ease
    {
        private const double DefaultBackOvershoot = 1.70158;

        public static CommandEase Linear()
        {
            return t => t;
        }

        public static CommandEase InSin()
        {
            return t => 1 - Math.Cos(t * Math.PI / 2);
        }

        public static CommandEase OutSin()
        {
            return t => Math.Sin(t * Math.PI / 2);
        }

        public static CommandEase InOutSin()
        {
            return t => (1 - Math.Cos(t * Math.PI)) / 2;
        }

        public static CommandEase InQuad()
        {
            return t => t * t;
        }

        public static CommandEase OutQuad()
        {
            return OutEase(InQuad());
        }

        public static CommandEase InQuart()
        {
            return t => t * t * t * t;
        }

        public static CommandEase OutExpo()
        {
            return t => t >= 1 ? 1 : 1 - Math.Pow(2, -10 * t);
        }

        /// <summary>
        /// Starts fast and slows down; a higher power brakes harder at the end.
        /// </summary>
        public static CommandEase OutPolynomial(int power)
        {
            return t => 1 - Math.Pow(1 - t, power);
        }

        /// <summary>
        /// Pulls back below 0 before moving on; overshoot sets how far.
        /// </summary>
        public static CommandEase InBack(double overshoot = DefaultBackOvershoot)
        {
            return t => t * t * ((overshoot + 1) * t - overshoot);
        }

        /// <summary>
        /// Shoots past 1 and settles back; overshoot sets how far.
        /// </summary>
        public static CommandEase OutBack(double overshoot = DefaultBackOvershoot)
        {
            return OutEase(InBack(overshoot));
        }

        /// <summary>
        /// A spring winding up towards the end, swinging period long cycles of at least amplitude;
        /// OutEase turns it into a spring settling after the start.
        /// </summary>
        public static CommandEase Elastic(double amplitude, double period)
        {
            return t =>
            {
                if (t <= 0 || t >= 1)
                {
                    return t <= 0 ? 0 : 1;
                }

                var a = amplitude;
                double shift;
                if (a < 1)
                {
                    a = 1;
                    shift = period / 4;
                }
                else
                {
                    shift = period / (2 * Math.PI) * Math.Asin(1 / a);
                }

                return -(a * Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1 - shift) * 2 * Math.PI / period));
            };
        }

        public static CommandEase OutElastic()
        {
            return OutEase(Elastic(1, 0.3));
        }

        public static CommandEase InBounce()
        {
            return OutEase(OutBounce());
        }

        /// <summary>
        /// Falls to 1 and bounces three times, each bounce lower.
        /// </summary>
        public static CommandEase OutBounce()
        {
            return t =>
            {
                const double strength = 7.5625;
                const double step = 2.75;
                if (t < 1 / step)
                {
                    return strength * t * t;
                }

                if (t < 2 / step)
                {
                    t -= 1.5 / step;
                    return strength * t * t + 0.75;
                }

                if (t < 2.5 / step)
                {
                    t -= 2.25 / step;
                    return strength * t * t + 0.9375;
                }

                t -= 2.625 / step;
                return strength * t * t + 0.984375;
            };
        }

        public static CommandEase InOutBounce()
        {
            var outBounce = OutBounce();
            return t => t < 0.5 ? (1 - outBounce(1 - 2 * t)) / 2 : (1 + outBounce(2 * t - 1)) / 2;
        }

        /// <summary>
        /// The first half of InOutHermite, stretched over the whole time.
        /// </summary>
        public static CommandEase InHermite()
        {
            var inOutHermite = InOutHermite();
            return t => 2 * inOutHermite(t / 2);
        }

        public static CommandEase OutHermite()
        {
            return OutEase(InHermite());
        }

        /// <summary>
        /// Smoothstep: 3t² - 2t³, slow at both ends.
        /// </summary>
        public static CommandEase InOutHermite()
        {
            return t => t * t * (3 - 2 * t);
        }

        /// <summary>
        /// Mirrors a curve: an ease-in becomes the matching ease-out, and back.
        /// </summary>
        public static CommandEase OutEase(CommandEase ease)
        {
            return t => 1 - ease(1 - t);
        }
    }
}
