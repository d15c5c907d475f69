/*
 * Wraps the ReportForLine.rpt layout as a Crystal Reports ReportClass and fixes its resource names
 * and generator flag, so setters cannot change them. Named properties give typed access to the
 * report's nine sections and four parameter fields by fixed position in ReportDefinition.Sections
 * and DataDefinition.ParameterFields. Those positions must match the embedded layout, or a
 * property returns a different section or parameter than its name says. CachedReportForLine
 * creates instances of this class through its factory method.
 */
using System.ComponentModel;
using System.Resources;
using CrystalDecisions.ReportSource;
using CrystalDecisions.Shared;
using CrystalDecisions.CrystalReports.Engine;

namespace LanvoLor.GUI.Reports.Layouts
{
  /// <summary>
  /// Summary description for ReportForLine.
  /// </summary>
  public class ReportForLine : ReportClass
  {
    public ReportForLine(  ) : base()
    {
    }

    /// <summary>
    /// The getter returns a constant and the setter discards its value, so the short resource name
    /// cannot be altered by callers or designers.
    /// </summary>
    public override string ResourceName
    {
      get
      {
        return "ReportForLine.rpt";
      }
      set
      {
        // Cannot change the resource name
      }
    }

    /// <summary>
    /// Always reports true; assignments are ignored, as with the resource-name setters.
    /// </summary>
    public override bool NewGenerator
    {
      get
      {
        return true;
      }
      set
      {
        // Cannot change the report generator
      }

    }
    /// <summary>
    /// The string repeats this namespace plus the .rpt file name as a literal, so it does not
    /// follow a rename of the namespace or file.
    /// </summary>
    public override string FullResourceName
    {
      get
      {
        return "LanvoLor.GUI.Reports.Layouts.ReportForLine.rpt";
      }
      set
      {
        // Cannot change the resource name
      }
    }

    // define the "Section" properties
    #region Section1 Read Only Property
    /// <summary>
    /// ReportHeaderSection1
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public CrystalDecisions.CrystalReports.Engine.Section ReportHeaderSection1
    {
      // Index 0 of Sections holds the report header. The page header and two group headers follow
      // at 1 to 3, so reordering sections in the layout shifts what each of these properties
      // returns.
      get
      {
        return this.ReportDefinition.Sections[0];
      }
    }
    #endregion

    #region Section2 Read Only Property
    /// <summary>
    /// PageHeaderSection1
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public CrystalDecisions.CrystalReports.Engine.Section PageHeaderSection1
    {
      get
      {
        return this.ReportDefinition.Sections[1];
      }
    }
    #endregion

    #region Section3 Read Only Property
    /// <summary>
    /// GroupHeaderSection1
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public CrystalDecisions.CrystalReports.Engine.Section GroupHeaderSection1
    {
      get
      {
        return this.ReportDefinition.Sections[2];
      }
    }
    #endregion

    #region Section4 Read Only Property
    /// <summary>
    /// GroupHeaderSection2
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public CrystalDecisions.CrystalReports.Engine.Section GroupHeaderSection2
    {
      get
      {
        return this.ReportDefinition.Sections[3];
      }
    }
    #endregion

    #region Section5 Read Only Property
    /// <summary>
    /// DetailSection1
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public CrystalDecisions.CrystalReports.Engine.Section DetailSection1
    {
      // The detail section sits at index 4, between the group headers at 2 and 3 and their footers
      // at 5 and 6. The footers come in reverse order, so group 2's footer comes first.
      get
      {
        return this.ReportDefinition.Sections[4];
      }
    }
    #endregion

    #region Section6 Read Only Property
    /// <summary>
    /// GroupFooterSection2
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public CrystalDecisions.CrystalReports.Engine.Section GroupFooterSection2
    {
      get
      {
        return this.ReportDefinition.Sections[5];
      }
    }
    #endregion

    #region Section7 Read Only Property
    /// <summary>
    /// GroupFooterSection1
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public CrystalDecisions.CrystalReports.Engine.Section GroupFooterSection1
    {
      get
      {
        return this.ReportDefinition.Sections[6];
      }
    }
    #endregion

    #region Section8 Read Only Property
    /// <summary>
    /// ReportFooterSection1
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public CrystalDecisions.CrystalReports.Engine.Section ReportFooterSection1
    {
      // The report footer is at index 7 and the page footer at 8, the reverse of the header pair's
      // order at 0 and 1.
      get
      {
        return this.ReportDefinition.Sections[7];
      }
    }
    #endregion

    #region Section9 Read Only Property
    /// <summary>
    /// PageFooterSection1
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public CrystalDecisions.CrystalReports.Engine.Section PageFooterSection1
    {
      get
      {
        return this.ReportDefinition.Sections[8];
      }
    }
    #endregion

    #region Parameter_Title Field (read-only) Property
    [Browsable(false)]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public CrystalDecisions.Shared.IParameterField Parameter_Title
    {
      get
      {
        return this.DataDefinition.ParameterFields[0];
      }
    }
    #endregion

    #region Parameter_ImageLocation Field (read-only) Property
    [Browsable(false)]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]

    public CrystalDecisions.Shared.IParameterField Parameter_ImageLocation
    {
      get
      {
        return this.DataDefinition.ParameterFields[1];
      }
    }
    #endregion

    #region Parameter_Line Field (read-only) Property
    [Browsable(false)]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public CrystalDecisions.Shared.IParameterField Parameter_Line
    {
      get
      {
        return this.DataDefinition.ParameterFields[2];
      }
    }
    #endregion

    #region Parameter_Orientation Field (read-only) Property
    [Browsable(false)]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public CrystalDecisions.Shared.IParameterField Parameter_Orientation
    {
      get
      {
        // Orientation reads index 3, the last of the four positions these properties use.
        return this.DataDefinition.ParameterFields[3];
      }
    }
    #endregion

  }
}
