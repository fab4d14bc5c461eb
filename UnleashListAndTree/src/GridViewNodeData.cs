/*
 * Holds one row of five values: a name, a bool, a ThreeState, an Xrw.TArrowOrientation and a
 * string. The constructor sets all five together, and each one can be read or changed through its
 * own property. The System.ComponentModel attributes give each property a category, display name
 * and description that property-inspecting components can read. ToString joins the five values
 * into one semicolon-separated line.
 */
using System.ComponentModel;

namespace UnleashListAndTree {
  public class GridViewNodeData {
    private string _name;
    private bool   _col2;
    private ThreeState _col3;
    private Xrw.TArrowOrientation _col4;
    private string _col5;

    /// <summary>
    /// Arguments are stored as given, with no null or range checks.
    /// </summary>
    public GridViewNodeData(string name, bool col2, ThreeState col3, Xrw.TArrowOrientation col4, string col5) {
      _name = name;
      _col2 = col2;
      _col3 = col3;
      _col4 = col4;
      _col5 = col5;
    }
    
    [Category("Default"),DisplayName("Name"),Description("The display name.")]
    public string Name {
      get {
        return _name;
      }

      set {
        _name = value;
      }
    }

    [Category("Demonstration"),DisplayName("Col2"),Description("A second property to demonstarate a second column.")]
    public bool Col2 {
      get {
        return _col2;
      }

      set {
        _col2 = value;
      }
    }

    [Category("Demonstration"),DisplayName("Col3"),Description("A third property to demonstarate a third column.")]
    public ThreeState Col3 {
      get {
        return _col3;
      }

      set {
        _col3 = value;
      }
    }

    [Category("Demonstration"),DisplayName("Col4"),Description("A fourth property to demonstarate a fourth column.")]
    public Xrw.TArrowOrientation Col4 {
      get {
        return _col4;
      }

      set {
        _col4 = value;
      }
    }

    [Category("Demonstration"),DisplayName("Col5"),Description("A fifth property to demonstarate a fifth column.")]
    public string Col5 {
      get {
        return _col5;
      }

      set {
        _col5 = value;
      }
    }

    public override string ToString()
    {
      // A null name or col5 concatenates as empty text, so there are still four separators. The
      // bool prints as True or False.
      return _name + ";" + _col2.ToString() + ";" + _col3.ToString() + ";" + _col4.ToString() + ";" + _col5;
    }
  }
}
