// Stand-in for the MTParser COM math parser (MTPARSERCOMLib interop): a managed parser that evaluates
// the expressions the program builds (numbers, operators, functions) and lists its operators and functions.
namespace MTPARSERCOMLib
{
    /// <summary>The parser's interface.</summary>
    public interface MTParser
    {
        /// <summary>Evaluates an expression; a malformed expression throws.</summary>
        double evaluate(string expr);

        int getNbDefinedOps();

        sMTOperator getOp(int index);

        int getNbDefinedFuncs();

        sMTFunction getFunc(int index);
    }

    /// <summary>Description of an operator the parser knows.</summary>
    public struct sMTOperator
    {
        public string symbol;
        public string ID;
        public string description;
        public string helpString;
    }

    /// <summary>Description of a function the parser knows.</summary>
    public struct sMTFunction
    {
        public string symbol;
        public string ID;
        public string description;
        public string helpString;
    }
}
