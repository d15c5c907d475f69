namespace LanvoLor.BusinessLogic.Properties
{
    /// <summary>
    /// String resources of the business logic (the resource file was not shipped; plain English
    /// texts made from the keys).
    /// </summary>
    public class Resource
    {
        public static string AlgorithmReportedError
        {
            get { return "The algorithm reported an error: "; }
        }

        public static string SolutionGenerated
        {
            get { return "Solution generated"; }
        }

        public static string SolutionNotGenerated
        {
            get { return "Solution not generated"; }
        }
    }
}
