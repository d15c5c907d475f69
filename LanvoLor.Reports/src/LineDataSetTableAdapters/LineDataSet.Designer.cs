namespace LanvoLor.Reports.Lines {
    
    public partial class LineDataSet : global::System.Data.DataSet {
        
        public LineDataSet() {
            this.InitClass();
        }
    }
}
