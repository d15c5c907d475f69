/*
 * Holds one entry of an expression parser's symbol catalogue: symbol, help text, description, id,
 * and flags marking a function or an operator. A static lookup gives the precedence of binary
 * operator symbols.
 */
namespace LanvoLor.BusinessLogic.Validation
{
    public class MTParserObject
    {
        public string Symbol { get; set; }
        public string HelpString { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// IsFunction and IsOperator are independent; nothing here keeps both from being true.
        /// </summary>
        public bool IsFunction { get; set; }
        public bool IsOperator { get; set; }

        public string Id { get; set; }
        /// <summary>
        /// Higher values bind tighter: "^" 700, "*" "/" 600, "+" "-" 500, "==" "!=" 300, "&amp;" 200,
        /// "|" 100. Any unknown symbol gets 0, the lowest.
        /// </summary>
        public static int GetOperatorPrecedenteValue(string c)
       {
           // Matching is exact and case-sensitive on the whole string. A null symbol throws on
           // ToString, and "&&" or "||" fall through to 0.
           switch (c.ToString())
           {
               case "+":
                   return 500;
               case "-":
                   return 500;
               case "*":
                   return 600;
               case "/":
                   return 600;
               case "|":
                   return 100;
               case "&":
                   return 200;
               case "!=":
                   return 300;
               case "==":
                   return 300;
               case "^":
                   return 700;
               default:
                   return 0;

           }
       }
    }

}
