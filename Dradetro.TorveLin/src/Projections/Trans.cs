/*
 * A mutable value type with four public fields, Cosal, Sinal, Beta and Mode, each set from the
 * matching constructor argument.
 */
namespace Dradetro.TorveLin.Projections
{
    public struct Trans
    {
        public double Cosal;
        public double Sinal;
        public double Beta;
        public int Mode;

        public Trans(double cosal, double sinal, double beta, int mode)
        {
            Beta = beta;
            Cosal = cosal;
            Sinal = sinal;
            Mode = mode;
        }
    }
}
