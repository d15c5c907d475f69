/*
 * Holds four doubles that one constructor sets together, with its rate argument stored in Ratexp;
 * nothing here computes with them.
 */
namespace Dradetro.TorveLin.Projections
{
    public struct Gauss
    {
        public double C;
        public double K;
        public double E;
        public double Ratexp;

        public Gauss(double c, double k, double e, double rate)
        {
            C = c;
            K = k;
            E = e;

            Ratexp = rate;
        }
    }
}
