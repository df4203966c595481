/*
 * Holds three independent double components, P, Q and R, which can be set directly, through the
 * three-value constructor, or by copying another instance.
 */
namespace InfinityCommon
{
    public class Derivative
    {
        private double p;

        private double q;

        private double r;

        /// <summary>
        /// Chains to the three-value constructor, so every component starts at 0.0.
        /// </summary>
        public Derivative()
          : this(0.0, 0.0, 0.0)
        {
        }

        public Derivative(double p, double q, double r)
        {
            this.P = p;
            this.Q = q;
            this.R = r;
        }

        public Derivative(Derivative vector)
        {
            // A null source is not an error: the constructor returns early and leaves P, Q and R
            // at their default of 0.0.
            if (vector == null)
                return;
            // The components are doubles, so they are copied by value and later changes to the
            // source do not affect this instance.
            this.P = vector.P;
            this.Q = vector.Q;
            this.R = vector.R;
        }

        public double P
        {
            get
            {
                return this.p;
            }
            set
            {
                this.p = value;
            }
        }

        public double Q
        {
            get
            {
                return this.q;
            }
            set
            {
                this.q = value;
            }
        }

        public double R
        {
            get
            {
                return this.r;
            }
            set
            {
                this.r = value;
            }
        }
    }
}
